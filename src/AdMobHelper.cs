using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobHelper : MonoBehaviour {
    
    private BannerView bannerView;
    private InterstitialAd interstitial;
    
    private void Awake() {
        showBannerAd();
        setupInterstitialAd();
    }

    public void checkAndShowInterstitialAd() {
        if ( GameController.controller.isPlayEnoughToShowInterstitalAd() && this.interstitial != null && this.interstitial.IsLoaded() ) {
            this.interstitial.Show();
            GameController.controller.resetPlayCount();
            AnalyticsHelper.showInterstitialAds ();
        }
    }

    private void setupInterstitialAd() {
        #if UNITY_EDITOR
        string interId = "unexpected_platform";
        #elif UNITY_ANDROID
        string interId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        #elif UNITY_IPHONE
        string interId = "ca-app-pub-3940256099942544/4411468910";
        #else
        string interId = "unexpected_platform";
        #endif

        this.interstitial = new InterstitialAd(interId);
        AdRequest request = this.buildRequest();
        this.interstitial.LoadAd(request);
    }

    private void showBannerAd() {

        #if UNITY_EDITOR
        string adId = "unexpected_platform";
        #elif UNITY_ANDROID
        string adId = "YOUR_BANNER_AD_UNIT_ID";
        #elif UNITY_IPHONE
            string adId = "ca-app-pub-3940256099942544/2934735716";
        #else
            string adId = "unexpected_platform";
        #endif

        // Create a 320x50 banner at the bottom of the screen.
        this.bannerView = new BannerView(adId, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = this.buildRequest();
        this.bannerView.LoadAd(request);

    }

    private void OnDestroy()
    {
        if (this.bannerView != null)
        {
            this.bannerView.Destroy();
        }
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }
    }

    private AdRequest buildRequest() {
        AdRequest request = new AdRequest.Builder()
        .AddTestDevice("YOUR_TEST_DEVICE_ID_1")
        .AddTestDevice("YOUR_TEST_DEVICE_ID_2")
        .AddTestDevice("YOUR_TEST_DEVICE_ID_3")
        .Build();

        return request;
    }
}
