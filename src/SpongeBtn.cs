using UnityEngine;

/// <summary>
/// A button that sends message, with itself as the argument, to target when clicked, unless it is
/// disabled.
/// </summary>
public class SpongeBtn : MonoBehaviour {
	public GameObject target;
	public string message;
	bool disabled;

	public void setDisable (bool disable) {
		disabled = disable;
	}

	void OnClick () {
		if(!disabled)
			target.SendMessage(message, gameObject);
	}
}
