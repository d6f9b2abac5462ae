// Stands in for DOTween's shortcuts (DG.Tweening): the DO... calls the game's scripts make on transforms, UI graphics
// and audio, written from those calls, not from DOTween's source. Each makes a Tweener (DOJumpAnchorPos a Sequence)
// whose target is the component it was called on; DOKill kills the target's top-level tweens.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Builds each DO... tween by giving Make a getter, a setter and a lerp for one value of the
    /// target, so the start value is read only when the tween first runs, not when the call is
    /// made.
    /// </summary>
    public static class ShortcutExtensions
    {
        // a tween of one value: reads its start when it first starts, then puts lerp(start, end, eased time)
        internal static Tweener Make<T>(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, bool hasTarget = true, Func<T, T> endFromStart = null)
        {
            T start = default(T), end = endValue;
            var t = new Tweener(target, duration, hasTarget);
            t.m_Capture = () => { start = getter(); end = endFromStart != null ? endFromStart(start) : endValue; };
            t.m_CaptureFrom = () => { end = getter(); start = endValue; };
            t.m_Set = p => setter(lerp(start, end, p));
            return t;
        }

        static float F(float a, float b, float p) => a + (b - a) * p;
        static Vector2 V2(Vector2 a, Vector2 b, float p) => new Vector2(F(a.x, b.x, p), F(a.y, b.y, p));
        static Vector3 V3(Vector3 a, Vector3 b, float p) => new Vector3(F(a.x, b.x, p), F(a.y, b.y, p), F(a.z, b.z, p));
        static Color C(Color a, Color b, float p) => new Color(F(a.r, b.r, p), F(a.g, b.g, p), F(a.b, b.b, p), F(a.a, b.a, p));
        static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;
        static Vector2 Snap(Vector2 v, bool snapping) => new Vector2(Snap(v.x, snapping), Snap(v.y, snapping));

        // --- Transform ---
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Make(target, () => target.position, v => target.position = snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v,
                endValue, duration, V3);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Make(target, () => target.position.x, x => { var p = target.position; p.x = Snap(x, snapping); target.position = p; }, endValue, duration, F);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, V3, true, s => RotateEnd(s, endValue, mode));
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, V3, true, s => RotateEnd(s, endValue, mode));
        static Vector3 RotateEnd(Vector3 start, Vector3 end, RotateMode mode)
        {
            if (mode == RotateMode.FastBeyond360) return end;
            if (mode == RotateMode.LocalAxisAdd) return start + end;
            return start + new Vector3(Shortest(end.x - start.x), Shortest(end.y - start.y), Shortest(end.z - start.z));
        }
        static float Shortest(float degrees)
        {
            degrees %= 360;
            return degrees > 180 ? degrees - 360 : degrees < -180 ? degrees + 360 : degrees;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, V3);
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            Make(target, () => target.localScale.x, x => target.localScale.x = x, endValue, duration, F);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Make(target, () => target.localScale.y, y => target.localScale.y = y, endValue, duration, F);

        // the scale shakes in x and y (z stays), weaker and weaker with fadeOut, and ends where it started
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            var offsets = ShakeOffsets(duration, new Vector2(strength, strength), vibrato, randomness, fadeOut);
            Vector3 start = Vector3.zero;
            var t = new Tweener(target, duration);
            t.m_Capture = () => start = target.localScale;
            t.m_Set = p => target.localScale = start + (Vector3)ShakeAt(offsets, p);
            return t;
        }

        // --- RectTransform ---
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Make(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), endValue, duration, V2);
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Make(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(Snap(x, snapping), target.anchoredPosition.y), endValue, duration, F);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Make(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Snap(y, snapping)), endValue, duration, F);

        // goes to endValue in numJumps arcs jumpPower high; a Sequence, as the scripts expect (its ease shapes the whole way)
        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector2 start = Vector2.zero;
            var jump = new Tweener(target, duration) { m_Ease = Ease.Linear };
            jump.m_Capture = () => start = target.anchoredPosition;
            jump.m_Set = p =>
            {
                float f = p * Math.Max(1, numJumps);
                f -= (float)Math.Floor(f);      // how far into the current jump
                target.anchoredPosition = Snap(V2(start, endValue, p) + new Vector2(0, jumpPower * 4 * f * (1 - f)), snapping);
            };
            var s = DOTween.Sequence().Append(jump);
            s.m_Target = target;
            s.m_HasTarget = true;
            return s;
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            DOShakeAnchorPos(target, duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            var offsets = ShakeOffsets(duration, strength, vibrato, randomness, fadeOut);
            Vector2 start = Vector2.zero;
            var t = new Tweener(target, duration);
            t.m_Capture = () => start = target.anchoredPosition;
            t.m_Set = p => target.anchoredPosition = Snap(start + ShakeAt(offsets, p), snapping);
            return t;
        }

        // vibrato swings a second, each to the other side give or take `randomness` degrees; the first and last are zero
        static Vector2[] ShakeOffsets(float duration, Vector2 strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector2[n + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < n; i++)
            {
                float size = fadeOut ? 1 - (float)i / n : 1;
                angle += 180 + UnityEngine.Random.Range(-randomness, randomness);
                double r = angle * Math.PI / 180;
                offsets[i] = new Vector2((float)Math.Cos(r) * strength.x * size, (float)Math.Sin(r) * strength.y * size);
            }
            return offsets;
        }
        static Vector2 ShakeAt(Vector2[] offsets, float p)
        {
            float f = Math.Max(0, Math.Min(1, p)) * (offsets.Length - 1);
            int i = Math.Min((int)f, offsets.Length - 2);
            return V2(offsets[i], offsets[i + 1], f - i);
        }

        // --- UI and audio ---
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            Make(target, () => target.color.a, a => target.color.a = a, endValue, duration, F);
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            Make(target, () => target.color, c => target.color = c, endValue, duration, C);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            Make(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration, F);
        public static Tweener DOPitch(this AudioSource target, float endValue, float duration) =>
            Make(target, () => target.pitch, f => target.pitch = f, endValue, duration, F);

        // types endValue out a character at a time over the duration
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            endValue = endValue ?? "";
            var t = new Tweener(target, duration);
            t.m_Set = p => target.text = endValue.Substring(0, (int)(Math.Max(0, Math.Min(1, p)) * endValue.Length));
            return t;
        }

        // kills the target's top-level tweens; complete: each first goes to its end and calls its OnComplete
        public static void DOKill(this Component target, bool complete = false)
        {
            // This DOKill returns nothing, unlike DOTween's, which returns the number of tweens it
            // killed.
            if (ReferenceEquals(target, null)) return;
            foreach (var t in DOTween.s_Tweens.ToArray())
                if (ReferenceEquals(t.m_Target, target)) t.DoKill(complete);
        }
    }
}
