// Stand-in for NGUI's UIInput: holds the typed value and shows it on its label (the `label` field,
// or else a UILabel under it).
using UnityEngine;

public class UIInput : MonoBehaviour {
	public UILabel label;
	[SerializeField] string mValue = "";

	public string value {
		get { return mValue; }
		set {
			mValue = value ?? "";
			if (label == null)
				label = GetComponentInChildren<UILabel>(true);
			if (label != null)
				label.text = mValue;
		}
	}
}
