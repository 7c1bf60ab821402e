/*
 * Steps through an OfficeDialogueSO's lines for one boxer. SetPortraits must run before
 * PlayDialogue, because ShowLine reads the stored boxer for the speaker name and the {boxer}
 * placeholder. PlayDialogue resets the index, activates the object and shows the first line, or
 * finishes at once when there are no lines. Next defers each step to the end of the frame. Finish
 * clears the dialogue and runs onFinished once, but leaves the object active.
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
    /// Plays an OfficeDialogueSO line by line: the speaker's name, the line, and the speaking
    /// side's portrait lit. Enter or the button moves on; after the last line the finished
    /// callback runs.
    /// </summary>
    public class OfficeDialogueUI : MonoBehaviour
    {
        [SerializeField] private Image boxerPortrait;
        [SerializeField] private Image managerPortrait;
        [SerializeField] private Sprite maleBoxerSprite;
        [SerializeField] private Sprite femaleBoxerSprite;
        [SerializeField] private TMP_Text speakerText;
        [SerializeField] private TMP_Text lineText;
        [SerializeField] private Button nextButton;

        /// <summary>
        /// Tint for the speaking side's portrait; the other side uses Dimmed, a 40% grey with full
        /// alpha.
        /// </summary>
        private static readonly Color Lit = Color.white;
        private static readonly Color Dimmed = new Color(.4f, .4f, .4f, 1);

        private Boxer boxer;
        private OfficeDialogueSO dialogue;
        private Action onFinished;
        /// <summary>
        /// Index into dialogue.Lines of the line on screen.
        /// </summary>
        private int lineIndex;
        /// <summary>
        /// True while a step is pending, so extra Next calls in the same frame are ignored.
        /// </summary>
        private bool advancing;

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

        public void SetPortraits(Boxer boxer)
        {
            this.boxer = boxer;
            // The portrait sprite is picked from the boxer's sex.
            boxerPortrait.sprite = boxer.GetIsFemale() ? femaleBoxerSprite : maleBoxerSprite;
        }

        public void PlayDialogue(OfficeDialogueSO scene, Action onFinished)
        {
            dialogue = scene;
            this.onFinished = onFinished;
            lineIndex = 0;
            advancing = false;

            gameObject.SetActive(true);

            // An empty dialogue runs onFinished inside this call and never stores the button
            // selection.
            if (dialogue.Lines.Length == 0)
            {
                Finish();
                return;
            }

            ShowLine();
            App.InputManager.StoreSelection(nextButton.gameObject);
        }

        private void ShowLine()
        {
            OfficeDialogueSO.Line line = dialogue.Lines[lineIndex];
            // Without a manager or its name, the speaker falls back to the localized "You".
            string managerName = GameData.GetManager()?.name;

            speakerText.text = line.boxerSpeaks ? boxer.GetFullName() : (string.IsNullOrEmpty(managerName) ? LocalizationManager.RealtimeTextLocalization("You") : managerName);
            // The line is localized first, then {boxer} is replaced with the boxer's short name,
            // not the full name.
            lineText.text = LocalizationManager.RealtimeTextLocalization(line.text).Replace("{boxer}", boxer.GetName());
            boxerPortrait.color = line.boxerSpeaks ? Lit : Dimmed;
            managerPortrait.color = line.boxerSpeaks ? Dimmed : Lit;
        }

        public void Next()
        {
            // After Finish, dialogue is null, so Next does nothing until the next PlayDialogue.
            if (advancing || dialogue == null)
                return;

            advancing = true;
            StartCoroutine(NextAtEndOfFrame());
        }

        /// <summary>
        /// Moving on at the end of the frame keeps the Enter that ends the scene from reaching the
        /// office too.
        /// </summary>
        private IEnumerator NextAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            // Cleared before stepping, so the next Enter can advance again.
            advancing = false;

            lineIndex++;
            if (lineIndex < dialogue.Lines.Length)
                ShowLine();
            else
                Finish();
        }

        private void Finish()
        {
            // Clearing the dialogue first makes any Next arriving during the callback a no-op.
            dialogue = null;
            // Copied and cleared before the call, so a callback that starts another dialogue keeps
            // its new callback.
            Action callback = onFinished;
            onFinished = null;
            callback?.Invoke();
        }

        private void InputHandler(Key key)
        {
            // An alert or a tutorial on top takes the keys.
            if (App.IsAlertOrTutorialOpen)
                return;

            if (key == Key.Enter)
                Next();
        }
    }
}
