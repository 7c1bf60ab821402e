using System;
using System.Linq;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Opens the tutorial pop-up for a tutorial type with that type's step.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        [SerializeField] private TutorialUI tutorialUI;
        [SerializeField] private TutorialStep[] tutorialSteps = new TutorialStep[0];

        /// <summary>Invoked once when the open tutorial is dismissed, then cleared.</summary>
        public Action OnTutorialFinished;

        /// <summary>
        /// Whether the scene's input was already blocked when the tutorial opened; it then stays
        /// blocked after the tutorial closes.
        /// </summary>
        public bool isInputBlockedFromStart;

        public bool IsOpen { get; private set; }

        public void SetStatus(bool open)
        {
            IsOpen = open;
        }

        private TutorialStep GetStep(TutorialType type)
        {
            return tutorialSteps.FirstOrDefault(step => step != null && step.TutorialType == type);
        }

        /// <summary>
        /// button is selected again when the tutorial is dismissed (else the last stored selection);
        /// nextAction runs after dismissal; with disableTutorial false the pop-up stays open.
        /// </summary>
        public void ShowTutorial(TutorialType type, GameObject button = null, Action nextAction = null, bool disableTutorial = true)
        {
            SceneController scene = App.GameManager != null ? App.GameManager.CurrentSceneController : null;
            if (scene == null)
            {
                Debug.LogWarning("No scene to show the " + type + " tutorial in.");
                return;
            }

            isInputBlockedFromStart = scene.BlockInput;
            tutorialUI.Setup(GetStep(type), button, nextAction, disableTutorial);
        }
    }
}
