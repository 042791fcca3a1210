using UnityEngine;
using SimpleJSONMoehre;

// The player's saved values; Save() keeps them in PlayerPrefs, where the next start reads them back.
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage> {
	private const string PrefsKey = "GameEngineStorage";
	public Plist plist;

	void Awake() {
		plist = Plist.FromJSON(PlayerPrefs.GetString(PrefsKey, ""));
	}

	public void Save() {
		PlayerPrefs.SetString(PrefsKey, plist.ToJSON());
		PlayerPrefs.Save();
	}
}
