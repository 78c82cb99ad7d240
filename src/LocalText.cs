using UnityEngine;

/// <summary>
/// A label shown in the player's language: english is the key, the label shows its translation.
/// </summary>
public class LocalText : MonoBehaviour {
	public string english;

	void OnEnable () {
		if(english != null)
			GetComponent<UILabel>().text = GameManager.Instance.getString(english);
	}

	public void changeText (string key) {
		english = key;
		GetComponent<UILabel>().text = GameManager.Instance.getString(key);
	}
}
