// Stand-in for the Unity engine: UnityEngine.UI. Keeps each control's state without drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>(true);
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color = new Color(color.r, color.g, color.b, alpha);
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] private float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
    }

    public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }
    public class RectMask2D : UIBehaviour { }
    public class Shadow : UIBehaviour { public Color effectColor { get; set; } = Color.black; public Vector2 effectDistance { get; set; } = new Vector2(1, -1); }
    public class Outline : Shadow { }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f,
        };
    }

    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private bool m_WrapAround;
        [SerializeField] private Selectable m_SelectOnUp, m_SelectOnDown, m_SelectOnLeft, m_SelectOnRight;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public bool wrapAround { get => m_WrapAround; set => m_WrapAround = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }
        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };
        public bool Equals(Navigation o) => mode == o.mode && selectOnUp == o.selectOnUp && selectOnDown == o.selectOnDown && selectOnLeft == o.selectOnLeft && selectOnRight == o.selectOnRight;
    }

    /// <summary>
    /// A control that can be selected and navigated. Navigation: Explicit mode uses only the
    /// selectOn* neighbours; Automatic/Horizontal/Vertical use a set neighbour, else the previous or
    /// next active interactable sibling (there is no layout to measure).
    /// </summary>
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;

        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var es = EventSystem.Existing;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public Animator animator => GetComponent<Animator>();
        public static Selectable[] allSelectablesArray => Life.FindAll<Selectable>(false).Where(s => s.isActiveAndEnabled).ToArray();
        public static int allSelectableCount => allSelectablesArray.Length;

        /// <summary>Interactable, and no CanvasGroup above it says otherwise.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) break;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual Selectable FindSelectableOnUp() => Find(m_Navigation.selectOnUp, Navigation.Mode.Vertical, -1);
        public virtual Selectable FindSelectableOnDown() => Find(m_Navigation.selectOnDown, Navigation.Mode.Vertical, 1);
        public virtual Selectable FindSelectableOnLeft() => Find(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, -1);
        public virtual Selectable FindSelectableOnRight() => Find(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, 1);

        private Selectable Find(Selectable explicitOne, Navigation.Mode axis, int step)
        {
            var mode = m_Navigation.mode;
            if (mode == Navigation.Mode.Explicit) return explicitOne;
            if ((mode & axis) == 0) return null;
            if (explicitOne != null) return explicitOne;
            var parent = transform.parent;
            if (parent == null) return null;
            var siblings = Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).GetComponent<Selectable>())
                .Where(s => s == this || s != null && s.isActiveAndEnabled && s.IsInteractable() && s.navigation.mode != Navigation.Mode.None).ToList();
            var at = siblings.IndexOf(this) + step;
            if (m_Navigation.wrapAround && siblings.Count > 1) at = (at + siblings.Count) % siblings.Count;
            return at >= 0 && at < siblings.Count ? siblings[at] : null;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            var next = eventData.moveDir == MoveDirection.Up ? FindSelectableOnUp()
                : eventData.moveDir == MoveDirection.Down ? FindSelectableOnDown()
                : eventData.moveDir == MoveDirection.Left ? FindSelectableOnLeft()
                : eventData.moveDir == MoveDirection.Right ? FindSelectableOnRight() : null;
            if (next != null && next.IsActive()) { eventData.Use(); next.Select(); }
        }
        public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable() && navigation.mode != Navigation.Mode.None) Select(); }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    /// <summary>Clicking (pointer or submit) invokes onClick when active and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }
        public IEnumerable<Toggle> ActiveToggles() => Life.FindAll<Toggle>(true).Where(t => t.group == this && t.isOn);
        public bool AnyTogglesOn() => ActiveToggles().Any();
        public void SetAllTogglesOff(bool sendCallback = true) { foreach (var t in ActiveToggles().ToList()) t.Set(false, sendCallback); }
        internal void NotifyOn(Toggle on) { foreach (var t in ActiveToggles().Where(t => t != on).ToList()) t.isOn = false; }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleGroup group { get => m_Group; set => m_Group = value; }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        internal void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.ActiveToggles().All(t => t == this)) return;
            m_IsOn = value;
            if (value && m_Group != null) m_Group.NotifyOn(this);
            if (notify) onValueChanged.Invoke(value);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    /// <summary>Value kept within [minValue, maxValue] (rounded with wholeNumbers); onValueChanged fires on a change.
    /// Left/right (or up/down for a vertical slider) on the selected slider change the value.</summary>
    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback)
        {
            var v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        public override void OnMove(AxisEventData eventData)
        {
            var horizontal = direction == Direction.LeftToRight || direction == Direction.RightToLeft;
            var along = horizontal ? (eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right)
                                   : (eventData.moveDir == MoveDirection.Up || eventData.moveDir == MoveDirection.Down);
            if (!along || !IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            var up = eventData.moveDir == MoveDirection.Right || eventData.moveDir == MoveDirection.Up;
            if (direction == Direction.RightToLeft || direction == Direction.TopToBottom) up = !up;
            var step = m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;
            Set(value + (up ? step : -step), true);
            eventData.Use();
        }
    }

    /// <summary>Value in [0, 1] (stepped with numberOfSteps); onValueChanged fires on a change.</summary>
    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private int m_NumberOfSteps;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public int numberOfSteps { get => m_NumberOfSteps; set { m_NumberOfSteps = value; Set(m_Value, true); } }
        public float value
        {
            get { var v = m_Value; if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1); return v; }
            set => Set(value, true);
        }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback)
        {
            var v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }
    }

    /// <summary>Keeps its normalized position (0..1 each axis), mirrored to its scrollbars; onValueChanged fires on a change.</summary>
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private Vector2 m_Position = new Vector2(0f, 1f);
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public Scrollbar horizontalScrollbar { get => m_HorizontalScrollbar; set { m_HorizontalScrollbar = value; Hook(value, 0); } }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set { m_VerticalScrollbar = value; Hook(value, 1); } }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public float elasticity { get; set; } = 0.1f;
        public Vector2 velocity { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public Vector2 normalizedPosition { get => m_Position; set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); } }
        public float horizontalNormalizedPosition { get => m_Position.x; set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => m_Position.y; set => SetNormalizedPosition(value, 1); }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            value = movementType == MovementType.Unrestricted ? value : Mathf.Clamp01(value);
            if (m_Position[axis] == value) return;
            var p = m_Position;
            p[axis] = value;
            m_Position = p;
            (axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar)?.SetValueWithoutNotify(value);
            m_OnValueChanged.Invoke(m_Position);
        }

        private void Hook(Scrollbar bar, int axis) { if (bar != null) bar.onValueChanged.AddListener(v => SetNormalizedPosition(v, axis)); }
        protected override void Awake() { Hook(m_HorizontalScrollbar, 0); Hook(m_VerticalScrollbar, 1); }

        public virtual void StopMovement() => velocity = Vector2.zero;
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive()) return;
            var d = data.scrollDelta * scrollSensitivity * 0.01f;
            if (vertical) verticalNormalizedPosition += d.y;
            if (horizontal && !vertical) horizontalNormalizedPosition -= d.y;
        }
        public virtual void Rebuild(CanvasUpdate executing) { }
    }

    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public class CanvasScaler : UIBehaviour { }
    public class GraphicRaycaster : UIBehaviour { }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}
