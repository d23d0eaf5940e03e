/*
 * Manages a bottom smart banner and an interstitial ad through the Google Mobile Ads API. LoadAds
 * requests both on first use, and the banner's load callback sets bannerLoaded, so later LoadAds
 * calls only show the existing banner. clearAllAds destroys both and nulls them, after which the
 * show and hide methods do nothing.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdManager : Singleton<AdManager> {
	private AdManager() { }

	private InterstitialAd interstitial;
	private BannerView bannerView;

    public bool bannerLoaded = false;

    /// <summary>
    /// Starts below zero so the first interstitial passes the 60-second gate at once: at Time.time
    /// 0, 0 - (-61) = 61 &gt; 60.
    /// </summary>
    private float lastInterstitialAdTime = -61f;

    public void LoadAds()
    {
        if (bannerLoaded) {
            ShowBanner();
            return;
        }

        RequestBanner();
        RequestInterstitial ();
        this.bannerView.Show ();
    }

    public void clearAllAds() {
        if (bannerView != null) {
            bannerView.Hide ();
            this.bannerView.Destroy();
            this.bannerView = null;
        }
        if (interstitial != null) {
            this.interstitial.Destroy();
            this.interstitial = null;
        }
    }

    public void HideBanner()
    {
        if (bannerView != null) {
            bannerView.Hide ();
        }
    }

    public void ShowBanner() {
        if (bannerView != null) {
            bannerView.Show();
        }
    }

	private void RequestInterstitial()
	{
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        this.interstitial = new InterstitialAd (adUnitId);
        AdRequest request = new AdRequest.Builder ().Build ();

		// Requests a fresh ad whenever the shown one is closed, so the next ShowInterstitial call
		// can find IsLoaded true.
		this.interstitial.OnAdClosed += (sender, args) => {
			AdRequest req = new AdRequest.Builder ().Build ();
			this.interstitial.LoadAd (req);
		};
		this.interstitial.LoadAd(request);
	}

	private void RequestBanner() {
		string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

        this.bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder ().Build ();
		this.bannerView.OnAdLoaded += (sender, args) => {
			this.bannerLoaded = true;
		};
        this.bannerView.LoadAd(request) ;
    }

    public void ShowInterstitial() {
		// Showing also needs a loaded ad, and calls within 60 seconds of the last shown ad are
		// ignored.
		if (this.interstitial != null && this.interstitial.IsLoaded() && Time.time - lastInterstitialAdTime > 60f) {
			lastInterstitialAdTime = Time.time;
            this.interstitial.Show();
        } 
    }
}
