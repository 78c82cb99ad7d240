using UnityEngine;

/// <summary>
/// The portraits of the characters and enemies, loaded by name.
/// </summary>
public class WorldImage {
	public static Sprite getEnemyImage (string name) {
		return Resources.Load ("Images/Enemy/" + name, typeof(Sprite)) as Sprite;
	}
}
