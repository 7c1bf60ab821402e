/*
 * Shows a tournament's knockout table between the player's fights, reading the bracket from a
 * FightManager and calling back into a FightSceneController. SetupCompetition must run first: it
 * stores the manager that ShowStageResults reads, writes the entrant list and hides the table.
 * ShowStageResults rewrites the text with the latest stage, stores a callback and starts a reveal
 * countdown. Update counts that down in unscaled time and then asks the controller to make the
 * table interactable. Continue runs the stored callback at most once per ShowStageResults.
 */
using System;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// A tournament's knockout table: the bracket, and after each of the player's fights the
    /// stage's results. Continue (Enter or the button) becomes available a moment after the
    /// results appear.
    /// </summary>
    public class KnockoutUI : MonoBehaviour
    {
        [SerializeField] private GameObject table;
        [SerializeField] private TMP_Text tableText;
        [SerializeField] private Button continueButton;
        /// <summary>
        /// Seconds of real time after the results appear before Update asks the controller to
        /// enable Continue.
        /// </summary>
        [SerializeField] private float revealTime = 1f;

        private FightSceneController controller;
        private FightManager manager;
        /// <summary>
        /// Set by ShowStageResults and cleared by Continue; while it is null, Update and Continue
        /// do nothing.
        /// </summary>
        private Action onFinished;
        private bool interactable;
        /// <summary>
        /// Remaining reveal time, reset to revealTime by each ShowStageResults.
        /// </summary>
        private float revealLeft;

        public void SetupCompetition(FightSceneController controller, FightManager manager)
        {
            this.controller = controller;
            this.manager = manager;
            // Placeholder text only; ShowStageResults replaces it after the first stage.
            tableText.text = "Entrants:\n" + string.Join("\n", manager.Entrants.Select(b => $"{b.GetFullName()} ({b.GetBoxerRank()})"));
            MakeUninteractable();
            HideTable();
        }

        public void HideTable()
        {
            table.SetActive(false);
        }

        public void MakeInteractable()
        {
            interactable = true;
            continueButton.interactable = true;
        }

        public void MakeUninteractable()
        {
            interactable = false;
            continueButton.interactable = false;
        }

        public void ShowStageResults(Action onFinished, FightSceneController controller)
        {
            this.controller = controller;
            this.onFinished = onFinished;

            var sb = new StringBuilder();
            // The stage number is the count of recorded result lists, and the latest list sits at
            // index stage - 1. After two stages the count is 2, so index 1 is read. At least one
            // stage must be recorded before this is called.
            int stage = manager.StageResults.Count;
            sb.Append($"Stage {stage} of {manager.StagesCount} results:").AppendLine();
            foreach (var match in manager.StageResults[stage - 1])
            {
                // The loser is whichever side of the match is not the winner.
                Boxer loser = match.Winner == match.First ? match.Second : match.First;
                sb.Append($"{match.Winner.GetFullName()} beat {loser.GetFullName()}").AppendLine();
            }

            // The player's next opponent is taken from Entrants[1], so the player goes on only
            // when at index 0 with someone left. With [player, X] this prints the next bout, with
            // [X] alone it names X champion, and otherwise the player is out.
            bool playerGoesOn = manager.Entrants.Count > 1 && manager.Entrants[0] == controller.BoxerPlayer;
            if (playerGoesOn)
                sb.Append($"Next: {controller.BoxerPlayer.GetFullName()} vs {manager.Entrants[1].GetFullName()}");
            else if (manager.Entrants.Count == 1)
                sb.Append($"Champion: {manager.Entrants[0].GetFullName()}");
            else
                sb.Append($"{controller.BoxerPlayer.GetFullName()} is out of the tournament.");
            tableText.text = sb.ToString();

            gameObject.SetActive(true);
            table.SetActive(true);
            // The table starts locked; the countdown below unlocks it.
            controller.MakeTableUninteractable();
            revealLeft = revealTime;
            Debug.Log(tableText.text);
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

        private void Update()
        {
            // Nothing to count when no results are pending, Continue is already enabled, or the
            // table is hidden.
            if (onFinished == null || interactable || !table.activeSelf) return;
            // Unscaled time keeps the countdown running while Time.timeScale is 0.
            if ((revealLeft -= Time.unscaledDeltaTime) <= 0)
                controller.MakeTableInteractable();
        }

        private void InputHandler(Key key)
        {
            // Enter is ignored while the pause menu is open.
            if (key == Key.Enter && !PauseGame.IsGamePaused())
                Continue();
        }

        /// <summary>The Continue button: closes the stage results and goes on.</summary>
        public void Continue()
        {
            if (!interactable || onFinished == null) return;
            // The callback is cleared before it runs, so a second Enter or click cannot repeat it.
            // The callback may also call ShowStageResults to store a new one.
            Action callback = onFinished;
            onFinished = null;
            controller.MakeTableUninteractable();
            controller.HideKnockoutTable();
            App.AudioManager.PlaySfx("UI-enter confirm");
            callback();
        }
    }
}
