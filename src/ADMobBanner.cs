/*
 * Shows the shared banner while enabled, unless the "removeadd" key is stored, and hides it when
 * disabled.
 */
using UnityEngine;

public class ADMobBanner : MonoBehaviour {
	void OnEnable() {
		if(GameManager.Instance.game.ContainsKey("removeadd"))
			return;
		if(GameManager.Instance.bannerView != null)
			GameManager.Instance.bannerView.Show();
	}
	void OnDisable() {
		if(GameManager.Instance.bannerView != null)
			GameManager.Instance.bannerView.Hide();
	}
}
