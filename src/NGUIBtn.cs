using UnityEngine;

/// <summary>
/// An event button: sends message, with itself as the argument, to target when clicked, unless it
/// is disabled. num and numLeft carry the amount of the item the button stands for.
/// </summary>
public class NGUIBtn : MonoBehaviour {
	public GameObject target;
	public string message;
	public int numLeft;
	public long num;
	bool disabled;

	public void setDisable (bool disable) {
		disabled = disable;
	}

	void OnClick () {
		if(!disabled)
			target.SendMessage(message, gameObject);
	}
}
