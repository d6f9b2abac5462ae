/*
 * Routes ad requests across three ad sources and pauses the game while an ad plays. The sources
 * are native calls through ByteDanceManager, the Google Mobile Ads plugin and Unity Ads, tried in
 * that order. The Google Mobile Ads event handlers only enqueue a MobInfo value under a lock.
 * Update drains that queue each frame on Unity's main thread, where it pauses or resumes play,
 * fires the reward callback and schedules reloads. Failed loads retry through CoroutineManager
 * with a delay that doubles per failure and resets on success. Init must run before any Show or
 * Load call, because the loaders pass the AdRequest it builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
    private static AdManager m_Instance;
    /// <summary>
    /// Created on first access as a component on GameManager's GameObject, so GameManager.Instance
    /// must already be set when this is first read.
    /// </summary>
    public static AdManager Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = GameManager.Instance.gameObject.AddComponent<AdManager>();
            return m_Instance;
        }
    }

    public RewardBasedVideoAd m_RewardVideo;
    public InterstitialAd m_InterVideo;
    /// <summary>
    /// True only from a successful load of the current medium banner view until the next
    /// LoadBannerMed or load failure; ShowBannerMed checks it before showing the AdMob view.
    /// </summary>
    public bool m_LoadedMed { get; private set; }
    public BannerView m_BannerMed;
    AdSize m_BannerMedSize;
    /// <summary>
    /// Built once in Init and reused for every AdMob load and reload, including the retries
    /// scheduled in Update.
    /// </summary>
    AdRequest m_Request;

    /// <summary>
    /// Events raised by the Google Mobile Ads callbacks, recorded so that Update can act on them
    /// later.
    /// </summary>
    private enum MobInfo
    {
        RewardStart,
        RewardClosed,
        Reward,
        RewardLoadFailed,
        RewardLoaded,
        InterStart,
        InterClosed,
        InterLoadFailed,
        InterLoaded,
        BannerDownLoaded,
        BannerDownLoadFailed,
        BannerMedLoaded,
        BannerMedLoadFailed,
    }
    /// <summary>
    /// Shared between the event handlers and Update; every read and write of it happens inside lock
    /// (m_AdmobInfos).
    /// </summary>
    Queue<MobInfo> m_AdmobInfos = new Queue<MobInfo>();

    /// <summary>
    /// Set by ShowRewardAd and invoked when any of the three sources grants a reward; it is not
    /// cleared after being invoked.
    /// </summary>
    Action m_RewardVideoFinish;

    /// <summary>
    /// Keeps the pause window from opening for the given number of seconds. The callback uses real
    /// time, so it still fires while Time.timeScale is 0.
    /// </summary>
    public void DelayPause(int time)
    {
        m_ShowPause = false;
        CoroutineManager.Instance.DelayRealTime(time, () =>
        {
            m_ShowPause = true;
        });
    }

    /// <summary>
    /// Unity calls this with true when the application is paused and with false when it resumes.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        PauseGame(pauseStatus);
    }
    /// <summary>
    /// PauseGame(true) mutes sound and freezes scaled time, then opens the pause window.
    /// PauseGame(false) unmutes, but it restores timeScale only when no pause or hint window is
    /// still open.
    /// </summary>
    void PauseGame(bool value)
    {
        if (value)
        {
            SoundManager.Instance.Mute(true);
            Time.timeScale = 0;
            // An active result window or a cleared m_ShowPause suppresses only the pause window;
            // the mute and timeScale 0 above have already been applied.
            var result = WindowManager.Instance.GetWindow<Window_Result>(WindowName.Window_Result);
            if (result != null && result.gameObject.activeInHierarchy)
                return;
            else if (!m_ShowPause)
                return;
            WindowManager.Instance.OpenWindow<Window_Pause>(WindowName.Window_Pause);
        }
        else
        {
            SoundManager.Instance.Mute(false);
            var pause = WindowManager.Instance.GetWindow<Window_Pause>(WindowName.Window_Pause);
            if (pause != null && pause.gameObject.activeInHierarchy)
                return;
            var hint = WindowManager.Instance.GetWindow<Window_Hint>(WindowName.Window_Hint);
            if (hint != null && hint.gameObject.activeInHierarchy)
                return;
            // Reached only when neither the pause window nor the hint window is active, so closing
            // an ad never unfreezes the game behind one of them.
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Scaled seconds since startup or since the last interstitial. Time.deltaTime is 0 while
    /// timeScale is 0, so paused time and ad time do not count toward the 300 second gap in
    /// ShowInter.
    /// </summary>
    float m_Timer;
    /// <summary>
    /// Retry delays in seconds, one per ad type. Each doubles on a load failure and goes back to 3
    /// on a successful load.
    /// </summary>
    int m_BannerMedDelayTime = 3, m_RewardVideoDelayTime = 3, m_InterVideoDelayTime = 3;
    private void Update()
    {
        // Drains everything queued since the last frame while holding the lock, so handlers
        // enqueuing from other threads wait until the drain ends.
        lock (m_AdmobInfos)
        {
            while (m_AdmobInfos.Count > 0)
            {
                switch (m_AdmobInfos.Dequeue())
                {
                    case MobInfo.RewardStart:
                        {
                            PauseGame(true);
                        }
                        break;
                    // A closed reward ad resumes play and immediately starts loading the next
                    // reward ad, so one is ready for the next ShowRewardAd.
                    case MobInfo.RewardClosed:
                        {
                            PauseGame(false);
                            m_RewardVideo.LoadAd(m_Request, AppConst.AdMobRewardID);
                        }
                        break;
                    case MobInfo.Reward:
                        {
                            if (m_RewardVideoFinish != null)
                                m_RewardVideoFinish();
                        }
                        break;
                    case MobInfo.RewardLoaded:
                        {
                            m_RewardVideoDelayTime = 3;
                        }
                        break;
                    // Example: three failures in a row schedule reloads after 3, 6 and 12 real
                    // seconds, and the next delay is 24 until a RewardLoaded resets it to 3. The
                    // delays use real time, so retries continue while the game is frozen.
                    case MobInfo.RewardLoadFailed:
                        {
                            CoroutineManager.Instance.DelayRealTime(m_RewardVideoDelayTime,
                            () =>
                            {
                                m_RewardVideo.LoadAd(m_Request, AppConst.AdMobRewardID);
                            });
                            m_RewardVideoDelayTime *= 2;
                        }
                        break;
                    case MobInfo.InterStart:
                        {
                            PauseGame(true);
                        }
                        break;
                    case MobInfo.InterClosed:
                        {
                            PauseGame(false);
                            m_InterVideo.LoadAd(m_Request);
                        }
                        break;
                    case MobInfo.InterLoaded:
                        {
                            m_InterVideoDelayTime = 3;
                        }
                        break;
                    case MobInfo.InterLoadFailed:
                        {
                            CoroutineManager.Instance.DelayRealTime(m_InterVideoDelayTime,
                            () =>
                            {
                                m_InterVideo.LoadAd(m_Request);
                            });
                            m_InterVideoDelayTime *= 2;
                        }
                        break;
                    case MobInfo.BannerDownLoaded:
                        {
                        }
                        break;
                    case MobInfo.BannerDownLoadFailed:
                        {
                        }
                        break;
                    case MobInfo.BannerMedLoaded:
                        {
                            m_LoadedMed = true;
                            m_BannerMedDelayTime = 3;
                        }
                        break;
                    // On failure the whole banner view is rebuilt through LoadBannerMed rather
                    // than reloaded, using the same doubling delay.
                    case MobInfo.BannerMedLoadFailed:
                        {
                            m_LoadedMed = false;
                            CoroutineManager.Instance.DelayRealTime(m_BannerMedDelayTime,
                            () =>
                            {
                                LoadBannerMed();
                            });
                            m_BannerMedDelayTime *= 2;
                        }
                        break;
                }
            }
        }

        m_Timer += Time.deltaTime;
        // Checked every frame. With no network and a saved level above 2, the pause window is
        // closed and the banner is hidden. The no-network window then opens, and the early return
        // stops it from being reopened while it is already showing.
        if (Application.internetReachability == NetworkReachability.NotReachable && GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyLevelNow).ToInt() > 2)
        {
            WindowManager.Instance.CloseWindow(WindowName.Window_Pause);
            var window = WindowManager.Instance.GetWindow<Window_CW>(WindowName.Window_CW);
            if (window != null && window.gameObject.activeInHierarchy)
                return;
            Instance.HideBannerMed();
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowLackNet();
        }
    }

    /// <summary>
    /// Starts all three SDKs and preloads every ad type.
    /// </summary>
    public void Init()
    {
        // For the first 3 real seconds, an application pause only mutes and freezes the game,
        // without opening the pause window.
        DelayPause(3);
        ByteDanceManager.Init(AppConst.ByteDanceAppID, AppConst.ByteDanceAppName, false);

        m_BannerMedSize = AdSize.MediumRectangle;
        // Banner width and height come from the smaller screen side in inches. Example: a 1080 x
        // 1920 screen at 480 dpi gives min(2.25, 4) = 2.25, so width = (int)(712 / 2.25) = 316 and
        // height = (int)(592 / 2.25) = 263.
        float screenInches = Mathf.Min(Screen.width / Screen.dpi, Screen.height / Screen.dpi);
        int width = (int)(712 / screenInches);
        int height = (int)(592 / screenInches);
        ByteDanceManager.LoadBanner(AppConst.ByteDanceMedID, width, height, 0, 0);

        ByteDanceManager.LoadRewardVideo(AppConst.ByteDanceRewardVideoID, 1);
        ByteDanceManager.LoadInterVideo(AppConst.ByteDanceInterID, 1);

        MobileAds.Initialize(AppConst.AdMobID);
        // Must exist before the three loaders below, which all pass it to LoadAd.
        m_Request = new AdRequest.Builder().Build();

        LoadBannerMed();
        LoadRewardVideo();
        LoadInter();

        Advertisement.Initialize(AppConst.UnityAdId, false);
    }

    /// <summary>
    /// Takes the shared RewardBasedVideoAd singleton, wires its events to the enqueue handlers and
    /// starts the first load. Later reloads go through Update instead of this method.
    /// </summary>
    public void LoadRewardVideo()
    {
        m_RewardVideo = RewardBasedVideoAd.Instance;
        m_RewardVideo.OnAdStarted += OnMobRewardStart;
        m_RewardVideo.OnAdClosed += OnMobRewardClosed;
        m_RewardVideo.OnAdRewarded += OnMobReward;
        m_RewardVideo.OnAdFailedToLoad += OnMobRewardLoadFailed;
        m_RewardVideo.OnAdLoaded += OnMobRewardLoaded;
        m_RewardVideo.LoadAd(m_Request, AppConst.AdMobRewardID);
    }

    /// <summary>
    /// Creates the interstitial object and wires its events. Update reloads this same object after
    /// a close or a failed load.
    /// </summary>
    public void LoadInter()
    {
        m_InterVideo = new InterstitialAd(AppConst.AdMobInterID);
        m_InterVideo.OnAdOpening += OnMobInterStart;
        m_InterVideo.OnAdClosed += OnMobInterClosed;
        m_InterVideo.OnAdFailedToLoad += OnMobInterLoadFailed;
        m_InterVideo.OnAdLoaded += OnMobInterLoaded;
        m_InterVideo.LoadAd(m_Request);
    }

    bool m_LastShowBDMed;
    /// <summary>
    /// Destroys any previous medium banner and builds a new one centred on screen. It is hidden
    /// right after LoadAd, so it loads without appearing until ShowBannerMed.
    /// </summary>
    public void LoadBannerMed()
    {
        m_LoadedMed = false;
        if (m_BannerMed != null) m_BannerMed.Destroy();
        m_BannerMed = new BannerView(AppConst.AdMobBannerMedID, m_BannerMedSize, AdPosition.Center);
        m_BannerMed.OnAdLoaded += OnMobBannerMedLoaded;
        m_BannerMed.OnAdFailedToLoad += OnMobBannerMedLoadFailed;
        m_BannerMed.LoadAd(m_Request);
        m_BannerMed.Hide();
    }

    /// <summary>
    /// Shows the medium banner from the first source that has one: the ByteDanceManager banner
    /// first, then the AdMob view. Returns false when neither is available. HideBannerMed hides
    /// both.
    /// </summary>
    public bool ShowBannerMed()
    {
        if (ByteDanceManager.ShowBanner(AppConst.ByteDanceMedID))
        {
        }
        else if (m_LoadedMed)
        {
            m_BannerMed.Show();
        }
        else
            return false;
        return true;
    }
    public void HideBannerMed()
    {
        if (m_BannerMed != null)
            m_BannerMed.Hide();

        ByteDanceManager.HideBanner(AppConst.ByteDanceMedID);
    }

    /// <summary>
    /// Shows one interstitial unless ads are removed or fewer than 300 unpaused seconds have passed
    /// since the last one. Sources are tried as ByteDanceManager, then AdMob, then Unity Ads. When
    /// none is ready it returns without resetting the timer, so the next call tries again.
    /// </summary>
    public void ShowInter()
    {
        if (GameManager.m_RemoveAd)
            return;
        if (m_Timer < 300)
            return;
        if (ByteDanceManager.ShowInter(AppConst.ByteDanceInterID))
        {
        }
        else if (m_InterVideo.IsLoaded())
        {
            m_InterVideo.Show();
        }
        else if (Advertisement.IsReady(AppConst.UnityInterPlaceId))
        {
            var options = new ShowOptions { resultCallback = HandleInterResult };
            Advertisement.Show(AppConst.UnityInterPlaceId, options);
        }
        else
            return;

        // Makes the pause window open behind the ad and restarts the 300 second gap. The game
        // stays frozen until the ad's close callback calls PauseGame(false).
        m_ShowPause = true;
        m_Timer = 0;
        PauseGame(true);
    }

    /// <summary>
    /// When false, PauseGame(true) still mutes and freezes the game but opens no pause window.
    /// DelayPause clears it for a while, and both Show methods set it again.
    /// </summary>
    internal bool m_ShowPause;
    /// <summary>
    /// Uses the same source order as ShowInter, without the time gap. When no source is ready, the
    /// player sees the lack-of-ad window and the callback is not stored.
    /// </summary>
    public void ShowRewardAd(Action FinishCallBack = null)
    {
        if (ByteDanceManager.ShowReward(AppConst.ByteDanceRewardVideoID))
        {
        }
        else if (m_RewardVideo.IsLoaded())
        {
            m_RewardVideo.Show();
        }
        else if (Advertisement.IsReady(AppConst.UnityRewardPlaceId))
        {
            var options = new ShowOptions { resultCallback = HandleRewardResult };
            Advertisement.Show(AppConst.UnityRewardPlaceId, options);
        }
        else
        {
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowLackAD();
            return;
        }
        m_ShowPause = true;
        // AdMob reward events are only handled in a later Update, which runs after this
        // assignment.
        m_RewardVideoFinish = FinishCallBack;
        PauseGame(true);
    }

    /// <summary>
    /// Handles the Unity Ads result for a reward ad. Only Finished grants the reward, and every
    /// result resumes the game.
    /// </summary>
    private void HandleRewardResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                if (m_RewardVideoFinish != null)
                    m_RewardVideoFinish();
                PauseGame(false);
                break;
            case ShowResult.Skipped:
                PauseGame(false);
                break;
            case ShowResult.Failed:
                PauseGame(false);
                break;
        }
    }
    /// <summary>
    /// Handles the Unity Ads result for an interstitial; every outcome simply resumes the game.
    /// </summary>
    private void HandleInterResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                PauseGame(false);
                break;
            case ShowResult.Skipped:
                PauseGame(false);
                break;
            case ShowResult.Failed:
                PauseGame(false);
                break;
        }
    }

    #region 奖励回调
    /// <summary>
    /// These handlers only enqueue their event, and Update does the actual work on the next frame.
    /// </summary>
    public void OnMobRewardStart(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.RewardStart);
        }
    }
    public void OnMobRewardClosed(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.RewardClosed);
        }
    }
    public void OnMobReward(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.Reward);
        }
    }
    public void OnMobRewardLoaded(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.RewardLoaded);
        }
    }
    public void OnMobRewardLoadFailed(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.RewardLoadFailed);
        }
    }
    #endregion
    #region 插屏回调
    public void OnMobInterStart(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.InterStart);
        }
    }
    public void OnMobInterLoaded(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.InterLoaded);
        }
    }
    public void OnMobInterClosed(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.InterClosed);
        }
    }
    public void OnMobInterLoadFailed(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.InterLoadFailed);
        }
    }
    #endregion
    #region 横幅回调
    public void OnMobBannerDownLoaded(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.BannerDownLoaded);
        }
    }
    public void OnMobBannerDownLoadFailed(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.BannerDownLoadFailed);
        }
    }
    public void OnMobBannerMedLoaded(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.BannerMedLoaded);
        }
    }
    public void OnMobBannerMedLoadFailed(object sender, EventArgs args)
    {
        lock (m_AdmobInfos)
        {
            m_AdmobInfos.Enqueue(MobInfo.BannerMedLoadFailed);
        }
    }
    #endregion

    #region 字节跳动回调
    /// <summary>
    /// Receives the ad's code id, which these handlers ignore. Unlike the AdMob handlers, they act
    /// immediately instead of queueing.
    /// </summary>
    public void OnByteDanceVideoStart(string codeId)
    {
        PauseGame(true);
    }
    public void OnByteDanceVideoClose(string codeId)
    {
        PauseGame(false);
    }
    public void OnByteDanceReward(string codeId)
    {
        if (m_RewardVideoFinish != null)
            m_RewardVideoFinish();
    }
    #endregion
}
