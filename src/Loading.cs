using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading screen: once shown it loads NextScene.
/// </summary>
public class Loading : MonoBehaviour {
	public string NextScene;

	void OnEnable () {
		SceneManager.LoadScene(NextScene);
	}
}
