/*
 * Shake vibrates the device only while GameManager.m_IsShake is set. Share passes the screenshot
 * path under persistentDataPath, with the title and text, to a Share method called on the current
 * Android activity.
 */
using UnityEngine;

//工具类:震动、分享
public static class MyUtility
{
    /// <summary>
    /// 震动,震动开关打开时才震动
    /// </summary>
    /// <param name="type"></param>
    public static void Shake(int type)
    {
        if (!GameManager.m_IsShake)
        {
            return;
        }
        Handheld.Vibrate();
    }

    /// <summary>
    /// 分享UIRoot.CaptureShare保存的截图到系统分享面板
    /// </summary>
    public static void Share(string title = "", string text = "")
    {
        string path = Application.persistentDataPath + "/ScreenShot.jpg";
        AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("Share", path, title, text);
    }
}
