// Stand-in for UnityEngine.UI's ScrollRect, layout groups and GraphicRaycaster: headless, they keep their settings; a ScrollRect follows drags.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Scrolls its content sideways by dragging (the code reads only the horizontal position). The position is 0..1 over the
    /// content's hidden width (the view's width when the content is missing or narrower); drags may overshoot it.</summary>
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        public RectTransform content, viewport;
        float position;

        float HiddenWidth
        {
            get
            {
                float view = (viewport ? viewport : (RectTransform)transform).sizeDelta.x, hidden = content ? content.sizeDelta.x - view : 0f;
                return hidden > 0f ? hidden : view;
            }
        }

        /// <summary>Setting it moves the content (at 0 the content's left edge shows).</summary>
        public float horizontalNormalizedPosition
        {
            get { return position; }
            set
            {
                if (content) content.anchoredPosition -= new Vector2((value - position) * HiddenWidth, 0f);
                position = value;
            }
        }

        public virtual void OnDrag(PointerEventData eventData) { horizontalNormalizedPosition = position - eventData.delta.x / HiddenWidth; }
    }

    public abstract class LayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f), spacing;
    }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public class GraphicRaycaster : UIBehaviour { }
}
