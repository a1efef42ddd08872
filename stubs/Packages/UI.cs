// Stand-in for Unity UI (UnityEngine.UI): Graphic, Image, Text, Button, Slider, CanvasScaler on RectTransform objects.
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    // Every UI component lives on an object whose transform is a RectTransform.
    [RequireComponent(typeof(RectTransform))]
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        // Whether a person could press it now: active, enabled and interactable.
        public virtual bool IsInteractable() => m_Interactable && isActiveAndEnabled;
    }

    /// <summary>
    /// Nothing in this stub invokes onClick, unlike Unity's Button, which raises it when pressed or
    /// submitted while interactable.
    /// </summary>
    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;

        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public virtual float value { get => m_Value; set => Set(value); }

        protected virtual void Set(float input)
        {
            // Only clamps here; Unity's Slider also rounds when wholeNumbers is set and raises
            // onValueChanged when the value changes.
            m_Value = Mathf.Clamp(input, m_MinValue, m_MaxValue);
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        // ConstantPixelSize is the default that a scaler starts with.
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

        [SerializeField] ScaleMode m_UiScaleMode;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set => m_UiScaleMode = value; }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }
    }
}
