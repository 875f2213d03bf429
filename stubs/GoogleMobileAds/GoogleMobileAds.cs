// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api), only what AdmobMgr uses:
// a plain ad service where every load completes at once and a shown ad is watched to the end.
// Only a test's own call to FailNextLoadsForTest makes loads fail, as a real service does with no fill.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("MobileAds.Initialize " + appId);
        }

        private static int sLoadsToFail;

        // For tests only: nothing in the game or the example calls this.
        public static void FailNextLoadsForTest(int count)
        {
            sLoadsToFail = count;
        }

        // Each interstitial or rewarded load uses up one of the failures left.
        internal static bool LoadFails()
        {
            if (sLoadsToFail == 0)
                return false;
            sLoadsToFail--;
            return true;
        }
    }

    public class AdRequest
    {
        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        private string mAdUnitId;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            mAdUnitId = adUnitId;
        }

        /// <summary>
        /// Always succeeds: unlike the plugin's banners, it never raises OnAdFailedToLoad, and
        /// FailNextLoadsForTest does not affect it.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            Debug.Log("BannerView.Show " + mAdUnitId);
        }

        public void Hide()
        {
            Debug.Log("BannerView.Hide " + mAdUnitId);
        }

        /// <summary>
        /// Does nothing here, while the plugin releases the native banner view.
        /// </summary>
        public void Destroy()
        {
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        private string mAdUnitId;
        private bool mLoaded;

        public InterstitialAd(string adUnitId)
        {
            mAdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            mLoaded = !MobileAds.LoadFails();
            if (!mLoaded)
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }

        public bool IsLoaded()
        {
            return mLoaded;
        }

        public void Show()
        {
            if (!mLoaded)
                return;
            mLoaded = false;
            Debug.Log("InterstitialAd shown " + mAdUnitId);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            mLoaded = false;
        }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd sInstance;
        // The SDK lives as long as the app: Engine.Reset (a new app run) destroys this object.
        private GameObject mAppMarker;
        private bool mLoaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (sInstance == null || sInstance.mAppMarker == null)
                {
                    sInstance = new RewardBasedVideoAd();
                    sInstance.mAppMarker = new GameObject("RewardBasedVideoAd");
                    UnityEngine.Object.DontDestroyOnLoad(sInstance.mAppMarker);
                }
                return sInstance;
            }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            mLoaded = !MobileAds.LoadFails();
            if (!mLoaded)
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            else
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return mLoaded;
        }

        public void Show()
        {
            if (!mLoaded)
                return;
            mLoaded = false;
            Debug.Log("RewardBasedVideoAd watched");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // Reward carries no type or amount here, unlike the plugin's Reward.
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
