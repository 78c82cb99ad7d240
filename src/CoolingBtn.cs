using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A button that cools down for cooltime seconds (game time) after each click. It sends message,
/// with itself as the argument, to target when clicked, unless it is disabled or cooling down.
/// The cooldown left is kept in PlayerPrefs on "SaveCoolBtnProgress" and taken up again when the
/// button starts in the next scene load.
/// </summary>
public class CoolingBtn : MonoBehaviour {
	public GameObject target;
	public string message;
	public float cooltime;
	public Dictionary<string, long> cost;
	public AudioClip btn_sound;
	public bool weaponButton;
	bool disabled;
	float readyAt;

	string saveKey {
		get { return "cooling " + gameObject.name; }
	}

	void Start () {
		if(PlayerPrefs.HasKey(saveKey)) {
			readyAt = Time.time + PlayerPrefs.GetFloat(saveKey);
			PlayerPrefs.DeleteKey(saveKey);
		}
	}

	public void setDisable (bool disable) {
		disabled = disable;
	}

	public void clearCooldown () {
		readyAt = Time.time;
	}

	public void startCooldown () {
		readyAt = Time.time + cooltime;
	}

	void OnClick () {
		if(disabled || Time.time < readyAt)
			return;
		// A weapon button sounds its weapon.
		if(weaponButton && btn_sound != null)
			GameManager.Instance.Effect_sound(btn_sound);
		// The cooldown starts before the message, so the receiver may clear it.
		startCooldown();
		target.SendMessage(message, gameObject);
	}

	void SaveCoolBtnProgress () {
		if(Time.time < readyAt)
			PlayerPrefs.SetFloat(saveKey, readyAt - Time.time);
	}
}
