using System;
using System.Collections.Generic;

/// <summary>
/// One scene of an event: its text, buttons and rewards, and for the map's scenes an enemy to fight.
/// </summary>
public class scenesParam {
	public string[] text;
	public Action onLoad;
	public string notification;
	public bool blink;
	public Dictionary<string, Buttons> buttons;
	public Dictionary<string, float> reward;

	public bool combat;
	public string enemy;
	public bool ranged;
	public float damage;
	public float hit;
	public float attackDelay;
	public int health;
	public Dictionary<string, lootParam> loot;
}
