using UnityEngine;

/// <summary>
/// Small helpers the scene and prefab builders use to make the objects a Unity scene file would hold.
/// </summary>
public static class Build {
	public static GameObject Obj (string name, GameObject parent = null, bool active = true) {
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	public static T Add<T> (string name, GameObject parent, bool active = true) where T : Component {
		return Obj(name, parent, active).AddComponent<T>();
	}

	public static UILabel Label (string name, GameObject parent, string text = "") {
		UILabel label = Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	public static SpongeBtn Sponge (string name, GameObject parent, GameObject target, string message) {
		SpongeBtn btn = Add<SpongeBtn>(name, parent);
		btn.target = target;
		btn.message = message;
		return btn;
	}

	/// <summary>A SpongeBtn with its caption in a child "Label".</summary>
	public static SpongeBtn Button (string name, GameObject parent, GameObject target, string message, string label) {
		SpongeBtn btn = Sponge(name, parent, target, message);
		Label("Label", btn.gameObject, label);
		return btn;
	}

	/// <summary>A label translated by LocalText from its English text.</summary>
	public static LocalText Text (string name, GameObject parent, string english) {
		LocalText t = Label(name, parent).gameObject.AddComponent<LocalText>();
		t.english = english;
		return t;
	}
}
