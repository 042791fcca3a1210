using UnityEngine;

// An engine service: its Instance is created on first use, on a GameObject named after the service, and kept.
public class GameEngineSingleton<T> : MonoBehaviour where T : GameEngineSingleton<T> {
	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				instance = go.AddComponent<T>();
			}
			return instance;
		}
	}
}
