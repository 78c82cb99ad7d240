using UnityEngine;

/// <summary>
/// A fighter's HP bar: the part of the bar that is filled, from 0 to 1.
/// </summary>
public class HealthBar : MonoBehaviour {
	public float fillAmount = 1f;

	public void Init () {
		fillAmount = 1f;
	}
}
