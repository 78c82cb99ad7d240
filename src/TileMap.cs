using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stage's map, read from the text asset Map/chapterN/map_S: one line a row, one character a tile
/// (';' forest, ',' field, '.' barrens, 'A' the village, capitals the landmarks).
/// </summary>
public class TileMap {
	public IVector2 mapSize;
	public List<TileMapLayer> layers = new List<TileMapLayer>();

	public TileMap (long stage) {
		TextAsset asset = (TextAsset)Resources.Load("Map/chapter" + ((stage - 1) / 10 + 1) + "/map_" + stage, typeof(TextAsset));
		string cells = asset.text.Replace("\r", "").Trim();
		string[] rows = cells.Split('\n');
		mapSize = new IVector2(rows[0].Length, rows.Length);
		TileMapLayer layer = new TileMapLayer();
		layer.names = System.Array.ConvertAll(cells.Replace("\n", "").ToCharArray(), c => c.ToString());
		layers.Add(layer);
	}
}
