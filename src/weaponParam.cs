using System.Collections.Generic;

/// <summary>
/// A weapon: melee, ranged or unarmed, its damage and cooldown, and what each use costs.
/// </summary>
public class weaponParam {
	public string type;
	public float damage;
	public float cooldown;
	public Dictionary<string, long> cost;
}
