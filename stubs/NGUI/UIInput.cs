// Stand-in for NGUI's UIInput: holds the typed value.
using UnityEngine;

public class UIInput : MonoBehaviour {
	public string value = "";
}
