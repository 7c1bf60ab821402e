/*
 * Writes the judges' rounds and totals from the controller's FightJudges, then waits for Enter or
 * a timer. Display stores the callback and resets timeLeft before activating the object. Update
 * counts down in unscaled time, and Close hides the object and runs the callback once, whichever
 * comes first.
 */
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

namespace jalnenia
{
    /// <summary>
    /// The judges' scorecard after a match that went the distance: every round's points, the
    /// totals and the decision. It closes on Enter or after displayTime (real time).
    /// </summary>
    public class RoundListUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text roundsText;
        [SerializeField] private TMP_Text totalText;
        [SerializeField] private float displayTime = 6f;

        private Action onFinished;
        private float timeLeft;

        public void Display(FightSceneController controller, Action onFinished)
        {
            this.onFinished = onFinished;
            FightJudges judges = controller.FightJudges;

            var sb = new StringBuilder();
            // One line per round, numbered from 1, for example "Round 1: 10 - 9", with the
            // player's points first.
            for (int i = 0; i < judges.Rounds.Count; i++)
                sb.Append(LocalizationManager.RealtimeTextLocalization("Round")).Append(' ').Append(i + 1).Append(": ")
                  .Append(judges.Rounds[i].Player).Append(" - ").Append(judges.Rounds[i].Opponent).AppendLine();
            roundsText.text = sb.ToString();

            string decision;
            // The result is from the player's side: Winner names the player, Loser the opponent,
            // and any other value is shown as a draw.
            switch (judges.GetFightResultFromScores)
            {
                case FightResult.Winner: decision = $"{controller.BoxerPlayer.GetFullName()} wins"; break;
                case FightResult.Loser: decision = $"{controller.BoxerOpponent.GetFullName()} wins"; break;
                default: decision = "Draw"; break;
            }
            totalText.text = $"{controller.BoxerPlayer.GetFullName()} {judges.PlayerTotal} - {judges.OpponentTotal} {controller.BoxerOpponent.GetFullName()}: {decision}";

            timeLeft = displayTime;
            gameObject.SetActive(true);
            Debug.Log($"Scorecards: {totalText.text}");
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

        private void InputHandler(Key key)
        {
            if (key == Key.Enter && !PauseGame.IsGamePaused())
                Close();
        }

        private void Update()
        {
            // Unscaled time keeps counting while the game is paused, even though Enter is ignored
            // then.
            if ((timeLeft -= Time.unscaledDeltaTime) <= 0)
                Close();
        }

        private void Close()
        {
            // A null callback means the card already closed, so a later Enter or timer tick does
            // nothing.
            if (onFinished == null) return;
            Action callback = onFinished;
            // Cleared before hiding and calling, so the callback may call Display again.
            onFinished = null;
            gameObject.SetActive(false);
            callback();
        }
    }
}
