/*
 * Plays the click clip once through an AudioSource that Awake adds to the service's own object.
 */
using UnityEngine;

public class GameEngineAudio : GameEngineSingleton<GameEngineAudio> {
	public AudioClip clickSound;
	private AudioSource audioSource;

	void Awake() {
		audioSource = gameObject.AddComponent<AudioSource>();
		clickSound = new AudioClip { name = "click" };
	}

	public void Click(bool secondary) {
		audioSource.PlayOneShot(clickSound);
	}
}
