using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The village's Ship tab. init opens it, once the dragon's ship has been found on the map. Its
/// lift-off button loads the Space scene; after a crash or a return from the sky (makeCooldown)
/// it cools down first.
/// </summary>
public class ShipTap : MonoBehaviour {
	const float LIFTOFF_COOLDOWN = 60;
	public CoolingBtn LiftoffBtn;

	public static void init () {
		GameManager.Instance.setGame("spaceShip", 1);
	}

	void Start () {
		LiftoffBtn.cooltime = LIFTOFF_COOLDOWN;
		if (GameManager.Instance.makeCooldown) {
			GameManager.Instance.makeCooldown = false;
			LiftoffBtn.startCooldown();
		}
	}

	void OnLiftoffClick (GameObject obj) {
		SceneManager.LoadScene("Space");
	}
}
