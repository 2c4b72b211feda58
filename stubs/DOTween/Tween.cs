// Stand-in for DOTween's core (DG.Tweening: DOTween, Tween, Tweener, Sequence, Ease) on the headless engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    /// <summary>
    /// Only these Ease values exist in this stub; DOTween's Ease enum has many more, such as
    /// OutSine, InBack, InBounce and Flash.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart,
        InOutQuint, OutCirc, OutBack, OutElastic, InOutElastic, InOutBounce
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        /// <summary>
        /// All three arguments are ignored and only the frame hook is set up, whereas DOTween
        /// applies the recycling, safe-mode and log settings passed to Init.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { Hook(); }

        public static Sequence Sequence() { Sequence s = new Sequence(); Add(s); return s; }

        /// <summary>
        /// This stub has only a Color overload of To, while DOTween offers To for floats, vectors,
        /// colors and other value types.
        /// </summary>
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new TweenerCore<Color>(null, () => getter(), v => setter(v), endValue, duration));
        }

        /// <summary>Kills the running tweens whose target (or the tween itself) is targetOrId; complete first sends them to their end.</summary>
        public static int Kill(object targetOrId, bool complete = false) { return Filter(targetOrId, t => t.Kill(complete)); }
        /// <summary>
        /// withCallbacks is ignored here, so a completed sequence always fires its nested tweens'
        /// callbacks; in DOTween that argument decides whether a sequence's internal callbacks run
        /// on Complete.
        /// </summary>
        public static int Complete(object targetOrId, bool withCallbacks = false) { return Filter(targetOrId, t => t.Complete()); }

        /// <summary>
        /// A tween is chosen only by reference equality with its target or with the tween itself;
        /// tweens in this stub carry no id, whereas DOTween also matches the ids set with SetId.
        /// </summary>
        internal static int Filter(object targetOrId, Action<Tween> action)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.active && (ReferenceEquals(t.target, targetOrId) || ReferenceEquals(t, targetOrId))) { action(t); n++; }
            return n;
        }

        static void Hook() { if (!hooked) { hooked = true; EngineLoop.Updated += Update; EngineLoop.Resetting += tweens.Clear; } }
        internal static T Add<T>(T t) where T : Tween { Hook(); tweens.Add(t); return t; }
        internal static void Remove(Tween t) { tweens.Remove(t); }

        /// <summary>Once a frame, after Update and coroutines: each running top-level tween moves on by Time.deltaTime.</summary>
        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.playing) continue;
                if (t.TargetGone()) { t.Kill(false); continue; }   // as DOTween's safe mode: a destroyed target ends its tween silently
                t.Advance(Time.deltaTime);
            }
        }

        /// <summary>Robert Penner's easing equations: eased progress (0..1, may overshoot) at time t of duration d.</summary>
        internal static float Evaluate(Ease ease, float t, float d)
        {
            if (d <= 0f) return 1f;
            const float s = 1.70158f;
            float x = t / d;
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - (float)Math.Cos(x * Math.PI / 2);
                case Ease.InQuad: return x * x;
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : -0.5f * ((2f * x - 1f) * (2f * x - 3f) - 1f);
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: x -= 1f; return x * x * x + 1f;
                case Ease.InOutCubic: x *= 2f; if (x < 1f) return 0.5f * x * x * x; x -= 2f; return 0.5f * (x * x * x + 2f);
                case Ease.InQuart: return x * x * x * x;
                case Ease.OutQuart: x -= 1f; return -(x * x * x * x - 1f);
                case Ease.InOutQuart: x *= 2f; if (x < 1f) return 0.5f * x * x * x * x; x -= 2f; return -0.5f * (x * x * x * x - 2f);
                case Ease.InOutQuint: x *= 2f; if (x < 1f) return 0.5f * x * x * x * x * x; x -= 2f; return 0.5f * (x * x * x * x * x + 2f);
                case Ease.OutCirc: x -= 1f; return (float)Math.Sqrt(1f - x * x);
                case Ease.OutBack: x -= 1f; return x * x * ((s + 1f) * x + s) + 1f;
                case Ease.OutElastic:
                {
                    if (x <= 0f) return 0f; if (x >= 1f) return 1f;
                    float p = 0.3f, sh = p / (2f * (float)Math.PI) * (float)Math.Asin(1f / s);
                    return s * (float)Math.Pow(2, -10 * x) * (float)Math.Sin((x - sh) * 2 * Math.PI / p) + 1f;
                }
                case Ease.InOutElastic:
                {
                    if (x <= 0f) return 0f; if (x >= 1f) return 1f;
                    float p = 0.3f * 1.5f, sh = p / (2f * (float)Math.PI) * (float)Math.Asin(1f / s);
                    x = x * 2f - 1f;
                    float w = (float)Math.Sin((x - sh) * 2 * Math.PI / p);
                    return x < 0f ? -0.5f * s * (float)Math.Pow(2, 10 * x) * w : 0.5f * s * (float)Math.Pow(2, -10 * x) * w + 1f;
                }
                case Ease.InOutBounce: return x < 0.5f ? (1f - OutBounce(1f - 2f * x)) * 0.5f : OutBounce(2f * x - 1f) * 0.5f + 0.5f;
                default: return -x * (x - 2f);   // OutQuad, also for Unset
            }
        }

        static float OutBounce(float x)
        {
            if (x < 1f / 2.75f) return 7.5625f * x * x;
            if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
            if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
            x -= 2.625f / 2.75f; return 7.5625f * x * x + 0.984375f;
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, delayElapsed, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = DOTween.defaultEaseType;
        internal bool active = true, playing = true, started, complete, relative, autoKill = true;
        internal Sequence parent;
        internal TweenCallback onStart, onPlay, onUpdate, onComplete;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }
        internal virtual bool TargetGone() { return target is UnityEngine.Object o && o == null; }
        internal virtual void Startup() { }
        /// <summary>Sets the tween's state at pos (0..duration) of loop number loop.</summary>
        internal abstract void Apply(float pos, int loop);

        internal void Advance(float dt)
        {
            if (delayElapsed < delay) { delayElapsed += dt; if (delayElapsed < delay) return; dt = delayElapsed - delay; }
            Goto(elapsed + dt);
        }

        /// <summary>Moves to time `to` (after the delay, over all loops), firing OnStart/OnPlay, OnUpdate and OnComplete.</summary>
        internal void Goto(float to)
        {
            if (!started) { started = true; Startup(); Call(onStart); Call(onPlay); if (!active) return; }
            float full = FullDuration;
            elapsed = Math.Max(0f, Math.Min(to, full));
            bool done = elapsed >= full;
            int loop = done ? loops - 1 : duration > 0f ? (int)(elapsed / duration) : 0;
            float pos = done ? duration : elapsed - loop * duration;
            Apply(pos, loop);
            Call(onUpdate);
            if (!done) { complete = false; return; }
            if (complete) return;
            complete = true;
            if (parent != null) { Call(onComplete); return; }
            playing = false;
            Call(onComplete);
            if (autoKill) Kill(false);
        }

        /// <summary>Runs a callback as DOTween's safe mode does: an exception thrown in it is logged as a warning and play goes on.</summary>
        static void Call(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogWarning("DOTWEEN ► An error inside a tween callback was taken care of: " + e); }
        }

        internal void Complete() { if (active && loops >= 0) { delayElapsed = delay; Goto(FullDuration); } }

        internal virtual void Kill(bool complete)
        {
            if (!active) return;
            if (complete) Complete();
            active = playing = false;
            DOTween.Remove(this);
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        readonly List<(Tween t, float at)> children = new List<(Tween, float)>();
        float lastInsert, lastPos;
        int lastLoop;

        internal Sequence() { ease = Ease.Linear; }

        internal void Insert(Tween t, float at)
        {
            DOTween.Remove(t);
            t.parent = this; t.autoKill = false;
            if (t.loops < 0) t.loops = 1;
            at += t.delay; t.delay = t.delayElapsed = 0f;
            children.Add((t, at));
            duration = Math.Max(duration, at + t.FullDuration);
        }
        internal void Append(Tween t) { lastInsert = duration; Insert(t, duration); }
        internal void Join(Tween t) { Insert(t, lastInsert); }

        internal override bool TargetGone() { foreach (var c in children) if (c.t.TargetGone()) return true; return false; }

        internal override void Apply(float pos, int loop)
        {
            float p = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - pos : pos;
            if (loopType == LoopType.Restart && loop != lastLoop) { Run(lastPos, duration); Run(duration, 0f); lastPos = 0f; }
            lastLoop = loop;
            Run(lastPos, p);
            lastPos = p;
        }

        /// <summary>Moves the nested tweens whose span lies between from and to, in order (reverse order going back).</summary>
        void Run(float from, float to)
        {
            if (to >= from)
            {
                foreach (var c in children.ToArray())
                    if (active && to >= c.at && from <= c.at + c.t.FullDuration) c.t.Goto(to - c.at);
            }
            else
            {
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    var c = children[i];
                    if (active && c.t.started && from >= c.at && to <= c.at + c.t.FullDuration) c.t.Goto(to - c.at);
                }
            }
        }

        internal override void Kill(bool complete)
        {
            if (!active) return;
            base.Kill(complete);
            foreach (var c in children) c.t.active = false;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tweener of one value: start read when it starts (after any delay), eased towards the end value.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        static readonly Func<T, T, float, T> lerp;
        static readonly Func<T, T, T> add;
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, T> prepareEnd;
        T start, end;

        static TweenerCore()
        {
            object l = null, a = null;
            if (typeof(T) == typeof(float)) { l = (Func<float, float, float, float>)((x, y, e) => x + (y - x) * e); a = (Func<float, float, float>)((x, y) => x + y); }
            else if (typeof(T) == typeof(Vector2)) { l = (Func<Vector2, Vector2, float, Vector2>)Vector2.LerpUnclamped; a = (Func<Vector2, Vector2, Vector2>)((x, y) => x + y); }
            else if (typeof(T) == typeof(Vector3)) { l = (Func<Vector3, Vector3, float, Vector3>)Vector3.LerpUnclamped; a = (Func<Vector3, Vector3, Vector3>)((x, y) => x + y); }
            else if (typeof(T) == typeof(Color)) { l = (Func<Color, Color, float, Color>)Color.LerpUnclamped; a = (Func<Color, Color, Color>)((x, y) => x + y); }
            // For any T other than float, Vector2, Vector3 or Color, both delegates stay null, so
            // such a tweener throws a NullReferenceException when it applies a value, or at
            // startup if it is relative; DOTween tweens many more types through its plugins.
            lerp = (Func<T, T, float, T>)l; add = (Func<T, T, T>)a;
        }

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, T> prepareEnd = null)
        {
            this.target = target; this.getter = getter; this.setter = setter; end = endValue; this.duration = duration; this.prepareEnd = prepareEnd;
        }

        internal override void Startup()
        {
            start = getter();
            if (relative) end = add(start, end);
            if (prepareEnd != null) end = prepareEnd(start, end);
        }

        internal override void Apply(float pos, int loop)
        {
            float p = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - pos : pos;
            setter(lerp(start, end, DOTween.Evaluate(ease, p, duration)));
        }
    }
}
