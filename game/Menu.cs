using UnityEngine;

// A screen of the game's UI, shown by MenuManager.
public class Menu : MonoBehaviour {
	public GameObject initialSelectedGameObject;

	public virtual void Awake() {
	}

	public virtual void OnMenuShow() {
	}

	public virtual void OnMenuOpened() {
		if (initialSelectedGameObject != null) {
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = initialSelectedGameObject;
		}
	}
}
