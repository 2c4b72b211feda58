// Stand-in for UniRx.Triggers (frame and pointer events of a GameObject as observables) and UniRx's UnityEvent.AsObservable.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        /// <summary>Emits Unit each time the event is invoked, while subscribed.</summary>
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return Rx.Create<Unit>(o =>
            {
                UnityAction call = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>A component that raises its streams' OnCompleted when destroyed.</summary>
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        /// <summary>A clone starts with no streams of its own, as in Unity (the subjects are not serialized).</summary>
        internal override Component CloneComponent()
        {
            Component c = base.CloneComponent();
            foreach (var f in GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)) f.SetValue(c, null);
            return c;
        }
        /// <summary>
        /// Completes only the subclass's own streams; UniRx's base class also offers Awake, Start
        /// and destroy streams of its own, which this stub does not have.
        /// </summary>
        void OnDestroy() { RaiseOnCompletedOnDestroy(); }
        protected abstract void RaiseOnCompletedOnDestroy();
    }

    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> update;
        void Update() { update?.OnNext(Unit.Default); }
        public IObservable<Unit> UpdateAsObservable() { return update ??= new Subject<Unit>(); }
        protected override void RaiseOnCompletedOnDestroy() { update?.OnCompleted(); }
    }

    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        Subject<PointerEventData> onPointerDown;
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { onPointerDown?.OnNext(eventData); }
        public IObservable<PointerEventData> OnPointerDownAsObservable() { return onPointerDown ??= new Subject<PointerEventData>(); }
        protected override void RaiseOnCompletedOnDestroy() { onPointerDown?.OnCompleted(); }
    }

    public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
    {
        Subject<PointerEventData> onPointerUp;
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { onPointerUp?.OnNext(eventData); }
        public IObservable<PointerEventData> OnPointerUpAsObservable() { return onPointerUp ??= new Subject<PointerEventData>(); }
        protected override void RaiseOnCompletedOnDestroy() { onPointerUp?.OnCompleted(); }
    }

    /// <summary>Disposes what AddTo hands it when its GameObject is destroyed.</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        List<IDisposable> disposables = new List<IDisposable>();
        bool done, watching;

        internal override Component CloneComponent()
        {
            var c = (ObservableDestroyTrigger)base.CloneComponent();
            c.disposables = new List<IDisposable>();
            c.watching = false;
            return c;
        }

        void OnDestroy()
        {
            done = true;
            foreach (IDisposable d in disposables.ToArray()) d.Dispose();
            disposables.Clear();
        }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (done || !this) { disposable.Dispose(); return; }
            disposables.Add(disposable);
            if (awoken || watching) return;
            // Not awake yet (inactive object): the engine sends no OnDestroy then, so watch for destruction each frame.
            watching = true;
            Action check = null;
            check = () =>
            {
                if (this && !awoken) return;
                EngineLoop.Updated -= check;
                watching = false;
                if (!this && !done) OnDestroy();
            };
            EngineLoop.Updated += check;
        }
    }

    public static class ObservableTriggerExtensions
    {
        static T GetOrAdd<T>(Component component) where T : Component
        {
            return component.GetComponent<T>() ?? component.gameObject.AddComponent<T>();
        }

        /// <summary>Emits each frame while the component's GameObject is active; completes when it is destroyed.</summary>
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (!component) return Rx.Empty<Unit>();
            return GetOrAdd<ObservableUpdateTrigger>(component).UpdateAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component)
        {
            if (!component) return Rx.Empty<PointerEventData>();
            return GetOrAdd<ObservablePointerDownTrigger>(component).OnPointerDownAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component)
        {
            if (!component) return Rx.Empty<PointerEventData>();
            return GetOrAdd<ObservablePointerUpTrigger>(component).OnPointerUpAsObservable();
        }
    }
}
