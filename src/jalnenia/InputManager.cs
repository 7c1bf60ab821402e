using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace jalnenia
{
    /// <summary>
    /// Reads the keyboard every frame and raises OnInput for each game key pressed. A key pressed
    /// again within the repeat delay is dropped unless AllowSpam is on (button mashing); nothing is
    /// raised while BlockInputManagerUpdate is set. Also keeps the UI selection and the control scheme.
    /// </summary>
    public class InputManager : SingletonMB<InputManager>
    {
        private static readonly Key[] GameKeys =
        {
            Key.Enter, Key.NumpadEnter, Key.Escape, Key.UpArrow, Key.DownArrow, Key.LeftArrow, Key.RightArrow, Key.X
        };

        [SerializeField] private float repeatDelay = 0.15f;

        /// <summary>
        /// A plain delegate, not an event: FightSceneController clears every subscriber by assigning null.
        /// </summary>
        public Action<Key> OnInput;

        private Key lastKey = Key.None;
        private float lastKeyTime = float.NegativeInfinity;
        private float clock;
        private GameObject storedSelection;

        public GameObject LastSelection { get; private set; }
        public bool BlockInputManagerUpdate { get; set; }
        public bool AllowSpam { get; set; }

        /// <summary>
        /// The scheme the player chose in the options: CustomControlSchemes holds it plus one (0 means
        /// none chosen).
        /// </summary>
        public JALNENIAControlScheme CurrentControls
        {
            get
            {
                int custom = PlayerPrefs.GetInt("CustomControlSchemes");
                return custom > 0 ? (JALNENIAControlScheme)(custom - 1) : GetControlScheme;
            }
        }

        /// <summary>
        /// The scheme of the device last used; only the keyboard exists here.
        /// </summary>
        public JALNENIAControlScheme GetControlScheme { get; private set; } = JALNENIAControlScheme.Keyboard;

        private void Update()
        {
            clock += Time.unscaledDeltaTime;

            if (BlockInputManagerUpdate)
                return;

            Keyboard keyboard = Keyboard.current;
            if (keyboard == null)
                return;

            foreach (Key key in GameKeys)
            {
                if (!keyboard[key].wasPressedThisFrame)
                    continue;

                Key raised = key == Key.NumpadEnter ? Key.Enter : key;
                float now = clock;
                if (!AllowSpam && raised == lastKey && now - lastKeyTime < repeatDelay)
                    continue;

                lastKey = raised;
                lastKeyTime = now;
                GetControlScheme = JALNENIAControlScheme.Keyboard;
                OnInput?.Invoke(raised);
            }
        }

        public void StoreSelection(GameObject selection)
        {
            storedSelection = selection;
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(selection);
        }

        /// <summary>
        /// Remembers the current selection as LastSelection, for ReselectLastInput or an alert's reselect.
        /// </summary>
        public void StoreCurrentSelection()
        {
            LastSelection = GetCurrentSelection();
        }

        public void StoreLastSelection(GameObject selection)
        {
            LastSelection = selection;
        }

        public void ClearSelection()
        {
            StoreSelection(null);
        }

        public void ReselectLastInput()
        {
            if (LastSelection != null)
                StoreSelection(LastSelection);
        }

        /// <summary>
        /// The EventSystem's selection, or else the one last stored: a button that turned
        /// non-interactable (and so lost the EventSystem's selection) still counts as selected.
        /// </summary>
        public GameObject GetCurrentSelection()
        {
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            return selected != null ? selected : storedSelection;
        }
    }
}
