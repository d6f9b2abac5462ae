// The host's side of the Unity stand-in: what the engine does between the scripts' calls. It runs frames
// (Start, Update, coroutines, tweens, then the end-of-frame Destroy), delivers input and events, holds the
// settings the engine would read from the device, and records what was asked of the device. The start
// (example/) and the tests drive it; it resets its world between runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<RectTransform> s_Roots = new List<RectTransform>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly List<(double, Action)> s_Later = new List<(double, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        // what was asked of the device, in order: "play <clip>", "bgm <clip>", "url <url>", "vibrate", "capture <file>", "share <file>", "android <method>"
        public static readonly List<string> Records = new List<string>();
        // what Debug logged: errors start with "error: "
        public static readonly List<string> Logs = new List<string>();
        // what OnGUI drew as labels during the last frame
        public static readonly List<string> GuiLabels = new List<string>();

        /// <summary>Clears the world: objects, time, input, settings and records.</summary>
        public static void Reset()
        {
            foreach (var b in s_Behaviours) b.m_Destroyed = true;
            foreach (var r in s_Roots) MarkDestroyed(r.gameObject);
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_ToDestroy.Clear();
            s_Later.Clear();
            s_Colliders.Clear();
            s_Touching.Clear();
            Records.Clear();
            Logs.Clear();
            GuiLabels.Clear();
            Time.Reset();
            Input.Reset();
            Camera.s_Main = null;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.systemLanguage = SystemLanguage.English;
            DG.Tweening.DOTween.Clear();
            Purchasing.UnityPurchasing.Reset();
            GoogleMobileAds.Api.MobileAds.Reset();
            Advertisements.Advertisement.Reset();
            AndroidJavaObject.Reset();
            Placeholders.s_Prefabs.Clear();
        }

        /// <summary>Runs one frame of <paramref name="seconds"/> of real time.</summary>
        public static void Frame(float seconds = 1f / 60)
        {
            Time.Advance(seconds);
            foreach (var b in s_Behaviours.ToArray())
            {
                if (!Runs(b)) continue;
                if (!b.m_Started) { b.m_Started = true; Call(b, "Start"); }
            }
            foreach (var b in s_Behaviours.ToArray()) if (Runs(b)) Call(b, "FixedUpdate");
            foreach (var b in s_Behaviours.ToArray()) if (Runs(b)) Call(b, "Update");
            foreach (var b in s_Behaviours.ToArray())
                foreach (var co in b.m_Coroutines.ToArray()) if (Runs(b)) co.Resume();
            foreach (var b in s_Behaviours.ToArray()) if (Runs(b)) Call(b, "LateUpdate");
            foreach (var later in s_Later.Where(l => l.Item1 <= Time.s_Real + 1e-6).ToArray())
            {
                s_Later.Remove(later);
                later.Item2();
            }
            DG.Tweening.DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime);
            Triggers();
            GuiLabels.Clear();
            foreach (var b in s_Behaviours.ToArray()) if (Runs(b)) Call(b, "OnGUI");
            while (s_ToDestroy.Count > 0)
            {
                var list = s_ToDestroy.ToArray();
                s_ToDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            Input.EndFrame();
        }

        /// <summary>Runs frames of <paramref name="step"/> until <paramref name="seconds"/> of real time have passed.</summary>
        public static void Run(float seconds, float step = 1f / 30)
        {
            for (float t = 0; t < seconds - 1e-4f; t += step) Frame(step);
        }

        static bool Runs(MonoBehaviour b) => !b.m_Destroyed && b.m_Enabled && b.m_Awoken && b.gameObject.activeInHierarchy;

        // --- input and events ---
        public static void SetMouse(Vector2 position, bool down = false, bool up = false) => Input.Set(position, down, up);
        public static void SetTouch(TouchPhase phase, Vector2 position) => Input.SetTouch(phase, position);

        /// <summary>A tap on the object: its click handlers, as the event system would call them.</summary>
        public static void Click(GameObject target) =>
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(new PointerEventData { position = Input.mousePosition }));
        public static void Drag(GameObject target) =>
            Send<IDragHandler>(target, h => h.OnDrag(new PointerEventData { position = Input.mousePosition }));
        public static void PointerExit(GameObject target) =>
            Send<IPointerExitHandler>(target, h => h.OnPointerExit(new PointerEventData { position = Input.mousePosition }));
        static void Send<T>(GameObject target, Action<T> action)
        {
            // the event system hands the event to the first object up the parents that handles it
            for (var t = target.transform; t != null; t = t.m_Parent)
            {
                var handlers = t.GetComponents<T>();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers) if (((Behaviour)(object)h).isActiveAndEnabled) action(h);
                return;
            }
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (var b in s_Behaviours.ToArray()) if (Runs(b)) Call(b, "OnApplicationPause", paused);
        }

        // 2D triggers: when two colliders' rectangles come to overlap, the behaviours on each get OnTriggerEnter2D
        internal static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        static readonly HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();
        static void Triggers()
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            var live = s_Colliders.Where(c => c.isActiveAndEnabled).ToList();
            foreach (var a in live)
                foreach (var b in live)
                {
                    if (a == b) continue;
                    if (!Overlap(a.transform, b.transform)) { s_Touching.Remove((a, b)); continue; }
                    if (!s_Touching.Add((a, b))) continue;
                    foreach (var m in a.GetComponents<MonoBehaviour>()) if (Runs(m)) Call(m, "OnTriggerEnter2D", b);
                }
        }
        static bool Overlap(RectTransform a, RectTransform b)
        {
            Vector3 pa = a.position, pb = b.position, sa = a.lossyScale, sb = b.lossyScale;
            return Math.Abs(pa.x - pb.x) * 2 < Math.Abs(a.sizeDelta.x * sa.x) + Math.Abs(b.sizeDelta.x * sb.x)
                && Math.Abs(pa.y - pb.y) * 2 < Math.Abs(a.sizeDelta.y * sa.y) + Math.Abs(b.sizeDelta.y * sb.y);
        }

        /// <summary>The active game objects in the scene, parents before children.</summary>
        public static IEnumerable<GameObject> Scene()
        {
            var stack = new Stack<RectTransform>(Enumerable.Reverse(s_Roots));
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!t.gameObject.activeInHierarchy) continue;
                yield return t.gameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }
        public static GameObject Find(string name) => Scene().FirstOrDefault(g => g.name == name);

        // --- lifecycle ---
        internal static void Record(string what) => Records.Add(what);
        // what a service or device answers later, after that much real time, at the end of a frame
        internal static void After(float seconds, Action action) => s_Later.Add((Time.s_Real + seconds, action));

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
            return s_Methods[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour b, string message, object arg = null)
        {
            var m = FindMethod(b.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static List<MonoBehaviour> ActiveBehaviours(GameObject go)
        {
            var list = new List<MonoBehaviour>();
            if (go.activeInHierarchy) foreach (var b in go.GetComponentsInChildren<MonoBehaviour>()) if (b.m_OnEnabled) list.Add(b);
            return list;
        }

        // Awake, then OnEnable, for every component of the active objects in this tree, as Unity does
        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var b in go.GetComponentsInChildren<Behaviour>()) if (b.gameObject.activeInHierarchy) Activate(b);
        }
        internal static void Activate(Behaviour c)
        {
            if (!(c is MonoBehaviour b) || b.m_Destroyed) return;
            if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake"); }
            if (b.m_Enabled && !b.m_OnEnabled && b.gameObject.activeInHierarchy) { b.m_OnEnabled = true; Call(b, "OnEnable"); }
        }
        internal static void Disable(MonoBehaviour b, bool componentOnly = false)
        {
            if (!b.m_OnEnabled) return;
            b.m_OnEnabled = false;
            if (!componentOnly) foreach (var co in b.m_Coroutines) co.m_Stopped = true;
            Call(b, "OnDisable");
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                foreach (var b in ActiveBehaviours(go)) Disable(b);
                foreach (var b in go.GetComponentsInChildren<MonoBehaviour>(true)) if (b.m_Awoken) Call(b, "OnDestroy");
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                else s_Roots.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b) { Disable(b); if (b.m_Awoken) Call(b, "OnDestroy"); }
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
        }
        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour b) foreach (var co in b.m_Coroutines) co.m_Stopped = true;
            }
            foreach (var child in go.transform.m_Children) MarkDestroyed(child.gameObject);
        }
    }
}
