/// <summary>
/// Registers every scene and prefab the game loads with the engine stand-in.
/// </summary>
public static class Scenes {
	public static void RegisterAll () {
		Prefabs.Register();
		TitleBuilder.Register();
		GameBuilder.Register();
		MapBuilder.Register();
		SpaceBuilder.Register();
		PvpBuilder.Register();
	}
}
