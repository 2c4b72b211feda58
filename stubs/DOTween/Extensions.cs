// Stand-in for DOTween's fluent settings (TweenSettingsExtensions, TweenExtensions) and the DO* shortcuts the project calls.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// These setters write their field with no guard, so a null tween throws and a killed one
        /// is still changed, whereas DOTween returns the tween untouched when it is null or
        /// inactive.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) { s.Append(t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Join(t); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, T> prepareEnd = null)
        {
            return DOTween.Add(new TweenerCore<T>(target, getter, setter, endValue, duration, prepareEnd));
        }
        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }
        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }

        // Transform
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        { return Make(t, () => t.position, v => t.position = Snap(v, snapping), endValue, duration); }
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        { return Make(t, () => t.position.x, v => { Vector3 p = t.position; p.x = Snap(v, snapping); t.position = p; }, endValue, duration); }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        { return Make(t, () => t.position.y, v => { Vector3 p = t.position; p.y = Snap(v, snapping); t.position = p; }, endValue, duration); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        { return Make(t, () => t.localPosition, v => t.localPosition = Snap(v, snapping), endValue, duration); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        { return Make(t, () => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, Snap(v, snapping), t.localPosition.z), endValue, duration); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        { return Make(t, () => t.localScale, v => t.localScale = v, endValue, duration); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(new Vector3(endValue, endValue, endValue), duration); }
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        { return Make(t, () => t.localScale.x, v => t.localScale = new Vector3(v, t.localScale.y, t.localScale.z), endValue, duration); }
        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        { return Make(t, () => t.localScale.y, v => t.localScale = new Vector3(t.localScale.x, v, t.localScale.z), endValue, duration); }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Rotate(t, () => t.rotation, q => t.rotation = q, endValue, duration, mode); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Rotate(t, () => t.localRotation, q => t.localRotation = q, endValue, duration, mode); }

        /// <summary>Fast: Euler angles by the shortest way; FastBeyond360: the full difference; LocalAxisAdd: endValue added around the own axes.</summary>
        static Tweener Rotate(Transform t, Func<Quaternion> get, Action<Quaternion> set, Vector3 endValue, float duration, RotateMode mode)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                Quaternion q0 = Quaternion.identity;
                return Make(t, () => { q0 = get(); return Vector3.zero; }, v => set(q0 * Quaternion.Euler(v)), endValue, duration);
            }
            // Any mode other than Fast and LocalAxisAdd tweens the raw Euler difference, so
            // WorldAxisAdd acts like FastBeyond360 here, while DOTween rotates about the world
            // axes for it.
            return Make(t, () => get().eulerAngles, v => set(Quaternion.Euler(v)), endValue, duration, (s, e) =>
            {
                Vector3 d = e - s;
                if (mode == RotateMode.Fast) d = new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
                return s + d;
            });
        }
        static float Clamp(float v, float limit) { limit = Math.Abs(limit); return Math.Max(-limit, Math.Min(limit, v)); }
        static float Wrap(float a) { a %= 360f; return a > 180f ? a - 360f : a < -180f ? a + 360f : a; }

        // RectTransform
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        { return Make(t, () => t.anchoredPosition, v => t.anchoredPosition = Snap(v, snapping), endValue, duration); }
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        { return Make(t, () => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(Snap(v, snapping), t.anchoredPosition.y), endValue, duration); }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
        { return Make(t, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, Snap(v, snapping)), endValue, duration); }

        /// <summary>
        /// With a fixed seed, every shake draws from one shared sequence that starts the same on
        /// each run, unlike DOTween, whose shakes use Unity's random generator.
        /// </summary>
        static readonly System.Random shakeRandom = new System.Random(1);

        /// <summary>Shakes around the start position: vibrato*duration jolts along the strength's direction, each turning
        /// about 180 degrees (give or take randomness), fading when fadeOut, kept within strength per axis, ending where it began.</summary>
        public static Tweener DOShakeAnchorPos(this RectTransform t, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            Vector2[] points = new Vector2[n + 1];
            double ang = Math.Atan2(strength.y, strength.x) * 180 / Math.PI;
            for (int i = 1; i < n; i++)
            {
                ang += (i > 1 ? 180 : 0) + (shakeRandom.NextDouble() * 2 - 1) * randomness;
                float m = strength.magnitude * (fadeOut ? 1f - (i - 1f) / n : 1f), r = (float)(ang * Math.PI / 180);
                points[i] = new Vector2(Clamp((float)Math.Cos(r) * m, strength.x), Clamp((float)Math.Sin(r) * m, strength.y));
            }
            Vector2 origin = Vector2.zero;
            return Make(t, () => { origin = t.anchoredPosition; return 0f; }, v =>
            {
                float x = Math.Max(0f, Math.Min(1f, v)) * n;
                int i = Math.Min(n - 1, (int)x);
                t.anchoredPosition = Snap(origin + Vector2.LerpUnclamped(points[i], points[i + 1], x - i), snapping);
            }, 1f, duration).SetEase(Ease.Linear);
        }

        // Colours and fades
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        { return Make(g, () => g.color.a, v => { Color c = g.color; c.a = v; g.color = c; }, endValue, duration); }
        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        { return Make(g, () => g.color, v => g.color = v, endValue, duration); }
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        { return Make(r, () => r.color.a, v => { Color c = r.color; c.a = v; r.color = c; }, endValue, duration); }
        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
        { return Make(r, () => r.color, v => r.color = v, endValue, duration); }
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        { return Make(g, () => g.alpha, v => g.alpha = v, endValue, duration); }
        public static Tweener DOFade(this AudioSource a, float endValue, float duration)
        { return Make(a, () => a.volume, v => a.volume = v, endValue, duration); }
        public static Tweener DOSetFloat(this AudioMixer m, string floatName, float endValue, float duration)
        { return Make(m, () => { m.GetFloat(floatName, out float v); return v; }, v => m.SetFloat(floatName, v), endValue, duration); }

        // Control by target
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target, withCallbacks); }
    }
}
