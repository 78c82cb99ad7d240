using UnityEngine;

/// <summary>
/// The shadow over the world map: a texture with one pixel a tile, black until the tile is seen.
/// </summary>
public class FovShadow : MonoBehaviour {
	public Texture2D FoVmap;

	public void cover (int width, int height) {
		FoVmap = new Texture2D(width, height);
		for (int x = 0; x < width; x++)
			for (int y = 0; y < height; y++)
				FoVmap.SetPixel(x, y, Color.black);
	}

	public void LightFov (int x, int y) {
		FoVmap.SetPixel(x, y, Color.clear);
	}
}
