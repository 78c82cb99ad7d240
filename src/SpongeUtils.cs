using UnityEngine;

/// <summary>
/// Helpers for messages to the whole scene and for children looked up by name.
/// </summary>
public static class SpongeUtils {
	/// <summary>
	/// Sends the message down every root object's tree; objects without a receiver ignore it.
	/// </summary>
	public static void BroadcastAll (string message, object arg = null) {
		foreach(GameObject go in GameObject.FindObjectsOfType<GameObject>()) {
			if(go.transform.parent != null)
				continue;
			if(arg == null)
				go.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
			else
				go.BroadcastMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void DestroyAllChild (Transform parent) {
		foreach(Transform child in parent)
			Object.Destroy(child.gameObject);
	}

	/// <summary>
	/// The first object named name under parent (parent included), or null.
	/// </summary>
	public static GameObject getChildGameObject (Transform parent, string name, bool includeInactive) {
		foreach(Transform t in parent.GetComponentsInChildren<Transform>(includeInactive)) {
			if(t.name == name)
				return t.gameObject;
		}
		return null;
	}
}
