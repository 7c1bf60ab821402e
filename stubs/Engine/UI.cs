// Stand-in for the Unity engine: UnityEngine.UI. Each control keeps its state without drawing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] private float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    [Serializable]
    public struct Navigation
    {
        public enum Mode { Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    /// <summary>Turning non-interactable drops the EventSystem's selection of it, as in the engine.</summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                var es = EventSystem.Existing;
                if (!value && es && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
    }

    /// <summary>onValueChanged fires when the value (kept within minValue..maxValue) changes.</summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        private float current;
        /// <summary>
        /// Changing minValue or maxValue here does not clamp the current value again, whereas
        /// Unity's Slider re-clamps the value and can fire onValueChanged.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float value
        {
            get => current;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        private float current;
        public float value { get => current; set => current = Mathf.Clamp01(value); }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        /// <summary>
        /// In this stub normalizedPosition only stores what was set, whereas Unity's ScrollRect
        /// derives it from the content's position and moves the content when it is set.
        /// </summary>
        public Vector2 normalizedPosition { get; set; } = new Vector2(0, 1);
    }
}
