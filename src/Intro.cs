using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Intro scene: marks the game begun (the "start" key Splash's Play reads) and goes on to the village.
/// </summary>
public class Intro : MonoBehaviour {
	void Start () {
		GameManager.Instance.setGame("start", 1);
		SceneManager.LoadScene("Game");
	}
}
