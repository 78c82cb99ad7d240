using UnityEngine;

/// <summary>
/// One tile of the world map, placed at its cell and showing its tile name.
/// </summary>
public class Tile : MonoBehaviour {
	public string image;

	/// <summary>
	/// lit tells whether the tile is in view now; origin is the terrain under a road, art that this
	/// text map does not draw.
	/// </summary>
	public void setImage (string name, int x, int y, bool lit, string origin) {
		image = name;
		gameObject.name = x + "," + y;
		transform.localPosition = new Vector3(x * World.TILE_SIZE, -y * World.TILE_SIZE, 0);
	}
}
