// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): no network; banners and
// interstitials print what they show through UnityEngine.EngineHost.Print.
using UnityEngine;

namespace GoogleMobileAds.Api {
	public class AdRequest {
		public class Builder {
			public AdRequest Build () {
				return new AdRequest();
			}
		}
	}

	public class AdSize {
		public static readonly AdSize Banner = new AdSize();
	}

	public enum AdPosition { Top, Bottom }

	public class BannerView {
		bool loaded;

		public BannerView (string adUnitId, AdSize adSize, AdPosition position) {
		}

		public void LoadAd (AdRequest request) {
			loaded = true;
		}

		public void Show () {
			if (loaded)
				EngineHost.Print("ad: banner shown");
		}

		public void Hide () {
			if (loaded)
				EngineHost.Print("ad: banner hidden");
		}
	}

	public class InterstitialAd {
		bool loaded;

		public InterstitialAd (string adUnitId) {
		}

		public void LoadAd (AdRequest request) {
			loaded = true;
		}

		public bool IsLoaded () {
			return loaded;
		}

		// One load serves one showing, as with the real plugin.
		public void Show () {
			if (!loaded)
				return;
			loaded = false;
			EngineHost.Print("ad: interstitial shown");
		}
	}
}
