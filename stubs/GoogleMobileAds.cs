// Stand-in for the Google Mobile Ads plug-in: banner and interstitial ads that load at once and print what they show.
using System;

using UnityEngine;

namespace GoogleMobileAds {
	public static class MobileAds {
	}
}

namespace GoogleMobileAds.Api {
	public class AdRequest {
		private AdRequest() { }

		public class Builder {
			public AdRequest Build() {
				return new AdRequest();
			}
		}
	}

	public class AdSize {
		public static readonly AdSize SmartBanner = new AdSize();

		private AdSize() { }
	}

	public enum AdPosition {
		Bottom
	}

	public class BannerView {
		public event EventHandler<EventArgs> OnAdLoaded;

		private bool destroyed;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
		}

		public void LoadAd(AdRequest request) {
			if (destroyed) {
				return;
			}
			// The event fires at once, inside this call, and every load succeeds; the real SDK
			// requests the ad over the network and raises it later.
			if (OnAdLoaded != null) {
				OnAdLoaded(this, EventArgs.Empty);
			}
		}

		public void Show() {
			if (!destroyed) {
				Driver.Print("[ads] banner shown");
			}
		}

		public void Hide() {
			if (!destroyed) {
				Driver.Print("[ads] banner hidden");
			}
		}

		public void Destroy() {
			if (!destroyed) {
				destroyed = true;
				Driver.Print("[ads] banner destroyed");
			}
		}
	}

	public class InterstitialAd {
		public event EventHandler<EventArgs> OnAdClosed;

		private bool loaded;
		private bool destroyed;

		public InterstitialAd(string adUnitId) {
		}

		public void LoadAd(AdRequest request) {
			if (destroyed) {
				return;
			}
			loaded = true;
		}

		public bool IsLoaded() {
			return loaded && !destroyed;
		}

		// The ad is shown and then closed at once, as a player would close it.
		public void Show() {
			if (!IsLoaded()) {
				return;
			}
			loaded = false;
			Driver.Print("[ads] interstitial shown");
			if (OnAdClosed != null) {
				OnAdClosed(this, EventArgs.Empty);
			}
		}

		public void Destroy() {
			if (!destroyed) {
				destroyed = true;
				loaded = false;
				Driver.Print("[ads] interstitial destroyed");
			}
		}
	}
}
