// Stand-in for the Unity player loop: fixed-step frames, lifecycle messages, coroutines, Invoke, end-of-frame destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(float at, Action action)> timers = new List<(float, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Raised each frame after Update and the coroutines, before LateUpdate (tweens and observables hang here).</summary>
        public static event Action Updated;
        /// <summary>Raised when a scene load begins its build; the Player builds the scene's objects here.</summary>
        public static Action<string> SceneBuilder;
        public static bool QuitRequested;
        /// <summary>Raised by Reset, so that the stand-ins drop what they hold for the old world (tweens, timers).</summary>
        public static event Action Resetting;
        /// <summary>Work that must end before the next frame (the networking stand-in's requests), so that runs repeat exactly.</summary>
        public static readonly List<System.Threading.Tasks.Task> Pending = new List<System.Threading.Tasks.Task>();

        internal class Invocation { public MonoBehaviour target; public string method; public float at, repeat; }

        internal static void Register(GameObject go) { if (!live.Contains(go)) live.Add(go); }
        internal static void Unregister(GameObject go) { live.Remove(go); }
        internal static IEnumerable<GameObject> LiveObjects() { return live.Where(g => !g.destroyed).ToArray(); }
        public static IEnumerable<GameObject> RootObjects() { return LiveObjects().Where(g => g.transform.parent == null); }
        /// <summary>A GameObject that is not in the scene (a prefab): it is brought alive when instantiated or parented under a live object.</summary>
        public static GameObject NewPrefab(string name, Transform parent = null)
        {
            var go = new GameObject(name, true);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
        internal static void AddTimer(float delay, Action action) { timers.Add((Time.time + delay, action)); }

        /// <summary>Sends a lifecycle message by name, as Unity does: private or public, void or IEnumerator (started as a coroutine).</summary>
        public static void Call(object target, string message)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, null);
                // Any message that returns IEnumerator is started as a coroutine, Update and
                // LateUpdate included; Unity allows this only for some messages, such as Start,
                // and reports an error for an Update coroutine.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destruction, scene loads.</summary>
        public static void Frame()
        {
            System.Threading.Tasks.Task[] work;
            lock (Pending) { work = Pending.ToArray(); Pending.Clear(); }
            System.Threading.Tasks.Task.WaitAll(work, 30000);
            Time.Advance();
            foreach (Behaviour b in pendingStart.ToArray())
            {
                pendingStart.Remove(b);
                if (b.destroyed || b.started || !b.isActiveAndEnabled) { if (!b.destroyed && !b.started) pendingStart.Add(b); continue; }
                b.started = true;
                Call(b, "Start");
            }
            foreach (Behaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                if (i.target && i.target.isActiveAndEnabled) Call(i.target, i.method);
            }
            foreach (var t in timers.ToArray()) if (t.at <= Time.time) { timers.Remove(t); t.action(); }
            StepCoroutines(false);
            if (Updated != null)
                foreach (Action hook in Updated.GetInvocationList())
                {
                    try { hook(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            foreach (Behaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            StepCoroutines(true);
            foreach (Object o in destroyQueue.ToArray()) { destroyQueue.Remove(o); if (o) o.DestroyNow(); }
            SceneManagement.SceneManager.ProcessPending();
        }

        static IEnumerable<Behaviour> Behaviours() { return LiveObjects().SelectMany(g => g.components.OfType<Behaviour>()).ToArray(); }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (GameObject go in LiveObjects())
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                    foreach (Coroutine co in mb.coroutines.ToArray())
                        if (!co.done && co.Ready(endOfFrame)) co.Step();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }
        public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / Time.fixedStep)); }

        /// <summary>Destroys every object and starts time again: a fresh run of the app (tests use it between runs).</summary>
        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject go in RootObjects()) go.DestroyNow();
            live.Clear(); pendingStart.Clear(); destroyQueue.Clear(); invokes.Clear(); timers.Clear();
            Time.Restart();
            Input.Clear();
            QuitRequested = false;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string methodName;
        internal bool done;
        /// <summary>Stopped by StopCoroutine or StopAllCoroutines: as in Unity, a coroutine waiting on it is never resumed.</summary>
        internal bool stopped;
        object waiting;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal void Stop() { done = true; owner.coroutines.Remove(this); }
        internal void Halt() { stopped = true; Stop(); }

        internal bool Ready(bool endOfFrame)
        {
            if (waiting is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (waiting)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time >= waitUntil;
                case WaitForSecondsRealtime w: return Time.realtimeSinceStartup >= waitUntil;
                case Coroutine c: return c.done && !c.stopped;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                waiting = y;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                else if (y is WaitForSecondsRealtime r) waitUntil = Time.realtimeSinceStartup + r.waitTime;
                return;
            }
        }
    }

    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        readonly float until;
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneWhen = () => true;
        internal Func<float> progressOf;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public bool isDone { get { return doneWhen(); } }
        public float progress { get { return progressOf != null ? progressOf() : isDone ? 1f : 0f; } }
    }

    public static class Time
    {
        public const float fixedStep = 1f / 30f;
        public static float timeScale = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Every frame counts as exactly 1/30 s of play, scaled by timeScale, however much time
        /// really passed; Unity measures each frame's real length.
        /// </summary>
        public static float deltaTime { get { return fixedStep * timeScale; } }
        public static float unscaledDeltaTime { get { return fixedStep; } }
        /// <summary>
        /// Frame never reads this value and sends no FixedUpdate; Unity calls FixedUpdate at this
        /// interval.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Follows simulated frames, not the clock: after 30 frames it reads about 1, however long
        /// they took; in Unity it is wall-clock time.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }

        internal static void Advance() { frameCount++; time += deltaTime; unscaledTime += fixedStep; }
        internal static void Restart() { frameCount = 0; time = unscaledTime = 0f; timeScale = 1f; }
    }
}
