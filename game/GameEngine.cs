// The engine's shared state: the settings shipped with the build, and the signed-in player's nick name.
public static class GameEngine {
	public static readonly GameEngineBuildConfiguration buildConfiguration = new GameEngineBuildConfiguration();
	public static string localUserNickName;
}

public class GameEngineBuildConfiguration {
	public string iphone_gameCenterLeaderboardID = "leaderboard_points";
	public string[] iphone_gameCenterLeaderboardIDs = { "leaderboard_goals" };
	public string[] iphone_gameCenterAchievementIDs = { "achievement_first_win", "achievement_champion" };
	public string android_googlePlayProgressAchievementID = "achievement_seasons_played";
	public GameEngineInAppProductDefinition[] inAppProducts = {
		new GameEngineInAppProductDefinition { identifier = "noads", disablesAds = true },
		new GameEngineInAppProductDefinition { identifier = "coins", isConsumable = true }
	};
	public bool inAppSupported = true;
	// Stays empty: no licence key is made.
	public string android_googleLicenseKey = "";
}
