/// <summary>
/// One layer of a stage map: the tile name of every cell, row by row from the top.
/// </summary>
public class TileMapLayer {
	public string[] names;
}
