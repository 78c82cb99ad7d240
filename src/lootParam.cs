/// <summary>
/// A loot entry: how many may drop (min to max) and the chance that it drops at all.
/// </summary>
public class lootParam {
	public float min;
	public float max;
	public float chance;
}
