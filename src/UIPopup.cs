using UnityEngine;
using System;

/// <summary>
/// A yes/close popup. Its yes and close buttons send OnYes / OnClose here; the callback gets the
/// popup, which is then destroyed when objectdestoy is set, else hidden.
/// </summary>
public class UIPopup : MonoBehaviour {
	public Action<GameObject> OnYesCallback;
	public Action<GameObject> OnCloseCallback;
	public bool objectdestoy;

	void OnYes (GameObject btn) {
		if(OnYesCallback != null)
			OnYesCallback(gameObject);
		close();
	}

	void OnClose (GameObject btn) {
		if(OnCloseCallback != null)
			OnCloseCallback(gameObject);
		close();
	}

	void close () {
		if(objectdestoy)
			Destroy(gameObject);
		else
			gameObject.SetActive(false);
	}
}
