using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// Shows a story dialogue one step at a time. Enter (or the continue button) goes on to the next
    /// step; going on from the last step ends the dialogue and runs its callback.
    /// </summary>
    public class StoryDialogueUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text speakerText;
        [SerializeField] private TMP_Text dialogueText;
        [SerializeField] private Image portraitImage;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Animator portraitAnimator;
        [SerializeField] private Button continueButton;

        private StoryDialogueSO dialogue;
        private Action onFinished;
        private bool hideOnFinish;
        private int stepIndex;
        private int shownFrame;

        public bool IsPlaying => dialogue != null;

        private void Awake()
        {
            if (continueButton != null)
                continueButton.onClick.AddListener(Continue);
        }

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

        /// <summary>
        /// Plays the dialogue from its first step; onFinished runs after the last one, once the UI
        /// has been hidden when hideOnFinish is set.
        /// </summary>
        public void PlayDialogue(StoryDialogueSO dialogue, Action onFinished, bool hideOnFinish)
        {
            gameObject.SetActive(true);

            this.dialogue = dialogue;
            this.onFinished = onFinished;
            this.hideOnFinish = hideOnFinish;
            stepIndex = -1;

            ShowNextStep();
        }

        public void Continue()
        {
            // The key press that started the dialogue does not skip its first line.
            if (!IsPlaying || Time.frameCount == shownFrame)
                return;

            App.AudioManager.PlaySfx("UI-enter confirm");
            ShowNextStep();
        }

        private void InputHandler(Key key)
        {
            if (key != Key.Enter || PauseGame.IsGamePaused())
                return;
            // An alert or a tutorial on top takes the keys.
            if (App.IsAlertOrTutorialOpen)
                return;

            Continue();
        }

        private void ShowNextStep()
        {
            stepIndex++;
            shownFrame = Time.frameCount;

            if (dialogue.Steps == null || stepIndex >= dialogue.Steps.Count)
            {
                Finish();
                return;
            }

            StoryDialogueStep step = dialogue.Steps[stepIndex];
            speakerText.text = step.speaker;
            dialogueText.text = step.text;

            if (portraitImage != null && step.portrait != null)
                portraitImage.sprite = step.portrait;
            if (backgroundImage != null && step.background != null)
                backgroundImage.sprite = step.background;
            if (portraitAnimator != null && !string.IsNullOrEmpty(step.animation))
                portraitAnimator.Play(step.animation);
            if (!string.IsNullOrEmpty(step.sound))
                App.AudioManager.PlaySfx(step.sound);
        }

        private void Finish()
        {
            Action callback = onFinished;
            dialogue = null;
            onFinished = null;

            if (hideOnFinish)
                gameObject.SetActive(false);

            callback?.Invoke();
        }
    }
}
