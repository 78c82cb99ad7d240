using UnityEngine;

/// <summary>
/// The village's Ship tab. init opens it, once the dragon's ship has been found on the map.
/// </summary>
public class ShipTap : MonoBehaviour {
	public static void init () {
		GameManager.Instance.setGame("spaceShip", 1);
	}
}
