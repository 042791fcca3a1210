using UnityEngine;

public class GameEngineInput : GameEngineSingleton<GameEngineInput> {
	// The object that a gamepad's or TV remote's input goes to.
	public GameObject selectedGameObject;
}
