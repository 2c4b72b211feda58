// Stand-in for UnityEngine.UI's selectables (Selectable, Button, Toggle, Slider, Scrollbar, InputField, Dropdown): headless, they keep their state and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
    }

    /// <summary>Takes the press and its release (as Unity's does), so that they don't reach a handler of a parent.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }

        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };

        /// <summary>Interactable, and no CanvasGroup above it turns interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            foreach (CanvasGroup g in GetComponentsInParent<CanvasGroup>()) if (g.enabled && !g.interactable) return false;
            return true;
        }

        /// <summary>Gives a clone its own copies of this component's UnityEvents (the listeners are copied).</summary>
        internal override Component CloneComponent()
        {
            Component c = base.CloneComponent();
            UnityEventBase.CopyFields(c);
            return c;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        /// <summary>A change raises onValueChanged (as a scene's listeners hear it).</summary>
        public bool isOn { get { return m_IsOn; } set { if (value == m_IsOn) return; m_IsOn = value; onValueChanged.Invoke(value); } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        float current;
        /// <summary>A change raises onValueChanged (as a scene's listeners hear it).</summary>
        public float value { get { return current; } set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == current) return; current = v; onValueChanged.Invoke(current); } }

        /// <summary>Dragging along the slider moves the value by the distance over its width (screen units, as on an overlay canvas).</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) value += eventData.delta.x / ((RectTransform)transform).rect.width * (maxValue - minValue);
        }
    }

    public class Scrollbar : Selectable, IDragHandler
    {
        float current;
        public float value { get { return current; } set { current = Mathf.Clamp01(value); } }

        /// <summary>Dragging along the bar moves the value by the distance over the bar's width (screen units, as on an overlay canvas).</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) value += eventData.delta.x / ((RectTransform)transform).rect.width;
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public ContentType contentType;
        public bool readOnly;
        public Text textComponent;
        string current = "";

        /// <summary>Setting it also shows it in textComponent.</summary>
        public string text
        {
            get { return current; }
            set { current = value ?? ""; if (textComponent) textComponent.text = current; }
        }

        /// <summary>The user types the text and ends the edit (onEndEdit); false, and nothing happens, when read-only or not interactable.</summary>
        public bool Type(string value)
        {
            if (readOnly || !IsActive() || !IsInteractable()) return false;
            text = value;
            onEndEdit.Invoke(text);
            return true;
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        int current;

        /// <summary>The picked option's index; picking another shows its text in captionText.</summary>
        public int value
        {
            get { return current; }
            set
            {
                if (value == current || options.Count == 0) return;
                current = Mathf.Clamp(value, 0, options.Count - 1);
                if (captionText) captionText.text = options[current].text;
            }
        }
    }
}
