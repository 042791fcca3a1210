using System;

// The engine's ads. In this build ads come through Adunion4Unity: the ad-free flag is its IS_ADS_FREE.
public class GameEngineAds : GameEngineSingleton<GameEngineAds> {
	public bool adsDisabledPermanently {
		get { return UnityEngine.PlayerPrefs.GetInt("IS_ADS_FREE", 0) == 1; }
		set { if (value) Adunion4Unity.Instance.SetAdFree(); }
	}

	// Videos are shown through Adunion4Unity and each caller applies its reward itself right after,
	// so the callback is not run here.
	public void ShowRewardedVideo(Action onComplete) {
	}
}
