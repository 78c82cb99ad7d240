using UnityEngine;

/// <summary>
/// A fighter's state in the arena: its health, its maximum and whether a bola stuns it.
/// </summary>
public class CharStatus : MonoBehaviour {
	public float hp;
	public float maxHp;
	public bool stunned;
}
