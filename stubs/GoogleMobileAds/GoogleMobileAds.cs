// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): a banner or interstitial loads at once (OnAdLoaded); an interstitial shown closes at once (OnAdClosed) and must be loaded again; calls are recorded and what the player would see is logged in GoogleMobileAdsStandIn.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class AdRequest
    {
        AdRequest() { }
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        readonly string adUnitId;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; GoogleMobileAdsStandIn.Calls.Add("BannerView " + adUnitId + " " + position); }
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public bool Visible { get; private set; }
        /// <summary>
        /// In this stub the result is set by GoogleMobileAdsStandIn.Ready and the event fires
        /// synchronously inside LoadAd, unlike the SDK, which loads over the network and raises
        /// OnAdLoaded or OnAdFailedToLoad later.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            GoogleMobileAdsStandIn.Calls.Add("BannerView.LoadAd " + adUnitId);
            if (GoogleMobileAdsStandIn.Ready) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }
        public void Show() { GoogleMobileAdsStandIn.Calls.Add("BannerView.Show"); Visible = true; UnityEngine.Debug.Log("[AdMob] banner shown"); }
        public void Hide() { GoogleMobileAdsStandIn.Calls.Add("BannerView.Hide"); Visible = false; }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public bool IsLoaded() { return loaded; }
        public void LoadAd(AdRequest request)
        {
            GoogleMobileAdsStandIn.Calls.Add("InterstitialAd.LoadAd " + adUnitId);
            loaded = GoogleMobileAdsStandIn.Ready;
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }
        /// <summary>
        /// Unlike the SDK, where OnAdClosed fires only when the player dismisses the full-screen
        /// ad, this stub raises it at once inside Show.
        /// </summary>
        public void Show()
        {
            GoogleMobileAdsStandIn.Calls.Add("InterstitialAd.Show " + adUnitId);
            if (!loaded) return;
            loaded = false;
            UnityEngine.Debug.Log("[AdMob] interstitial shown and closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    // Test hooks and records of the stand-in (not part of the SDK).
    public static class GoogleMobileAdsStandIn
    {
        public static bool Ready = true;
        public static readonly List<string> Calls = new List<string>();
        public static void Reset() { Ready = true; Calls.Clear(); }
    }
}
