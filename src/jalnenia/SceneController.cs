using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// Base of a scene's controller: its layouts, the current one and the way back, and the keys
    /// routed to the current layout while input is not blocked and this controller has the focus
    /// (the last one enabled). Up/Down change the selection vertically (-1/+1), Left/Right
    /// horizontally, Enter submits, X is the east button and Escape goes to the previous layout.
    /// </summary>
    public abstract class SceneController : MonoBehaviour
    {
        [SerializeField] protected LayoutController[] layouts = new LayoutController[0];

        protected LayoutController currentLayout;
        /// <summary>
        /// While set, the layout left by ChangeLayout is deactivated; cleared, it stays open below.
        /// </summary>
        protected bool canDisableLayouts = true;

        private readonly Stack<LayoutController> previousLayouts = new Stack<LayoutController>();

        public LayoutController CurrentLayout => currentLayout;
        public bool BlockInput { get; set; }

        protected virtual void OnEnable()
        {
            if (App.GameManager != null)
                App.GameManager.RegisterSceneController(this);
            if (App.InputManager != null)
                App.InputManager.OnInput += RouteInput;
        }

        protected virtual void OnDisable()
        {
            if (App.GameManager != null)
                App.GameManager.UnregisterSceneController(this);
            if (App.InputManager != null)
                App.InputManager.OnInput -= RouteInput;
        }

        protected virtual void Start()
        {
            if (currentLayout == null && layouts.Length > 0)
                currentLayout = layouts[0];
        }

        /// <summary>
        /// Makes the layout current, remembering the one it replaces for GoToPreviousLayout.
        /// </summary>
        public virtual void ChangeLayout(LayoutController layout)
        {
            if (layout == null || layout == currentLayout)
                return;

            LayoutController previous = currentLayout;
            if (previous != null)
            {
                previousLayouts.Push(previous);
                if (canDisableLayouts)
                    previous.gameObject.SetActive(false);
            }

            currentLayout = layout;
            layout.gameObject.SetActive(true);
            layout.OnActivated();
        }

        /// <summary>
        /// Closes the current layout and reopens the one it replaced; nothing happens on the first one.
        /// </summary>
        public virtual void GoToPreviousLayout()
        {
            while (previousLayouts.Count > 0 && previousLayouts.Peek() == null)
                previousLayouts.Pop();
            if (previousLayouts.Count == 0)
                return;

            LayoutController previous = previousLayouts.Pop();
            if (currentLayout != null)
                currentLayout.gameObject.SetActive(false);

            currentLayout = previous;
            previous.gameObject.SetActive(true);
            previous.OnActivated();
        }

        /// <summary>
        /// Runs the action after delay seconds of game time; with no delay, on the next frame, after
        /// the input being handled now.
        /// </summary>
        public void Scheduler(Action action, float delay = 0)
        {
            StartCoroutine(SchedulerRoutine(action, delay));
        }

        private IEnumerator SchedulerRoutine(Action action, float delay)
        {
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            else
                yield return null;
            action?.Invoke();
        }

        /// <summary>
        /// Shows the staff member's portrait, or hides the image when nobody is hired and working.
        /// </summary>
        public void SetStaffSprite(Image image, Staff staff)
        {
            if (image == null)
                return;

            bool show = staff != null && staff.IsHiredAndWorking;
            Sprite sprite = null;
            if (show && App.StaffsManager != null && App.StaffsManager.StaffSO != null)
                sprite = App.StaffsManager.StaffSO.FirstOrDefault(s => s != null && s.staffName == staff.name)?.staffSprite;

            image.enabled = show && sprite != null;
            image.sprite = sprite;
        }

        private void RouteInput(Key key)
        {
            if (BlockInput || currentLayout == null)
                return;
            if (App.GameManager != null && App.GameManager.CurrentSceneController != this)
                return;
            // An alert or a story scene on top takes the keys.
            if (App.AlertManager != null && App.AlertManager.IsOpen)
                return;
            if (StoryManager.IsDialoguePlaying())
                return;

            switch (key)
            {
                case Key.UpArrow:
                    currentLayout.RouteVertical(-1);
                    break;
                case Key.DownArrow:
                    currentLayout.RouteVertical(1);
                    break;
                case Key.LeftArrow:
                    currentLayout.RouteHorizontal(-1);
                    break;
                case Key.RightArrow:
                    currentLayout.RouteHorizontal(1);
                    break;
                case Key.Enter:
                    currentLayout.Submit();
                    break;
                case Key.X:
                    currentLayout.EastButton();
                    break;
                case Key.Escape:
                    GoToPreviousLayout();
                    break;
            }
        }
    }
}
