// Stand-in for UniRx's Observable, Unit and AddTo (operators handed on to System.Reactive; time and frames from the engine loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>UniRx's own Unit (System.Reactive.Unit can't be re-exported under this name).</summary>
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    /// <summary>Scheduler on the engine's clock: Now is Time.time; due work runs from EngineLoop.Updated.</summary>
    internal sealed class FrameScheduler : IScheduler, IServiceProvider, IStopwatchProvider
    {
        public static readonly FrameScheduler Instance = new FrameScheduler();
        static readonly DateTimeOffset epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        readonly List<(DateTimeOffset due, long seq, Action run)> queue = new List<(DateTimeOffset, long, Action)>();
        long seq;

        FrameScheduler() { EngineLoop.Updated += Tick; EngineLoop.Resetting += queue.Clear; }

        public DateTimeOffset Now { get { return epoch + TimeSpan.FromSeconds(Time.time); } }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) { return Schedule(state, Now, action); }
        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, Now + (dueTime < TimeSpan.Zero ? TimeSpan.Zero : dueTime), action);
        }
        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var result = new SingleAssignmentDisposable();
            queue.Add((dueTime, seq++, () => { if (!result.IsDisposed) result.Disposable = action(this, state); }));
            return result;
        }

        /// <summary>Runs every item that is due, earliest first (work scheduled meanwhile runs too if due).</summary>
        void Tick()
        {
            DateTimeOffset now = Now;
            while (true)
            {
                int best = -1;
                for (int i = 0; i < queue.Count; i++)
                    if (queue[i].due <= now && (best < 0 || queue[i].due < queue[best].due || (queue[i].due == queue[best].due && queue[i].seq < queue[best].seq))) best = i;
                if (best < 0) return;
                Action run = queue[best].run;
                queue.RemoveAt(best);
                try { run(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        public IStopwatch StartStopwatch() { return new Watch(Now); }
        public object GetService(Type serviceType) { return serviceType == typeof(IStopwatchProvider) ? this : null; }

        sealed class Watch : IStopwatch
        {
            readonly DateTimeOffset start;
            public Watch(DateTimeOffset start) { this.start = start; }
            public TimeSpan Elapsed { get { return Instance.Now - start; } }
        }
    }

    /// <summary>Hidden object whose MonoBehaviour runs the coroutines of FromCoroutine and ObservableWWW.</summary>
    internal sealed class CoroutineRunner : MonoBehaviour
    {
        static CoroutineRunner runner;

        internal static IDisposable Run(IEnumerator routine)
        {
            if (!runner)
            {
                var go = new GameObject("UniRx.CoroutineRunner") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                runner = go.AddComponent<CoroutineRunner>();
            }
            CoroutineRunner owner = runner;
            Coroutine co = owner.StartCoroutine(routine);
            return Disposable.Create(() => { if (owner) owner.StopCoroutine(co); });
        }
    }

    public static class Observable
    {
        // ---- sources ----

        /// <summary>Emits the frame count once per engine frame.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return Rx.Create<long>(o =>
            {
                Action tick = () =>
                {
                    // Sends Time.frameCount, the engine's frame number. UniRx's EveryUpdate sends
                    // a count that starts at 0 for each subscription and goes up by one each
                    // frame.
                    try { o.OnNext(Time.frameCount); } catch (Exception e) { Debug.LogException(e); }
                };
                EngineLoop.Updated += tick;
                return Disposable.Create(() => EngineLoop.Updated -= tick);
            });
        }

        public static IObservable<long> Timer(TimeSpan dueTime) { return Rx.Timer(dueTime, FrameScheduler.Instance); }
        public static IObservable<long> Interval(TimeSpan period) { return Rx.Interval(period, FrameScheduler.Instance); }
        public static IObservable<T> Empty<T>() { return Rx.Empty<T>(); }

        /// <summary>Runs the action on the frame loop (hot, as in UniRx) and then emits Unit once.</summary>
        public static IObservable<Unit> Start(Action action)
        {
            // The action is queued on FrameScheduler, so it runs on a later engine tick. UniRx's
            // Start runs it on its async-conversion scheduler, which is a thread pool by default.
            return Rx.Select(Rx.Start(action, FrameScheduler.Instance), _ => Unit.Default);
        }

        /// <summary>Runs the coroutine on the hidden runner on subscription; emits Unit when it ends (or at each yield).</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
        {
            return FromCoroutine<Unit>(o => Drive(coroutine(), o, publishEveryYield));
        }

        internal static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return Rx.Create<T>(o => CoroutineRunner.Run(coroutine(o)));
        }

        static IEnumerator Drive(IEnumerator routine, IObserver<Unit> o, bool publishEveryYield)
        {
            while (true)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { o.OnError(e); yield break; }
                if (!more) break;
                if (publishEveryYield) o.OnNext(Unit.Default);
                yield return routine.Current;
            }
            if (!publishEveryYield) o.OnNext(Unit.Default);
            o.OnCompleted();
        }

        /// <summary>Emits the value now, then each frame it differs; completes when a Unity object source is destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class
        {
            return Rx.Create<TProperty>(o =>
            {
                var comparer = EqualityComparer<TProperty>.Default;
                TProperty last = propertySelector(source);
                o.OnNext(last);
                return EveryUpdate().Subscribe(_ =>
                {
                    if (source is UnityEngine.Object u && !u) { o.OnCompleted(); return; }
                    TProperty value = propertySelector(source);
                    if (comparer.Equals(value, last)) return;
                    last = value;
                    o.OnNext(value);
                });
            });
        }

        public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources) { return Rx.Zip(sources); }

        // ---- operators ----

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }
        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) { return Rx.Select(source, selector); }
        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector) { return Rx.SelectMany(source, selector); }
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) { return Rx.Take(source, count); }
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.TakeWhile(source, predicate); }
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) { return Rx.TakeUntil(source, other); }
        public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) { return Rx.SkipUntil(source, other); }
        public static IObservable<T> First<T>(this IObservable<T> source) { return Rx.FirstAsync(source); }
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return Rx.Do(source, onNext); }
        public static IObservable<T> Scan<T>(this IObservable<T> source, Func<T, T, T> accumulator) { return Rx.Scan(source, accumulator); }
        public static IObservable<T> Repeat<T>(this IObservable<T> source) { return Rx.Repeat(source); }
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) { return Rx.DistinctUntilChanged(source); }

        /// <summary>The value from valueFactory (read on each subscription) comes first.</summary>
        public static IObservable<T> StartWith<T>(this IObservable<T> source, Func<T> valueFactory)
        {
            return Rx.Defer(() => Rx.StartWith(source, valueFactory()));
        }

        /// <summary>Errors of type TException go to errorAction and end the stream quietly.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction) where TException : Exception
        {
            return Rx.Catch(source, (TException e) => { errorAction(e); return Rx.Empty<T>(); });
        }

        // Time-based operators run on the engine clock.
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Delay(source, dueTime, FrameScheduler.Instance); }
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Timeout(source, dueTime, FrameScheduler.Instance); }
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Throttle(source, dueTime, FrameScheduler.Instance); }
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) { return Rx.ObserveOn(source, FrameScheduler.Instance); }

        /// <summary>Passes a value, then drops values until dueTime of engine time has passed.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Create<T>(o =>
            {
                DateTimeOffset? until = null;
                return source.Subscribe(System.Reactive.Observer.Create<T>(x =>
                {
                    DateTimeOffset now = FrameScheduler.Instance.Now;
                    if (until != null && now < until) return;
                    until = now + dueTime;
                    o.OnNext(x);
                }, o.OnError, o.OnCompleted));
            });
        }

        // ---- subscribe (an error with no handler is rethrown, as in UniRx) ----

        static void Rethrow(Exception e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw(); }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) { return Subscribe(source, onNext, Rethrow, () => { }); }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) { return Subscribe(source, onNext, onError, () => { }); }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) { return Subscribe(source, onNext, Rethrow, onCompleted); }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return source.Subscribe(System.Reactive.Observer.Create(onNext, onError, onCompleted));
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (!gameObjectComponent) { disposable.Dispose(); return disposable; }
            GameObject go = gameObjectComponent.gameObject;
            var trigger = go.GetComponent<Triggers.ObservableDestroyTrigger>() ?? go.AddComponent<Triggers.ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }
}
