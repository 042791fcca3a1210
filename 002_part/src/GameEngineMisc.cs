using UnityEngine;

public static class GameEngineMisc {
	public static void DestroyChildGameObjects(Transform parent) {
		foreach (Transform child in parent) {
			GameObject.Destroy(child.gameObject);
		}
	}
}
