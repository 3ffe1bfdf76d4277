// Stand-in for the Google Mobile Ads plugin: ads load and show by printing; no network, no ads.
// Compiled with the game's scripts, as Unity compiles plugin sources.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public int Width { get; private set; }
        public int Height { get; private set; }
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public class AdRequest
    {
        public List<string> TestDevices { get; private set; }

        public class Builder
        {
            List<string> testDevices = new List<string>();
            public Builder AddTestDevice(string deviceId) { testDevices.Add(deviceId); return this; }
            public AdRequest Build() { return new AdRequest { TestDevices = new List<string>(testDevices) }; }
        }
    }

    public class BannerView
    {
        readonly string adUnitId;
        readonly AdPosition position;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; this.position = position; }
        public void LoadAd(AdRequest request) { Console.WriteLine("[ads] banner " + adUnitId + " loaded, shown at " + position); }
        public void Destroy() { Console.WriteLine("[ads] banner " + adUnitId + " destroyed"); }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { loaded = true; Console.WriteLine("[ads] interstitial " + adUnitId + " loaded"); }
        public bool IsLoaded() { return loaded; }
        public void Show() { Console.WriteLine("[ads] interstitial " + adUnitId + " shown"); }
        public void Destroy() { loaded = false; Console.WriteLine("[ads] interstitial " + adUnitId + " destroyed"); }
    }

    // types that the plugin fragments in src only name
    public class AdFailedToLoadEventArgs : EventArgs { }
    public class CustomNativeEventArgs : EventArgs { }
}
