using SimpleJSONMoehre;

// The app's config from the engine's server, which is not here: empty, so every default applies.
public class GameEngineAppConfig : GameEngineSingleton<GameEngineAppConfig> {
	public Plist appConfig = new Plist();
}
