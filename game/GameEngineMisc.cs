using UnityEngine;

public static class GameEngineMisc {
	public static void DestroyChildGameObjects(Transform parent) {
		foreach (Transform child in parent) {
			GameObject.Destroy(child.gameObject);
		}
		// Destroyed objects stay until the frame's end: detached, they are no longer counted as children.
		parent.DetachChildren();
	}
}
