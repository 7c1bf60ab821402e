/*
 * Shows the welcome for one new boxer and closes it at most once per opening. UpdateBoxerInfo
 * fills the texts and sprite, plays a sound and selects the continue button. Close starts a
 * coroutine that waits until the end of the frame, then marks the boxer welcomed, saves, clears
 * the selection, hides the object and runs onClosePrompt.
 */
namespace jalnenia
{
    using System;
    using System.Collections;
    using TMPro;
    using UnityEngine;
    using UnityEngine.InputSystem;
    using UnityEngine.UI;

    /// <summary>
    /// Welcomes a boxer who joined the agency: name, rank and stats. Closing it (Enter, Escape or
    /// its button) marks the boxer welcomed and saves.
    /// </summary>
    public class NewBoxerPromptUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text infoText;
        [SerializeField] private NewBoxerSpritePrompt spritePrompt;
        [SerializeField] private Button continueButton;

        /// <summary>
        /// Cleared just before it is invoked, so it runs once; the caller sets it again for each
        /// prompt.
        /// </summary>
        public Action onClosePrompt;

        private Boxer boxer;
        /// <summary>
        /// True while the close coroutine is pending, so repeated Enter presses or clicks start
        /// only one.
        /// </summary>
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

        public void UpdateBoxerInfo(Boxer boxer)
        {
            this.boxer = boxer;
            // Reset so a prompt reopened for a new boxer can be closed again.
            closing = false;

            titleText.text = LocalizationManager.RealtimeTextLocalization("Welcome to the agency!");
            infoText.text = boxer.GetFullName() + "\n" + LocalizationManager.RealtimeTextLocalization("Rank") + ": " + boxer.GetBoxerRank() + "\n" + boxer.ShowBoxerStats();
            spritePrompt.Show(boxer);

            App.AudioManager.PlaySfx("window pop up");
            App.InputManager.StoreSelection(continueButton.gameObject);
        }

        public void Close()
        {
            // Close is ignored while hidden or while a close is already pending.
            if (closing || !gameObject.activeSelf)
                return;

            closing = true;
            StartCoroutine(CloseAtEndOfFrame());
        }

        private IEnumerator CloseAtEndOfFrame()
        {
            // The close is deferred until after this frame's updates.
            yield return new WaitForEndOfFrame();

            // With no boxer shown, nothing is marked or saved.
            if (boxer != null)
            {
                boxer.SetWelcomed(true);
                GameData.Save();
            }

            App.InputManager.ClearSelection();
            gameObject.SetActive(false);
            closing = false;

            // Copied and cleared before the call, so a callback that sets a new onClosePrompt
            // keeps it.
            Action callback = onClosePrompt;
            onClosePrompt = null;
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
