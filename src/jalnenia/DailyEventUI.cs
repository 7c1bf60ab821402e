namespace jalnenia
{
    using System;
    using System.Collections;
    using TMPro;
    using UnityEngine;
    using UnityEngine.InputSystem;
    using UnityEngine.UI;

    /// <summary>
    /// The pop-up announcing a daily event, closed by Enter, Escape or its button. An event the
    /// audience chose (Muxy) says so. Scene input is blocked while it is open and given back as it
    /// was when it closes, before the close callback runs.
    /// </summary>
    public class DailyEventUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text descriptionText;
        [SerializeField] private GameObject muxyLabel;
        [SerializeField] private Button continueButton;

        private DailyEvent currentEvent;
        private Action onClose;
        private bool fromMuxy;
        private bool wasInputBlocked;
        private bool closing;

        private void OnEnable()
        {
            if (App.InputManager != null)
                App.InputManager.OnInput += InputHandler;
        }

        private void OnDisable()
        {
            if (App.InputManager != null)
                App.InputManager.OnInput -= InputHandler;
        }

        public void Setup(DailyEvent ev, Action onClose)
        {
            Show(ev, onClose, false);
        }

        public void SetupFromMuxy(DailyEvent ev, Action onClose)
        {
            Show(ev, onClose, true);
        }

        /// <summary>
        /// Shows the last event again a frame later, so the input that closed what covered it
        /// does not close it too.
        /// </summary>
        public IEnumerator ReOpenPreviousSetup()
        {
            yield return null;

            if (currentEvent != null)
                Show(currentEvent, onClose, fromMuxy);
        }

        private void Show(DailyEvent ev, Action onClose, bool fromMuxy)
        {
            currentEvent = ev;
            this.onClose = onClose;
            this.fromMuxy = fromMuxy;
            closing = false;

            titleText.text = LocalizationManager.RealtimeTextLocalization(ev.Name);
            descriptionText.text = LocalizationManager.RealtimeTextLocalization(ev.Description);
            muxyLabel.SetActive(fromMuxy);

            SceneController scene = App.GameManager.CurrentSceneController;
            if (!gameObject.activeSelf && scene != null)
            {
                wasInputBlocked = scene.BlockInput;
                scene.BlockInput = true;
            }

            App.AudioManager.PlaySfx("window pop up");
            gameObject.SetActive(true);
            App.InputManager.StoreSelection(continueButton.gameObject);
        }

        public void Close()
        {
            if (closing || !gameObject.activeSelf)
                return;

            closing = true;
            StartCoroutine(CloseAtEndOfFrame());
        }

        /// <summary>
        /// Waiting for the end of the frame keeps the Enter that closed the pop-up from reaching
        /// the scene as well.
        /// </summary>
        private IEnumerator CloseAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();

            App.InputManager.ClearSelection();
            gameObject.SetActive(false);
            closing = false;

            SceneController scene = App.GameManager.CurrentSceneController;
            if (scene != null)
                scene.BlockInput = wasInputBlocked;

            Action callback = onClose;
            onClose = null;
            callback?.Invoke();
        }

        private void InputHandler(Key key)
        {
            // An alert or a tutorial on top takes the keys.
            if (App.IsAlertOrTutorialOpen)
                return;

            if (key == Key.Enter || key == Key.Escape)
                Close();
        }
    }
}
