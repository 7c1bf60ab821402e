/*
 * Lets the mouse wheel move a child Slider, clamped to 0–1, and switches off the child
 * ScrollToSelected on wheel or pointer movement so it does not fight the mouse. It switches that
 * component back on when an arrow key arrives through OnInput.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace jalnenia
{
  public class MouseWheelDetector : MonoBehaviour, IScrollHandler, IPointerMoveHandler
  {
    [SerializeField] private float sensitivity = 0.1f;
    private ScrollToSelected scrollScript;
    private Slider slider;

    public void OnScroll(PointerEventData eventData)
    {
      // The selection is stored only if none is held, which keeps the pre-scroll selection across
      // repeated wheel events.
      if (App.InputManager.LastSelection == null)
        App.InputManager.StoreCurrentSelection();

      App.InputManager.ClearSelection();
      scrollScript.enabled = false;

      // Normalizing makes the step depend on direction, not wheel speed. A pure upward scroll (y =
      // 1) moves the value by −sensitivity, e.g. 0.5 becomes 0.4.
      float result = eventData.scrollDelta.normalized.y;

      slider.value = Mathf.Clamp(slider.value - (result * sensitivity), 0, 1);
    }

    private void Awake()
    {
      scrollScript = GetComponentInChildren<ScrollToSelected>();
      slider = GetComponentInChildren<Slider>();
    }

    private void OnEnable()
    {
      if (App.InputManager != null)
        App.InputManager.OnInput += OnUsingKeyboardOrGamepad;
    }

    private void OnDisable()
    {
      if (App.InputManager != null)
        App.InputManager.OnInput -= OnUsingKeyboardOrGamepad;
    }

    private void OnUsingKeyboardOrGamepad(Key key)
    {
      switch (key)
      {
        case Key.LeftArrow:
        case Key.RightArrow:
        case Key.UpArrow:
        case Key.DownArrow:
          scrollScript.enabled = true;
          break;
      }
    }

    public void OnPointerMove(PointerEventData eventData)
    {
      scrollScript.enabled = false;
    }
  }
}
