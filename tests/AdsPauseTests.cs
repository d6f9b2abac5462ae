/*
 * Checks ad pacing and the pause handling around ads, leaving the app and losing the network
 * through TestGame's static helpers. Most tests boot a fresh game first, drive simulated time with
 * Host.Run and Host.Frame, and read the outcome from Host.Records and the live state:
 * Time.timeScale, the SoundManager sources, AdManager's banner and reward ad, and WindowManager's
 * windows.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static TestGame;

// JOBS.md 11, 12, 13
public class AdsPauseTests
{
    /// <summary>
    /// A null result fails the type pattern and gives false, so a window never created counts as
    /// closed, as does one that exists but is inactive in the hierarchy.
    /// </summary>
    static bool Open(WindowName name) => WindowManager.Instance.GetWindow<WindowBase>(name) is WindowBase w && w.gameObject.activeInHierarchy;

    [Fact]
    public void Interstitial_FromReachedLevel3AtMostEvery300SecondsAndNeverAfterRemoveAds()
    {
        BootAtLevel(3);
        Start.Btn_Start();
        // No interstitial on the first start; one appears only after 300 simulated seconds.
        Assert.DoesNotContain("ad interstitial", Host.Records);
        Host.Run(300, 1);
        Start.Btn_Start();
        Assert.Single(Host.Records, "ad interstitial");
        // While the interstitial shows, time is stopped and the music muted; 1.5 seconds later the
        // music is back.
        Assert.Equal(0, Time.timeScale);
        Assert.True(SoundManager.Instance.m_ASBGM.mute);
        Host.Run(1.5f);
        Assert.False(SoundManager.Instance.m_ASBGM.mute);
        Start.Btn_Start();
        // A start right after the ad falls inside the 300-second gap, so the count stays one.
        Assert.Single(Host.Records, "ad interstitial");

        Host.Run(301, 1);
        // Even after another 301 seconds, stepping one level back shows none, and with m_RemoveAd
        // set, stepping forward again shows none either.
        Start.Btn_NextPre(-1);
        Start.Btn_Start();
        Assert.Single(Host.Records, "ad interstitial");
        GameManager.m_RemoveAd = true;
        Start.Btn_NextPre(1);
        Start.Btn_Start();
        Assert.Single(Host.Records, "ad interstitial");
    }

    [Fact]
    public void RewardAd_AdMobPausesTheGameAndRewardsOnce()
    {
        TestGame.Boot();
        int rewards = 0;
        AdManager.Instance.ShowRewardAd(() => rewards++);
        Assert.Contains("ad reward", Host.Records);
        // The time stop is asserted only after one frame has run.
        Host.Frame();
        Assert.Equal(0, Time.timeScale);
        Host.Run(3);
        // After 3 seconds the callback has run once, a new reward ad is loaded and the Pause
        // window is up; only closing it puts timeScale back to 1.
        Assert.Equal(1, rewards);
        Assert.True(AdManager.Instance.m_RewardVideo.IsLoaded());
        Assert.True(Open(WindowName.Window_Pause));
        TestGame.Window<Window_Pause>(WindowName.Window_Pause).OnClose();
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void RewardAd_FallsBackFromByteDanceToAdMobToUnityAdsToNoAd()
    {
        int rewards = 0;
        // rewards is shared by all four boots: the Android path makes it 1 with no AdMob record,
        // the AdMob boot runs no time so it stays 1, the Unity Ads path makes it 2, and with no ad
        // at all it stays 2.
        TestGame.Boot(language: SystemLanguage.ChineseSimplified, setUp: () => AndroidJavaObject.SetAnswer("ShowRewardVideo", true));
        AdManager.Instance.ShowRewardAd(() => rewards++);
        Assert.Contains(Host.Records, r => r.StartsWith("android ShowRewardVideo"));
        Assert.DoesNotContain("ad reward", Host.Records);
        Assert.Equal(0, Time.timeScale);
        Host.Run(2);
        Assert.Equal(1, rewards);

        TestGame.Boot(language: SystemLanguage.ChineseSimplified);
        AdManager.Instance.ShowRewardAd(() => rewards++);
        Assert.Contains("ad reward", Host.Records);

        TestGame.Boot(setUp: () => MobileAds.LoadFails = true);
        AdManager.Instance.ShowRewardAd(() => rewards++);
        Assert.Contains("unityads " + AppConst.UnityRewardPlaceId, Host.Records);
        Host.Run(2);
        Assert.Equal(2, rewards);

        TestGame.Boot(setUp: () => { MobileAds.LoadFails = true; Advertisement.Ready = false; });
        AdManager.Instance.ShowRewardAd(() => rewards++);
        // With every source failing, the message window shows "No ad available" with its No button
        // hidden.
        Assert.Equal("No ad available", TestGame.Window<Window_CW>(WindowName.Window_CW).m_CWContent.text);
        Assert.False(TestGame.Window<Window_CW>(WindowName.Window_CW).m_BtnNoGo.activeSelf);
        Assert.Equal(2, rewards);
    }

    [Fact]
    public void FailedAdLoads_AreRetriedAfter3Then6Seconds()
    {
        TestGame.Boot(setUp: () => MobileAds.LoadFails = true);
        // Traced: the banner is unchanged at 2.8 s and replaced by 3.2 s; the new one holds
        // through 8.8 s and is replaced by 9.4 s. Since loads keep failing, ShowBannerMed still
        // returns false.
        var first = AdManager.Instance.m_BannerMed;
        Host.Run(2.8f);
        Assert.Same(first, AdManager.Instance.m_BannerMed);
        Host.Run(0.4f);
        var second = AdManager.Instance.m_BannerMed;
        Assert.NotSame(first, second);
        Host.Run(5.6f);
        Assert.Same(second, AdManager.Instance.m_BannerMed);
        Host.Run(0.6f);
        Assert.NotSame(second, AdManager.Instance.m_BannerMed);
        Assert.False(AdManager.Instance.ShowBannerMed());
    }

    [Fact]
    public void LeavingTheApp_MutesStopsTimeAndOpensPauseWithTheBanner()
    {
        // Pausing right after boot only stops time. After 3.5 s it also opens Pause, mutes effects
        // and shows the banner; resuming unmutes but leaves time at 0 until closing the window,
        // which also hides the banner.
        TestGame.Boot();
        Host.ApplicationPause(true);
        Assert.False(Open(WindowName.Window_Pause));
        Assert.Equal(0, Time.timeScale);
        Host.ApplicationPause(false);
        Assert.Equal(1, Time.timeScale);

        Host.Run(3.5f);
        Host.ApplicationPause(true);
        Assert.True(Open(WindowName.Window_Pause));
        Assert.True(SoundManager.Instance.m_ASEffect.mute);
        Assert.True(AdManager.Instance.m_BannerMed.Visible);
        Host.ApplicationPause(false);
        Assert.False(SoundManager.Instance.m_ASEffect.mute);
        Assert.Equal(0, Time.timeScale);
        TestGame.Window<Window_Pause>(WindowName.Window_Pause).OnClose();
        Assert.Equal(1, Time.timeScale);
        Assert.False(AdManager.Instance.m_BannerMed.Visible);
    }

    [Fact]
    public void LeavingTheApp_OverTheResultScreenOpensNoPauseWindow()
    {
        // Over the result screen, a pause still mutes the music but opens no Pause window.
        Play.Level(0).Failed(1);
        Host.Run(3.5f);
        Host.ApplicationPause(true);
        Assert.False(Open(WindowName.Window_Pause));
        Assert.True(SoundManager.Instance.m_ASBGM.mute);
    }

    [Fact]
    public void LosingTheNetwork_FromLevel3OnShowsNoNetworkInsteadOfPause()
    {
        // At level 2, losing the network shows nothing; at level 3, a pause plus no network shows
        // "No network" instead of Pause after one frame, with the banner hidden.
        BootAtLevel(2);
        Application.internetReachability = NetworkReachability.NotReachable;
        Host.Run(1);
        Assert.Null(TestGame.Window<Window_CW>(WindowName.Window_CW));

        BootAtLevel(3);
        Host.Run(3.5f);
        Host.ApplicationPause(true);
        Application.internetReachability = NetworkReachability.NotReachable;
        Host.Frame();
        Assert.False(Open(WindowName.Window_Pause));
        Assert.True(Open(WindowName.Window_CW));
        Assert.Equal("No network", TestGame.Window<Window_CW>(WindowName.Window_CW).m_CWContent.text);
        Assert.False(AdManager.Instance.m_BannerMed.Visible);
    }
}
