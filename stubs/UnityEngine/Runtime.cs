// Stand-in for Unity's runtime services: coroutines and their yield instructions, Time, Input, Screen,
// Application, Debug, Camera, the device (Handheld, ScreenCapture), GUILayout and the plain components
// (audio, particles, colliders). Time and input are set by the host (Host); the device only records.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { internal virtual bool keepWaiting => false; }
    public sealed class WaitForSeconds : YieldInstruction
    {
        readonly double m_Until;
        public WaitForSeconds(float seconds) { m_Until = Time.s_Time + seconds; }
        internal override bool keepWaiting => Time.s_Time < m_Until - 1e-6;
    }
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        readonly double m_Until;
        public WaitForSecondsRealtime(float seconds) { m_Until = Time.s_Real + seconds; }
        internal override bool keepWaiting => Time.s_Real < m_Until - 1e-6;
    }
    public class AsyncOperation : YieldInstruction
    {
        internal int m_DoneFrame;
        public bool isDone => Time.frameCount >= m_DoneFrame;
        internal override bool keepWaiting => !isDone;
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        internal bool m_Stopped, m_Done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Root = routine; m_Stack.Push(routine); }
        internal override bool keepWaiting => !m_Done && !m_Stopped;

        internal void Resume()
        {
            if (m_Stopped || m_Done) return;
            if (m_Wait is YieldInstruction y && y.keepWaiting) return;
            Step();
        }
        // runs the routine up to its next yield, as Unity does when it starts or resumes one
        internal void Step()
        {
            while (!m_Stopped && m_Stack.Count > 0)
            {
                var top = m_Stack.Peek();
                if (!top.MoveNext()) { m_Stack.Pop(); continue; }
                if (m_Stopped) break;
                if (top.Current is IEnumerator nested) { m_Stack.Push(nested); continue; }
                m_Wait = top.Current;
                return;
            }
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }
    }

    public static class Time
    {
        internal static double s_Time, s_Real;
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)s_Time;
        public static float realtimeSinceStartup => (float)s_Real;
        public static int frameCount { get; private set; }
        internal static void Reset()
        {
            s_Time = s_Real = 0;
            timeScale = 1;
            deltaTime = unscaledDeltaTime = 0;
            frameCount = 0;
        }
        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            s_Time += deltaTime;
            s_Real += seconds;
            frameCount++;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        static bool s_Down, s_Up;
        public static Vector3 mousePosition { get; private set; }
        internal static readonly List<Touch> s_Touches = new List<Touch>();
        public static int touchCount => s_Touches.Count;
        public static Touch GetTouch(int index) => s_Touches[index];
        /// <summary>
        /// Only button 0 ever reports a press or release in this stub, unlike Unity, which also
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        internal static void Set(Vector2 position, bool down, bool up)
        {
            mousePosition = position;
            s_Down |= down;
            s_Up |= up;
        }
        internal static void SetTouch(TouchPhase phase, Vector2 position)
        {
            s_Touches.Clear();
            s_Touches.Add(new Touch { phase = phase, position = position });
        }
        internal static void EndFrame() { s_Down = s_Up = false; }
        internal static void Reset() { s_Down = s_Up = false; mousePosition = Vector3.zero; s_Touches.Clear(); }
    }

    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class Screen
    {
        /// <summary>
        /// These are fixed values that code may overwrite, unlike Unity, which reports the real
        /// display and keeps width and height read-only.
        /// </summary>
        public static int width = 1334;
        public static int height = 750;
        public static float dpi = 326;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Japanese, Korean, Spanish, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public static class Application
    {
        public static bool runInBackground;
        public static string persistentDataPath = System.IO.Path.GetTempPath();
        public static string streamingAssetsPath = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// The URL is only recorded with the host, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Host.Record("url " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Logs.Add(message?.ToString());
        public static void LogWarning(object message) => Host.Logs.Add("warning: " + message);
        public static void LogError(object message)
        {
            Host.Logs.Add("error: " + message);
            Console.Error.WriteLine("error: " + message);
        }
    }

    public class Camera : Behaviour
    {
        internal static Camera s_Main;
        public static Camera main
        {
            get
            {
                // Unity returns null when no camera is tagged MainCamera, but this stub creates
                // and keeps a new "Main Camera" object on first use, so the getter never gives
                // null.
                if (s_Main == null) s_Main = new GameObject("Main Camera").AddComponent<Camera>();
                return s_Main;
            }
        }
        // the screen and the world have the same units here
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Handheld
    {
        /// <summary>
        /// Only recorded, unlike Unity, which vibrates the device.
        /// </summary>
        public static void Vibrate() => Host.Record("vibrate");
    }
    public static class ScreenCapture
    {
        /// <summary>
        /// Only the file name is recorded and no image file is written, unlike Unity, which saves a
        /// screenshot.
        /// </summary>
        public static void CaptureScreenshot(string filename) => Host.Record("capture " + filename);
    }

    public class GUIStyleState { public Color textColor; }
    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }
    public static class GUILayout
    {
        public static void BeginVertical() { }
        public static void EndVertical() { }
        /// <summary>
        /// The style is ignored and only the text is kept, while Unity draws the label in an OnGUI
        /// pass.
        /// </summary>
        public static void Label(string text, GUIStyle style) => Host.GuiLabels.Add(text);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
    public class Sprite : Object
    {
        public Rect textureRect { get; internal set; } = new Rect(0, 0, 100, 100);
        public Rect rect => textureRect;
    }
    public class AudioClip : Object { }
    public class AudioListener : Behaviour { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }
        public void Play()
        {
            // isPlaying stays true until Stop is called, unlike Unity, which clears it when a
            // non-looping clip reaches its end.
            isPlaying = clip != null;
            Host.Record((loop ? "loop " : "play ") + Heard(clip));
        }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// volumeScale is ignored here, and the clip is only recorded.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Host.Record("play " + Heard(clip));
        string Heard(AudioClip clip) => (clip != null ? clip.name : "none") + (mute || volume == 0 ? " (silent)" : "");
    }
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
    public class Collider2D : Behaviour
    {
        public Collider2D() { Host.s_Colliders.Add(this); }
    }
}
