using System;
using System.Collections.Generic;

/// <summary>
/// A button of an event scene: what it costs, gives and tells, and the odds of each next scene.
/// </summary>
public class Buttons {
	public Dictionary<string, float> nextScene;
	public Dictionary<string, long> cost;
	public Dictionary<string, float> reward;
	public string notification;
	public Func<bool> available;
	public Action onChoose;
}
