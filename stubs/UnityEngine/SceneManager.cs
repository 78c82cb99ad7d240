// Stands in for the Unity engine's scene loading (UnityEngine.SceneManagement): loads happen at the end of the frame.
namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>At the end of this frame: the roots not kept by DontDestroyOnLoad go, the registered scene is built (an unknown name loads empty).</summary>
		public static void LoadScene (string sceneName) { EngineHost.pendingScene = sceneName; }
	}
}
