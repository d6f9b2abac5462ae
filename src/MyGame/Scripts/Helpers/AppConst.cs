/*
 * Holds static read-only game settings: feature toggles, two speed values, the timing of the
 * result screen, save-data key strings, ad placement names and ad network identifiers. The class
 * derives from MonoBehaviour but holds only static fields, so it is used without an instance.
 */
using UnityEngine;

//游戏常数
public class AppConst : MonoBehaviour
{
    //隐藏一切商业功能
    public static readonly bool HideMoreGame;
    /// <summary>
    /// Only the store is hidden; the other Hide flags have no initializer and default to false.
    /// </summary>
    public static readonly bool HideStore = true;
    public static readonly bool HideAppraise;
    public static readonly bool HideQrCode;
    public static readonly bool HideSpecialBanner;
    //2档的速度和3档的速度
    public static readonly int SpeedNormal = 250;
    public static readonly int SpeedUp = 500;
    //结算界面拖尾时间
    public static readonly float ResultTweenerTime = 1f;
    //关于计时器
    public static readonly string KeyCoPurchase = "PurchaseTimer";
    //游戏全局档名
    public static readonly string GameGlobalFile = "GameGlobal";
    //语盐
    public static readonly string KeyLanguage = "Language";
    //玩过引导
    public static readonly string KeyGuide = "Guide";
    //好评
    public static readonly string KeyAppraise = "Appraise";
    //提示广告
    public static readonly string KeyWatchedAD = "WatchedAD";
    //看广告次数
    public static readonly string KeyWatchAdCount = "WatchAdCount";
    //去广告
    public static readonly string KeyRemoveAD = "RemoveAD";
    //查答案
    public static readonly string KeyGetAnswer = "GetAnswer";
    //震动开关
    public static readonly string KeyShake = "Shake";
    //背景音乐
    public static readonly string KeySoundBGM = "SoundBGM";
    //音效
    public static readonly string KeySoundEffect = "SoundEffect";
    //关卡进度
    public static readonly string KeyLevelNow = "LevelNow";

    //关卡广告请前往AdvertisementManager.cs查看初始化参数
    public static readonly string UnityRewardPlaceId = "rewardedVideo";
    public static readonly string UnityInterPlaceId = "video";
    public static readonly string LikeUrl = "https://store.example/app/1001";
    public static readonly string MoreGameUrl = "https://store.example/developer/1000";
    public static readonly string TrickUrl = "https://store.example/app/1002";
    public static readonly string DontHomework = "https://store.example/app/1003";

    #region AD part
    /// <summary>
    /// Application and ad unit identifiers, grouped by ad provider.
    /// </summary>
    public static readonly string UnityAdId = "YOUR_UNITY_ADS_GAME_ID";
    public static readonly string AdMobID = "YOUR_ADMOB_APP_ID";
    public static readonly string AdMobBannerMedID = "YOUR_ADMOB_BANNER_UNIT_ID";
    public static readonly string AdMobInterID = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    public static readonly string AdMobRewardID = "YOUR_ADMOB_REWARDED_UNIT_ID";

    public static readonly string ByteDanceAppID = "YOUR_BYTEDANCE_APP_ID";
    public static readonly string ByteDanceAppName = "外卖是不可能迟到的_android";
    public static readonly string ByteDanceMedID = "YOUR_BYTEDANCE_BANNER_ID";
    public static readonly string ByteDanceInterID = "YOUR_BYTEDANCE_INTERSTITIAL_ID";
    public static readonly string ByteDanceRewardVideoID = "YOUR_BYTEDANCE_REWARDED_VIDEO_ID";
    #endregion
}
