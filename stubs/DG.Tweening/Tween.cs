// Stands in for DOTween (DG.Tweening): its tweens, written from the game scripts' calls, not from DOTween's source.
// Tween is the timeline all tweens share: delay, loops (Restart / Yoyo / Incremental), ease, direction, OnComplete,
// auto-kill. A Tweener moves one value from the start it reads when it first starts; a Sequence places tweens and
// callbacks on its own timeline and drives them (they are not updated on their own). Frames come from DOTween.Tick.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal UnityEngine.Object m_Target;   // what it animates (DOKill finds it by this); destroyed → killed
        internal bool m_HasTarget;
        internal Sequence m_Parent;
        internal Ease m_Ease = Ease.OutQuad;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal float m_Delay, m_DelayLeft;
        internal bool m_Unscaled, m_AutoKill = true;
        internal TweenCallback m_OnComplete;
        internal bool m_Playing = true, m_Backwards, m_Killed, m_Started;
        internal bool m_Fresh = true;           // at the start by a jump (made, restarted, rewound): what is at time 0 still happens
        internal float m_Position;              // time along all the loops, the delay not counted
        internal int m_Inc, m_RenderedInc;      // whole loops an Incremental sequence around it has added
        internal int m_Version;                 // changes on every move, so a callback that restarts or kills it stops the move under way

        internal Tween() { DOTween.s_Tweens.Add(this); }

        internal abstract float Duration { get; }   // one loop
        internal float Total => m_Loops < 0 ? float.PositiveInfinity : Duration * m_Loops;
        internal bool TargetDestroyed => m_HasTarget && m_Target == null;
        internal bool Interrupted(int version) => m_Killed || m_Version != version;

        protected virtual void Startup() { }
        // shows the loop `loop` going from local time `from` (-1: entering the loop at its start) to local time `to`
        protected abstract void Render(int loop, float from, float to, bool fire);

        // one frame of a top-level tween
        internal void Update(float dt)
        {
            if (TargetDestroyed) { DoKill(false); return; }
            if (!m_Backwards && m_DelayLeft > 0)
            {
                m_DelayLeft -= dt;
                if (m_DelayLeft > 1e-5f) return;
                dt = Math.Max(0, -m_DelayLeft);
                m_DelayLeft = 0;
            }
            float to = m_Backwards ? m_Position - dt : m_Position + dt;
            float grid = (float)(Math.Round(to * 1e4) / 1e4);   // frame times add up with float error: 2.4999998 is 2.5
            Goto(Math.Abs(to - grid) < 1e-5f ? grid : to, true);
            if (m_Killed || !(m_Backwards ? m_Position <= 0 : m_Position >= Total)) return;
            m_Playing = false;
            if (m_AutoKill) DoKill(false);
        }

        // moves to a time, walking through the loops on the way; `fire`: callbacks on the way happen
        internal void Goto(float to, bool fire)
        {
            if (TargetDestroyed) { DoKill(false); return; }
            if (!m_Started) { m_Started = true; Startup(); }
            float d = Duration, total = Total;
            to = Math.Max(0, Math.Min(to, total));
            bool fresh = m_Fresh;
            float from = fresh ? 0 : m_Position;
            if (to == from && !fresh && m_Inc == m_RenderedInc) return;
            int v = ++m_Version;
            m_Position = to;
            m_Fresh = false;
            m_RenderedInc = m_Inc;
            if (d <= 0 || float.IsPositiveInfinity(d)) Render(0, fresh ? -1 : from, to, fire);
            else if (to >= from)
            {
                int k = fresh ? 0 : LoopAt(from, d), last = LoopAt(to, d);
                float a = fresh ? -1 : from - k * d;
                while (true)
                {
                    Render(k, a, Math.Min(to - k * d, d), fire);
                    if (k >= last || Interrupted(v)) break;
                    k = fire ? k + 1 : last;
                    a = m_LoopType == LoopType.Yoyo ? 0 : -1;
                }
            }
            else
            {
                int k = LoopAt(from, d), last = Math.Min((int)(to / d), k);
                float a = from - k * d;
                while (true)
                {
                    Render(k, a, Math.Max(to - k * d, 0), fire);
                    if (k <= last || Interrupted(v)) break;
                    k = fire ? k - 1 : last;
                    a = d;
                }
            }
            if (fire && !Interrupted(v) && to >= total && (from < total || fresh)) m_OnComplete?.Invoke();
        }

        // the loop a time is in; a time on a boundary ends the loop before it
        int LoopAt(float time, float d)
        {
            int k = time <= 0 ? 0 : (int)Math.Ceiling(time / d) - 1;
            return m_Loops < 0 ? k : Math.Min(k, m_Loops - 1);
        }

        // back to the start, showing it, without callbacks; the start values read the first time stay
        internal void GotoStart()
        {
            m_Fresh = true;
            Goto(0, false);
            m_Fresh = true;
        }

        internal void DoKill(bool complete)
        {
            if (m_Killed) return;
            m_Killed = true;
            m_Playing = false;
            DOTween.s_Tweens.Remove(this);
            if (!complete || m_Loops < 0 || (m_Position >= Total && !m_Fresh)) return;
            Goto(Total, false);
            m_OnComplete?.Invoke();
        }

        internal void DoRestart(bool includeDelay, float changeDelayTo)
        {
            if (changeDelayTo >= 0) m_Delay = changeDelayTo;
            m_DelayLeft = includeDelay ? m_Delay : 0;
            m_Backwards = false;
            GotoStart();
            m_Playing = !m_Killed;
        }
    }

    public class Tweener : Tween
    {
        readonly float m_Duration;
        internal Action m_Capture;          // reads the start value
        internal Action m_CaptureFrom;      // From(): reads the end value instead and jumps to the start
        internal Action<float> m_Set;       // puts the value this far along from start to end (past 1 with Incremental loops)

        internal Tweener(UnityEngine.Object target, float duration, bool hasTarget = true)
        {
            m_Target = target;
            m_HasTarget = hasTarget;
            m_Duration = duration;
        }

        internal override float Duration => m_Duration;
        protected override void Startup() => m_Capture?.Invoke();

        internal void SetFrom()
        {
            if (m_Started || m_CaptureFrom == null || TargetDestroyed) return;
            m_Started = true;
            m_CaptureFrom();
            m_Set(0);
        }

        protected override void Render(int loop, float from, float to, bool fire)
        {
            float x = m_Duration > 0 ? to / m_Duration : 1;
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1) x = 1 - x;
            m_Set(Eases.Evaluate(m_Ease, x) + m_Inc + (m_LoopType == LoopType.Incremental ? loop : 0));
        }
    }

    public sealed class Sequence : Tween
    {
        class Item
        {
            public Tween tween;
            public TweenCallback callback;
            public float at;
        }
        readonly List<Item> m_Items = new List<Item>();
        float m_Duration;

        internal Sequence() { m_Ease = Ease.Linear; }
        internal override float Duration => m_Duration;

        public Sequence Append(Tween t) => Insert(m_Duration, t);
        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.s_Tweens.Remove(t);
            t.m_Parent = this;
            var item = new Item { tween = t, at = atPosition + t.m_Delay };
            m_Items.Add(item);
            m_Duration = Math.Max(m_Duration, item.at + t.Total);
            return this;
        }
        public Sequence AppendInterval(float interval)
        {
            m_Duration += interval;
            return this;
        }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(m_Duration, callback);
        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            m_Items.Add(new Item { callback = callback, at = atPosition });
            m_Duration = Math.Max(m_Duration, atPosition);
            return this;
        }

        float Eased(float time) => time < 0 || time > m_Duration || float.IsPositiveInfinity(m_Duration) || m_Ease == Ease.Linear
            ? time : Eases.Evaluate(m_Ease, time / m_Duration) * m_Duration;

        protected override void Render(int loop, float from, float to, bool fire)
        {
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
            {
                from = from < 0 ? m_Duration + 1 : m_Duration - from;
                to = m_Duration - to;
            }
            from = Eased(from);
            to = Eased(to);
            int inc = m_Inc + (m_LoopType == LoopType.Incremental ? loop : 0);
            bool forward = to >= from;
            if (from < 0)   // entering the loop at its start: the tweens in it go back to theirs
                for (int i = m_Items.Count - 1; i >= 0; i--)
                {
                    var t = m_Items[i].tween;
                    if (t != null && t.m_Started && !t.m_Killed) { t.m_Inc = inc; t.GotoStart(); }
                }

            // stop at each callback on the way, so tweens and callbacks happen in their order on the timeline
            var stops = new List<float>();
            foreach (var it in m_Items)
                if (it.callback != null && (forward ? it.at > from && it.at < to : it.at < from && it.at > to)) stops.Add(it.at);
            stops.Sort();
            if (!forward) stops.Reverse();
            stops.Add(to);

            var mine = m_Items.ToArray();
            int version = m_Version;
            float prev = from;
            foreach (var stop in stops)
            {
                for (int n = 0; n < mine.Length; n++)
                {
                    var it = mine[forward ? n : mine.Length - 1 - n];
                    if (it.tween != null)
                    {
                        if (it.tween.m_Killed || (!it.tween.m_Started && stop < it.at)) continue;
                        it.tween.m_Inc = inc;
                        it.tween.Goto(stop - it.at, fire);
                    }
                    else if (fire && (forward ? it.at > prev && it.at <= stop : it.at < prev && it.at >= stop))
                    {
                        it.callback?.Invoke();
                        if (Interrupted(version)) return;   // the callback killed, restarted or rewound this sequence
                    }
                }
                prev = stop;
            }
        }
    }

    static class Eases
    {
        internal static float Evaluate(Ease ease, float x)
        {
            if (x <= 0) return 0;
            if (x >= 1) return 1;
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * x) * Math.Sin((10 * x - 0.75) * 2 * Math.PI / 3) + 1);
                case Ease.InQuad: case Ease.InCubic: case Ease.InQuart: case Ease.InBack: case Ease.InBounce:
                    return In(ease, x);
                case Ease.OutQuad: case Ease.OutCubic: case Ease.OutQuart: case Ease.OutBack: case Ease.OutBounce:
                    return 1 - In(ease, 1 - x);
                default:    // the InOut ones: the In curve for the first half, mirrored for the second
                    return x < 0.5f ? In(ease, 2 * x) / 2 : 1 - In(ease, 2 - 2 * x) / 2;
            }
        }

        // the "In" curve of each family
        static float In(Ease ease, float x)
        {
            switch (ease)
            {
                case Ease.InQuad: case Ease.OutQuad: return x * x;
                case Ease.InCubic: case Ease.OutCubic: case Ease.InOutCubic: return x * x * x;
                case Ease.InQuart: case Ease.OutQuart: return x * x * x * x;
                case Ease.InBack: case Ease.OutBack: case Ease.InOutBack: return x * x * (2.70158f * x - 1.70158f);
                default: return 1 - OutBounce(1 - x);
            }
        }

        // falls and bounces three times, each bounce lower
        static float OutBounce(float x)
        {
            const float n = 7.5625f, d = 2.75f;
            if (x < 1 / d) return n * x * x;
            if (x < 2 / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
            if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
            x -= 2.625f / d;
            return n * x * x + 0.984375f;
        }
    }
}
