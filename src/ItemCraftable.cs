/// <summary>
/// A craftable item and its kind (weapon, upgrade, tool...).
/// </summary>
public class ItemCraftable {
	public string type;
}
