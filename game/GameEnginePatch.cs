using SimpleJSONMoehre;

// Patches from the engine's config server, which is not here: empty, so every default applies.
public class GameEnginePatch : GameEngineSingleton<GameEnginePatch> {
	public Plist plist = new Plist();
}
