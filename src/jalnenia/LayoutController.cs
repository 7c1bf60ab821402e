using System;
using UnityEngine;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// Base of a screen inside a scene. Its controller routes the keys to it: the defaults follow the
    /// selectables' navigation, submit clicks the selected button, and highlighting selects
    /// LastSelection (or the first selected object the scene gives).
    /// </summary>
    public abstract class LayoutController : MonoBehaviour
    {
        [SerializeField] protected SceneController controller;
        [SerializeField] protected GameObject firstSelected;

        public GameObject LastSelection { get; set; }

        protected virtual void Awake()
        {
            if (controller == null)
                controller = FindController();
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// Called when the controller makes this layout the current one.
        /// </summary>
        public virtual void OnActivated()
        {
            HighlightSelectable();
        }

        public virtual void Submit()
        {
            GameObject selected = App.InputManager != null ? App.InputManager.GetCurrentSelection() : null;
            if (selected == null || !selected.activeInHierarchy)
                return;

            Button button = selected.GetComponent<Button>();
            if (button != null && button.interactable)
                button.onClick.Invoke();
        }

        public virtual void Back(Action callback = null)
        {
            callback?.Invoke();
        }

        public virtual void HighlightSelectable()
        {
            GameObject target = LastSelection != null ? LastSelection : firstSelected;
            if (target != null && App.InputManager != null)
                App.InputManager.StoreSelection(target);
        }

        public virtual void EastButton()
        {
        }

        protected virtual void ChangeSelectionVertically(int dir)
        {
            Navigate(nav => dir < 0 ? nav.selectOnUp : nav.selectOnDown);
        }

        protected virtual void ChangeSelectionHorizontally(int dir)
        {
            Navigate(nav => dir < 0 ? nav.selectOnLeft : nav.selectOnRight);
        }

        internal void RouteVertical(int dir)
        {
            ChangeSelectionVertically(dir);
        }

        internal void RouteHorizontal(int dir)
        {
            ChangeSelectionHorizontally(dir);
        }

        /// <summary>
        /// Shows the portrait that matches the boxer (male or female) with that boxer, hiding the other.
        /// </summary>
        public static void UpdatePortrait(BoxerPortrait malePortrait, BoxerPortrait femalePortrait, Boxer boxer)
        {
            if (boxer == null)
                return;

            bool female = boxer.GetIsFemale();
            if (malePortrait != null)
                malePortrait.gameObject.SetActive(!female);
            if (femalePortrait != null)
                femalePortrait.gameObject.SetActive(female);

            BoxerPortrait shown = female ? femalePortrait : malePortrait;
            if (shown != null)
                shown.Setup(boxer);
        }

        /// <summary>
        /// Moves the selection to the neighbour the selected object's navigation names, skipping
        /// neighbours that are hidden or not interactable.
        /// </summary>
        private void Navigate(Func<Navigation, Selectable> next)
        {
            if (App.InputManager == null)
                return;

            GameObject selected = App.InputManager.GetCurrentSelection();
            // A hidden selection (a closed panel's button) has nowhere to move to either.
            if (selected == null || !selected.activeInHierarchy)
            {
                HighlightSelectable();
                return;
            }

            Selectable current = selected.GetComponent<Selectable>();
            for (int guard = 0; current != null && guard < 64; guard++)
            {
                current = next(current.navigation);
                if (current != null && current.gameObject.activeInHierarchy && current.interactable)
                {
                    App.InputManager.StoreSelection(current.gameObject);
                    LastSelection = current.gameObject;
                    return;
                }
            }
        }

        private SceneController FindController()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                SceneController found = t.GetComponent<SceneController>();
                if (found != null)
                    return found;
            }
            return FindObjectOfType<SceneController>();
        }
    }
}
