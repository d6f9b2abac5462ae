/*
 * Forwards ad calls by method name to the current Android activity through AndroidJavaObject,
 * passing code ids and sizes through unchanged. Every method does nothing, or returns false,
 * unless Init found the system language to be Simplified Chinese. AdManager then falls back to its
 * other ad sources.
 */
using UnityEngine;

public class ByteDanceManager
{
    

    /// <summary>
    /// The current Android activity, fetched once from UnityPlayer when the class is first used;
    /// every call below goes to a method on it.
    /// </summary>
    static AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    /// <summary>
    /// Stays false until Init runs, so any call made before Init is skipped.
    /// </summary>
    static bool CN;
    public static void Init(string appId,string appName,bool debugMode)
    {
        CN = Application.systemLanguage == SystemLanguage.ChineseSimplified;
        if (!CN)
            return;
        jo.Call("Init", appId, appName, debugMode);
    }
    public static void LoadRewardVideo(string codeId, int orientation)
    {
        if (!CN)
            return;
        jo.Call("LoadRewardVideoAd", codeId, orientation);
    }
    public static void LoadInterVideo(string codeId, int orientation)
    {
        if (!CN)
            return;
        jo.Call("LoadInteractionAd", codeId, orientation);
    }
    public static void LoadBanner(string codeId, int width, int height,int horizontal,int vertical)
    {
        if (!CN)
            return;
        jo.Call("LoadBanner", codeId, width, height, horizontal, vertical);
    }
    /// <summary>
    /// Returns the Java method's bool result. AdManager treats true as shown and false as a cue to
    /// try its next source.
    /// </summary>
    public static bool ShowBanner(string codeId)
    {
        if (!CN)
            return false;
        return jo.Call<bool>("ShowBanner",codeId);
    }
    public static void HideBanner(string codeId)
    {
        if (!CN)
            return;
        jo.Call("HideBanner", codeId);
    }
    public static bool ShowReward(string codeId)
    {
        if (!CN)
            return false;
        return jo.Call<bool>("ShowRewardVideo", codeId);
    }
    public static bool ShowInter(string codeId)
    {
        if (!CN)
            return false;
        return jo.Call<bool>("ShowInterVideo", codeId);
    }
}
