// Stand-in for the Unity engine: UnityEngine.UI (graphics, selectables, layout), holding the values the scripts set and read.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public abstract class Graphic : UIBehaviour
    {
        static Material s_Default;
        [SerializeField] Material m_Material;
        public Color color = Color.white;
        public bool raycastTarget = true;
        public static Material defaultGraphicMaterial { get { if (!s_Default) s_Default = new Material { name = "Default UI Material" }; return s_Default; } }
        public virtual Material material { get { return m_Material ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform)); } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public int fontSize = 14;
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public float preferredWidth
        {
            // A rough estimate of half the font size per character of the longest line, where
            // Unity measures the glyphs of the font.
            get { int n = 0; foreach (string line in m_Text.Split('\n')) n = Math.Max(n, line.Length); return n * fontSize * 0.5f; }
        }
        /// <summary>
        /// One font size per line, not the font's line height that Unity uses.
        /// </summary>
        public float preferredHeight { get { return m_Text.Split('\n').Length * fontSize; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        // A button without a graphic gets an Image, as the default controls have one.
        public Image image
        {
            // Unity's getter only casts targetGraphic and gives null when there is none; it adds
            // no component.
            get { if (!targetGraphic) targetGraphic = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>(); return targetGraphic as Image; }
            set { targetGraphic = value; }
        }
        public virtual bool IsInteractable() { return interactable; }
        protected bool Pressable(PointerEventData e) { return e.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable(); }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData) { if (Pressable(eventData)) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
        public virtual void OnPointerClick(PointerEventData eventData) { if (Pressable(eventData)) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }
        void Set(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData { public string text; }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        [SerializeField] int m_Value;
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }
        void Start() { RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText) captionText.text = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text : ""; }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Text textComponent;
        public Graphic placeholder;
        [SerializeField] string m_Text = "";
        public string text
        {
            get { return m_Text; }
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); UpdateLabel(); }
        }
        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        // The placeholder shows only while the field is empty.
        void UpdateLabel()
        {
            if (placeholder) placeholder.enabled = m_Text.Length == 0;
            if (textComponent) textComponent.text = m_Text;
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Only stored; no scaling follows from it, unlike Unity, where it scales the canvas.
        /// </summary>
        public Vector2 referenceResolution = new Vector2(800, 600);
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        /// <summary>
        /// The fit modes are only stored and nothing is resized, unlike Unity.
        /// </summary>
        public FitMode horizontalFit, verticalFit;
    }

    public class RectOffset { public int left, right, top, bottom; }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        protected DrivenRectTransformTracker m_Tracker;
        [NonSerialized] int _laidOut = -1;
        protected override void OnEnable() { base.OnEnable(); _laidOut = -1; }
        public virtual void CalculateLayoutInputHorizontal() { }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
        // The layout is rebuilt once its children change, as the canvas does before drawing.
        void LateUpdate()
        {
            // Layout runs only when the child count changes, while Unity rebuilds whenever a
            // layout is marked dirty, such as on a size change.
            if (_laidOut == transform.childCount) return;
            _laidOut = transform.childCount;
            CalculateLayoutInputHorizontal(); CalculateLayoutInputVertical(); SetLayoutHorizontal(); SetLayoutVertical();
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public override void CalculateLayoutInputVertical() { }
        /// <summary>
        /// Cells are never placed, unlike Unity, which arranges the children in a grid of cellSize.
        /// </summary>
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { }
    }
}
