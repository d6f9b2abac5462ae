// Stand-ins for the ad services: Google Mobile Ads (GoogleMobileAds.Api) and Unity Ads
// (UnityEngine.Advertisements). No ad is fetched or shown. AdMob's loads succeed unless the host or a test
// says they fail; showing raises the SDK's events in its order (opening / started at once, then after the
// ad's seconds rewarded and closed). Unity Ads answers IsReady and Show with the result that is set.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // set by the host or a test: the next loads fail to load
        public static bool LoadFails;
        // how long an ad plays
        public const float AdSeconds = 1;
        public static void Initialize(string appId) { }
        internal static void Reset() { LoadFails = false; }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public enum AdPosition { Top, Bottom, Center }
    public class AdSize
    {
        public int Width, Height;
        public AdSize(int width, int height) { Width = width; Height = height; }
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
    }

    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdFailedToLoad, OnAdOpening, OnAdClosed;
        protected bool m_Loaded;
        public bool IsLoaded() => m_Loaded;
        protected void Load()
        {
            m_Loaded = !MobileAds.LoadFails;
            (m_Loaded ? OnAdLoaded : OnAdFailedToLoad)?.Invoke(this, EventArgs.Empty);
        }
        protected void Opening() => OnAdOpening?.Invoke(this, EventArgs.Empty);
        protected void Closed() => OnAdClosed?.Invoke(this, EventArgs.Empty);
    }

    public class RewardBasedVideoAd : AdBase
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdStarted, OnAdRewarded;
        public void LoadAd(AdRequest request, string adUnitId) => Load();
        public void Show()
        {
            if (!m_Loaded) return;
            m_Loaded = false;
            Host.Record("ad reward");
            Opening();
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            Host.After(MobileAds.AdSeconds, () => { OnAdRewarded?.Invoke(this, EventArgs.Empty); Closed(); });
        }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => Load();
        public void Show()
        {
            if (!m_Loaded) return;
            m_Loaded = false;
            Host.Record("ad interstitial");
            Opening();
            Host.After(MobileAds.AdSeconds, Closed);
        }
        public void Destroy() { }
    }

    public class BannerView : AdBase
    {
        public bool Visible { get; private set; }
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public void LoadAd(AdRequest request) => Load();
        public void Show() { if (!Visible) Host.Record("ad banner shown"); Visible = true; }
        public void Hide() { if (Visible) Host.Record("ad banner hidden"); Visible = false; }
        public void Destroy() { Visible = false; }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }
    public static class Advertisement
    {
        // set by the host or a test
        public static bool Ready = true;
        public static ShowResult Result = ShowResult.Finished;
        public static void Initialize(string gameId, bool testMode) { }
        public static bool IsReady(string placementId) => Ready;
        public static void Show(string placementId, ShowOptions options)
        {
            Host.Record("unityads " + placementId);
            var result = Result;
            Host.After(GoogleMobileAds.Api.MobileAds.AdSeconds, () => options?.resultCallback?.Invoke(result));
        }
        internal static void Reset() { Ready = true; Result = ShowResult.Finished; }
    }
}
