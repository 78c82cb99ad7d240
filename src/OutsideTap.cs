using UnityEngine;

/// <summary>
/// The village's Outside tab; workdelay is the length in seconds of one work cycle.
/// </summary>
public class OutsideTap : MonoBehaviour {
	public static float workdelay = 10f;
}
