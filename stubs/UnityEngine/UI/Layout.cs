// Stand-in for UnityEngine.UI's ScrollRect, layout groups and GraphicRaycaster: headless, they keep their settings; a ScrollRect follows drags.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Scrolls its content by dragging. The normalized position is 0..1 over the content's hidden width (or height); drags may overshoot it.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity;
        Vector2 position;

        internal override Component CloneComponent()
        {
            Component c = base.CloneComponent();
            UnityEventBase.CopyFields(c);
            return c;
        }

        RectTransform View { get { return viewport ? viewport : (RectTransform)transform; } }
        /// <summary>How far the content can move on each axis (the view's size when the content is missing or smaller).</summary>
        Vector2 Hidden
        {
            get
            {
                Vector2 view = View.sizeDelta, hidden = content ? content.sizeDelta - view : Vector2.zero;
                return new Vector2(hidden.x > 0f ? hidden.x : view.x, hidden.y > 0f ? hidden.y : view.y);
            }
        }

        public Vector2 normalizedPosition
        {
            get { return position; }
            set
            {
                if (value == position) return;
                Vector2 move = Vector2.Scale(value - position, Hidden);
                position = value;
                if (content) content.anchoredPosition -= move;
                onValueChanged.Invoke(position);
            }
        }
        public float horizontalNormalizedPosition { get { return position.x; } set { normalizedPosition = new Vector2(value, position.y); } }
        public float verticalNormalizedPosition { get { return position.y; } set { normalizedPosition = new Vector2(position.x, value); } }
        public void StopMovement() { velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData) { velocity = Vector2.zero; }
        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 h = Hidden, d = eventData.delta;
            normalizedPosition = position - new Vector2(horizontal ? d.x / h.x : 0f, vertical ? d.y / h.y : 0f);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f), spacing;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GraphicRaycaster : UIBehaviour { }
}
