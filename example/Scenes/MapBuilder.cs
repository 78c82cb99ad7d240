using UnityEngine;

/// <summary>
/// The world map (Map scene): the map's controller with its tiles, the map as text, supplies,
/// notices, the fog shadow, the direction buttons and the event popup for buildings and fights.
/// </summary>
public static class MapBuilder {
	public static void Register () {
		EngineHost.RegisterScene("Map", BuildMap);
	}

	static void BuildMap () {
		Build.Obj("Main Camera").AddComponent<Camera>();
		GameObject root = Build.Obj("Map");
		WorldScene world = root.AddComponent<WorldScene>();
		world.tiles = Build.Obj("Tiles", root).transform;
		world.fovShadow = Build.Add<FovShadow>("FovShadow", root);
		world.view = Build.Label("View", root);
		world.supplies = Build.Label("Supplies", root);
		world.toast = Build.Label("Notice", root);
		GameObject directions = Build.Obj("Directions", root);
		foreach (string d in new[] { "up", "down", "left", "right" })
			Build.Button(d, directions, root, "moveClick", d);
		world.eventPopup = GameBuilder.BuildEventPopup(root);
		world.eventPopup.payFromOutfit = true;
		world.eventPopup.combatTarget = root;
	}
}
