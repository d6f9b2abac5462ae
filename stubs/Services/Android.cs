// Stand-in for Unity's Android bridge (AndroidJavaClass / AndroidJavaObject): the device's Java side is not
// here. Every call is recorded ("android Method(args)"); calls that answer get the answer a test set, else
// false / default. When a test makes an ad method answer true, the ad plugin's callbacks are sent back to
// the game by UnitySendMessage, as the ByteDance plugin does: start, then after the ad, reward and close.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        static readonly Dictionary<string, object> s_Answers = new Dictionary<string, object>();
        // the scene object the plugin's callbacks go to
        const string CallbackObject = "GameManager";

        public AndroidJavaObject(string className, params object[] args) { }

        /// <summary>For tests: what a Java method answers from now on.</summary>
        public static void SetAnswer(string method, object answer) => s_Answers[method] = answer;
        internal static void Reset() => s_Answers.Clear();

        public void Call(string methodName, params object[] args) => Record(methodName, args);
        public T Call<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            var answer = s_Answers.TryGetValue(methodName, out var a) ? (T)a : default(T);
            if (answer is bool shown && shown && (methodName == "ShowRewardVideo" || methodName == "ShowInterVideo"))
            {
                var code = args.Length > 0 ? args[0] as string : null;
                SendBack("OnByteDanceVideoStart", code);
                Host.After(GoogleMobileAds.Api.MobileAds.AdSeconds, () =>
                {
                    if (methodName == "ShowRewardVideo") SendBack("OnByteDanceReward", code);
                    SendBack("OnByteDanceVideoClose", code);
                });
            }
            return answer;
        }
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(fieldName);
            return s_Answers.TryGetValue(fieldName, out var a) ? (T)a : default(T);
        }

        static void Record(string method, object[] args) =>
            Host.Record("android " + method + "(" + string.Join(", ", args.Select(a => a?.ToString())) + ")");
        static void SendBack(string method, string arg) =>
            Host.Find(CallbackObject)?.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
