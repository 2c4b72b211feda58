// Stand-in for UnityEngine.UI's graphics (Graphic, Image, RawImage, Text, Shadow/Outline): headless, they keep what they are given so a run can print it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public override void SetNativeSize() { if (sprite) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class RawImage : MaskableGraphic { public Texture texture; }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
    }

    public class Shadow : UIBehaviour { public Color effectColor = new Color(0f, 0f, 0f, 0.5f); }
    public class Outline : Shadow { }
}
