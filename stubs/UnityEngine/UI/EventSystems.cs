// Stand-in for UnityEngine.EventSystems (event data, handler interfaces, EventTrigger) plus PointerDriver, the Player's pointer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>The object the press selected (the one that took the pointer down).</summary>
        public GameObject selectedObject;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public InputButton button;
        public Vector2 position, pressPosition, delta;
        public bool dragging;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// <summary>Calls its entries' callbacks for the pointer events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        internal override Component CloneComponent()
        {
            var c = (EventTrigger)base.CloneComponent();
            if (triggers != null) c.triggers = triggers.Select(e => new Entry { eventID = e.eventID, callback = (TriggerEvent)e.callback.Copy() }).ToList();
            return c;
        }
        internal override void Remap(Dictionary<UnityEngine.Object, UnityEngine.Object> map) { foreach (Entry e in triggers) e.callback.Remap(map); }

        void Execute(EventTriggerType id, BaseEventData data)
        {
            if (triggers == null) return;
            foreach (Entry e in triggers.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(data);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
    }

    /// <summary>The Player's pointer, as Unity's input module drives it: each event goes to the nearest object, from the one under
    /// the pointer up its parents, that handles that event, and only there; the release and click go to the object that took the press.</summary>
    public static class PointerDriver
    {
        static T[] Handlers<T>(GameObject go) where T : class
        {
            return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
        }

        /// <summary>The first object, from target up its parents, with an active handler of T (null: none).</summary>
        static GameObject Handler<T>(GameObject target) where T : class
        {
            for (Transform t = target ? target.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Length > 0) return t.gameObject;
            return null;
        }

        /// <summary>Sends the event to the handlers of that one object (null or gone: nobody).</summary>
        static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            if (go) foreach (T h in Handlers<T>(go)) call(h);
        }

        /// <summary>The press: pointer down to its handler; the object that took it (or, with no down handler, the click handler).</summary>
        static GameObject Press(GameObject target, PointerEventData data)
        {
            GameObject press = Handler<IPointerDownHandler>(target);
            Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            press = press ?? Handler<IPointerClickHandler>(target);
            data.selectedObject = press ?? target;
            return press;
        }

        static Vector2 ScreenPoint(GameObject target)
        {
            Vector3 p = target.transform.position;
            return Camera.main ? (Vector2)Camera.main.WorldToScreenPoint(p) : (Vector2)p;
        }

        /// <summary>Whether a pointer could reach the object: it takes raycasts (Raycastable) and no full-screen blocker is drawn above it (Covered).</summary>
        public static bool Reachable(GameObject target)
        {
            return Raycastable(target) && !Covered(target);
        }

        /// <summary>Active, not in an Animator's hidden state, its own Graphic (if any) a raycast target, its canvas's GraphicRaycaster (if any)
        /// enabled, and no CanvasGroup above it blocking raycasts.</summary>
        static bool Raycastable(GameObject target)
        {
            if (!target || !target.activeInHierarchy || target.GetComponentsInParent<Animator>().Any(a => a.Hidden)) return false;
            if (target.GetComponent<UI.Graphic>() is UI.Graphic own && !own.raycastTarget) return false;
            var raycasters = target.GetComponentsInParent<UI.GraphicRaycaster>();
            if (raycasters.Length > 0 && !raycasters[0].enabled) return false;
            return target.GetComponentsInParent<CanvasGroup>().All(g => !g.enabled || g.blocksRaycasts);
        }

        /// <summary>Whether a full-screen blocker is drawn above the object: under the same root and later in depth-first order (not one of
        /// the object's own children, whose taps reach it), or under a resident (DontDestroyOnLoad) root, whose canvas is drawn above every
        /// scene's, a raycast-target Graphic, enabled and raycastable, whose RectTransform is stretched over its parent (anchors 0,0 to 1,1;
        /// the tables' roots are the screen). Other canvases sorted above are not stood in.</summary>
        static bool Covered(GameObject target)
        {
            bool after = false;
            bool Walk(Transform t)
            {
                if (t == target.transform) { after = true; return false; }
                if (!t.gameObject.activeSelf) return false;
                if (after && t is RectTransform r && r.anchorMin == Vector2.zero && r.anchorMax == Vector2.one
                    && t.GetComponent<UI.Graphic>() is UI.Graphic g && g.raycastTarget && g.isActiveAndEnabled && Raycastable(t.gameObject)) return true;
                foreach (Transform c in t) if (Walk(c)) return true;
                return false;
            }
            GameObject root = target.transform.root.gameObject;
            return Walk(root.transform) || !root.dontDestroy && EngineLoop.RootObjects().Where(r => r.dontDestroy).Any(r => Walk(r.transform));
        }

        /// <summary>Pointer down on the object, held for that many seconds of frames, then up and click (a Button's onClick, a Toggle's
        /// flip, EventTrigger entries, handler interfaces); the click only if the pressed object is the object's click handler; false if
        /// the pointer cannot reach it.</summary>
        public static bool Tap(GameObject target, float hold = 0f)
        {
            if (!Reachable(target)) return false;
            Vector2 pos = ScreenPoint(target);
            var data = new PointerEventData { position = pos, pressPosition = pos, selectedObject = target };
            GameObject press = Press(target, data);
            if (hold > 0f) EngineLoop.RunSeconds(hold);
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (press != null && press == Handler<IPointerClickHandler>(target)) Send<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            return true;
        }

        /// <summary>Presses at from, moves to to in steps (one frame each), releases; through Input and the handlers of target (null or unreachable: Input only).</summary>
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps)
        {
            if (!Reachable(target)) target = null;
            var data = new PointerEventData { position = from, pressPosition = from, selectedObject = target };
            Input.SetPointer(from, true);
            GameObject press = Press(target, data), drag = Handler<IDragHandler>(target);
            EngineLoop.Frame();
            data.dragging = true;
            Send<IBeginDragHandler>(drag, h => h.OnBeginDrag(data));
            // A drag that another object handles takes the pointer from the pressed one, which is released now.
            if (drag != null && press != drag) { Send<IPointerUpHandler>(press, h => h.OnPointerUp(data)); press = null; }
            for (int i = 1; i <= Math.Max(1, steps); i++)
            {
                Vector2 pos = Vector2.Lerp(from, to, i / (float)Math.Max(1, steps));
                data.delta = pos - data.position;
                data.position = pos;
                Input.SetPointer(pos, true);
                Send<IDragHandler>(drag, h => h.OnDrag(data));
                EngineLoop.Frame();
            }
            Input.SetPointer(to, false);
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            data.dragging = false;
            Send<IEndDragHandler>(drag, h => h.OnEndDrag(data));
            EngineLoop.Frame();
        }
    }
}
