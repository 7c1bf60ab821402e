/*
 * Queues trinkets and shows them one at a time, blocking the current scene's input while any
 * trinket is on screen. Enqueue drops a trinket that is already shown or waiting. The first
 * trinket into an idle prompt records the scene's BlockInput, sets it, plays a sound and shows the
 * trinket. Close defers to the end of the frame: if more trinkets wait, the next one is shown
 * without hiding. Otherwise the prompt saves, hides, restores BlockInput and runs onClosePrompt
 * once.
 */
namespace jalnenia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using TMPro;
    using UnityEngine;
    using UnityEngine.InputSystem;
    using UnityEngine.UI;

    /// <summary>
    /// Presents trinkets the agency received, one at a time: each trinket handed in is queued and
    /// marked presented when it is shown. Enter, Escape or the button shows the next one; after
    /// the last, the prompt closes and onClosePrompt runs once. A trinket the audience voted for
    /// (a poll) says so and opens the prompt by itself.
    /// </summary>
    public class NewTrinketPromptUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text descriptionText;
        [SerializeField] private GameObject pollLabel;
        [SerializeField] private Button continueButton;

        public Action onClosePrompt;

        /// <summary>
        /// Waiting trinkets in arrival order, each with whether it came from a poll; the one on
        /// screen is held in current instead.
        /// </summary>
        private readonly Queue<(Trinket trinket, bool fromPoll)> pending = new Queue<(Trinket, bool)>();
        /// <summary>
        /// The trinket on screen, or null when idle; Enqueue only starts showing when this is null.
        /// </summary>
        private Trinket current;
        /// <summary>
        /// The scene's BlockInput value from before the first queued trinket, put back after the
        /// last one closes.
        /// </summary>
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

        public void UpdateTrinket(Trinket trinket)
        {
            Enqueue(trinket, false);
        }

        public void UpdateTrinketFromPoll(Trinket trinket)
        {
            Enqueue(trinket, true);
            // Only the poll variant activates the object itself; UpdateTrinket leaves that to the
            // caller.
            gameObject.SetActive(true);
        }

        private void Enqueue(Trinket trinket, bool fromPoll)
        {
            // Duplicates are compared by reference, so handing in the trinket on screen, or one
            // already waiting, does nothing.
            if (trinket == current || pending.Any(p => p.trinket == trinket))
                return;

            pending.Enqueue((trinket, fromPoll));

            // When a trinket is already showing, the new one just waits for Close to reach it.
            if (current == null)
            {
                SceneController scene = App.GameManager.CurrentSceneController;
                if (scene != null)
                {
                    wasInputBlocked = scene.BlockInput;
                    scene.BlockInput = true;
                }

                App.AudioManager.PlaySfx("window pop up");
                ShowNext();
            }
        }

        private void ShowNext()
        {
            (Trinket trinket, bool fromPoll) = pending.Dequeue();
            current = trinket;
            // Marked when shown, not when closed; the save happens after the whole queue closes.
            current.wasPresented = true;
            closing = false;

            titleText.text = LocalizationManager.RealtimeTextLocalization(fromPoll ? "Your audience sent a trinket!" : "New Trinket!");

            // Without localized text, the raw Name is shown with an empty description.
            if (TrinketTextSO.TryGetText(trinket, out string displayName, out string description, out string effect, out _))
            {
                nameText.text = displayName;
                descriptionText.text = description + "\n" + effect;
            }
            else
            {
                nameText.text = trinket.Name;
                descriptionText.text = "";
            }

            pollLabel.SetActive(fromPoll);
            App.InputManager.StoreSelection(continueButton.gameObject);
        }

        public void Close()
        {
            // Close is ignored while a close is pending or nothing is shown.
            if (closing || current == null)
                return;

            closing = true;
            StartCoroutine(CloseAtEndOfFrame());
        }

        private IEnumerator CloseAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();

            // ShowNext resets closing, so the next trinket can be closed in turn.
            if (pending.Count > 0)
            {
                ShowNext();
                yield break;
            }

            current = null;
            closing = false;
            // Saved once for the whole queue, persisting every wasPresented flag set while it
            // showed.
            GameData.Save();

            App.InputManager.ClearSelection();
            gameObject.SetActive(false);

            SceneController scene = App.GameManager.CurrentSceneController;
            // Restores the value recorded when this queue started.
            if (scene != null)
                scene.BlockInput = wasInputBlocked;

            // Copied and cleared before the call, so the callback runs once and may set a new one.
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
