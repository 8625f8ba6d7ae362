// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): AdMob's banner, interstitial and
// rewarded video. Loading always succeeds: OnAdLoaded is raised a frame later. Showing a loaded ad raises its
// events in the order a real ad does, one frame apart, on the game's thread (EngineHost.post), never inside
// the caller's call: interstitial OnAdOpening, OnAdClosed; rewarded video OnAdOpening, OnAdRewarded,
// OnAdClosed. A shown ad is used up (IsLoaded is false until the next load). A banner's Show/Hide only records
// whether it is visible and writes it to the log. Not Google's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public int Width { get; private set; }
        public int Height { get; private set; }
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        AdRequest() { }

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }

            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>A banner: loads, and is shown or hidden.</summary>
    public class BannerView
    {
        readonly string adUnitId;
        readonly AdSize size;
        readonly AdPosition position;

        public bool isVisible { get; private set; } = true; // a new banner shows once loaded, until hidden

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId; size = adSize; this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            EngineHost.log("AdMob: banner " + adUnitId + " (" + size.Width + "x" + size.Height + ", " + position + ") loading");
            EngineHost.post(() =>
            {
                EngineHost.log("AdMob: banner " + adUnitId + " loaded" + (isVisible ? ", shown" : ", hidden"));
            });
        }

        public void Show()
        {
            isVisible = true;
            EngineHost.log("AdMob: banner " + adUnitId + " shown");
        }

        public void Hide()
        {
            isVisible = false;
            EngineHost.log("AdMob: banner " + adUnitId + " hidden");
        }
    }

    /// <summary>A full-screen ad: load, show (opening, closed), destroy.</summary>
    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loading, loaded, showing, destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            if (destroyed) { EngineHost.log("AdMob: interstitial " + adUnitId + " is destroyed: not loaded"); return; }
            if (loading || showing) return;
            loading = true;
            EngineHost.log("AdMob: interstitial " + adUnitId + " loading");
            EngineHost.post(() =>
            {
                loading = false;
                if (destroyed) return;
                loaded = true;
                EngineHost.log("AdMob: interstitial " + adUnitId + " loaded");
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded && !destroyed; }

        public void Show()
        {
            if (!IsLoaded() || showing) { EngineHost.log("AdMob: interstitial " + adUnitId + " is not ready: not shown"); return; }
            loaded = false;
            showing = true;
            EngineHost.log("AdMob: interstitial " + adUnitId + " showing");
            EngineHost.post(() =>
            {
                EngineHost.log("AdMob: interstitial " + adUnitId + " opened");
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                EngineHost.post(() =>
                {
                    showing = false;
                    EngineHost.log("AdMob: interstitial " + adUnitId + " closed");
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
            });
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }

    /// <summary>The rewarded video: one for the app, loaded with an ad unit, shown (opening, rewarded, closed).</summary>
    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null) instance = new RewardBasedVideoAd();
                return instance;
            }
        }

        string adUnitId;
        bool loading, loaded, showing;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (loading || showing) return; // the SDK loads one video at a time
            this.adUnitId = adUnitId;
            loading = true;
            EngineHost.log("AdMob: rewarded video " + adUnitId + " loading");
            EngineHost.post(() =>
            {
                loading = false;
                loaded = true;
                EngineHost.log("AdMob: rewarded video " + adUnitId + " loaded");
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded || showing) { EngineHost.log("AdMob: rewarded video is not ready: not shown"); return; }
            loaded = false;
            showing = true;
            EngineHost.log("AdMob: rewarded video " + adUnitId + " showing");
            EngineHost.post(() =>
            {
                EngineHost.log("AdMob: rewarded video " + adUnitId + " opened");
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                EngineHost.post(() =>
                {
                    var reward = new Reward { Type = "reward", Amount = 1 };
                    EngineHost.log("AdMob: rewarded video " + adUnitId + " watched to the end: rewarded");
                    OnAdRewarded?.Invoke(this, reward);
                    EngineHost.post(() =>
                    {
                        showing = false;
                        EngineHost.log("AdMob: rewarded video " + adUnitId + " closed");
                        OnAdClosed?.Invoke(this, EventArgs.Empty);
                    });
                });
            });
        }
    }
}
