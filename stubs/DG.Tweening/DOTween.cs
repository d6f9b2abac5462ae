// Stands in for DOTween (DG.Tweening): the DOTween class, the enums, and the settings and control calls the game's
// scripts chain on tweens, written from those calls, not from DOTween's source. The Unity stand-in's host calls
// DOTween.Tick once a frame and DOTween.Clear when it resets its world. Control calls on a null tween do nothing.
using System.Collections.Generic;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InQuad, OutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart,
        OutSine,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        OutElastic,
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    // Fast: the shortest way; FastBeyond360: straight to the angles given (-360 turns once); LocalAxisAdd: adds them to the current ones
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        // the top-level tweens alive, in the order they were made (a sequence's tweens are not here)
        internal static readonly List<Tween> s_Tweens = new List<Tween>();

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            ShortcutExtensions.Make(null, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, false);

        // the playing top-level tweens, in the order they were made; null when none
        public static List<Tween> PlayingTweens()
        {
            var playing = s_Tweens.FindAll(t => t.m_Playing);
            return playing.Count > 0 ? playing : null;
        }

        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in s_Tweens.ToArray())
                if (!t.m_Killed && t.m_Playing) t.Update(t.m_Unscaled ? unscaledDeltaTime : deltaTime);
        }

        public static void Clear()
        {
            foreach (var t in s_Tweens) { t.m_Killed = true; t.m_Playing = false; }
            s_Tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.m_Ease = ease;
            return t;
        }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null) { t.m_Loops = loops; t.m_LoopType = loopType; }
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null) t.m_Delay = t.m_DelayLeft = delay;
            return t;
        }
        // true: runs on unscaled time, so it goes on at timeScale 0
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.m_Unscaled = isIndependentUpdate;
            return t;
        }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null) t.m_AutoKill = autoKillOnCompletion;
            return t;
        }
        // the target jumps to the value given now, and the tween goes from there back to where the target was
        public static T From<T>(this T t) where T : Tweener
        {
            t?.SetFrom();
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.m_OnComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // a tween inside a sequence is driven by the sequence: only Kill reaches it
        static bool Controllable(Tween t) => t != null && !t.m_Killed && t.m_Parent == null;

        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);

        public static T Pause<T>(this T t) where T : Tween
        {
            if (Controllable(t)) t.m_Playing = false;
            return t;
        }
        public static T Play<T>(this T t) where T : Tween
        {
            if (Controllable(t)) t.m_Playing = true;
            return t;
        }
        // back to the start (the start values read the first time stay) and plays
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (Controllable(t)) t.DoRestart(includeDelay, changeDelayTo);
        }
        // back to the start, paused
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (!Controllable(t)) return;
            t.DoRestart(includeDelay, -1);
            t.m_Playing = false;
        }
        public static void PlayBackwards(this Tween t)
        {
            if (!Controllable(t)) return;
            t.m_Backwards = true;
            t.m_Playing = true;
        }
    }
}
