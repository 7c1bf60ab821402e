/*
 * Fills the pre-fight card from a FightSceneController and waits for the player to begin. Show
 * stores the begin callback and resets begun, so each Show can start the fight once. Begin plays a
 * confirm sound and runs the callback. Enter reaches Begin only when the game is not paused and no
 * tutorial is open. RingFigures formats a boxer's ring model for the log line.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

namespace jalnenia
{
    /// <summary>
    /// The card before the fight: the event, the player's boxer with his attributes and the
    /// opponent, whose attributes are known only through a hired, working secretary's scouting.
    /// Enter or the Begin button starts the fight.
    /// </summary>
    public class PreMatchUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text playerNameText;
        [SerializeField] private TMP_Text playerStatsText;
        [SerializeField] private TMP_Text opponentNameText;
        [SerializeField] private TMP_Text opponentStatsText;

        /// <summary>
        /// Never cleared after use; begun alone stops a second start.
        /// </summary>
        private Action onBegin;
        private bool begun;

        public void Show(FightSceneController controller, Action onBegin)
        {
            this.onBegin = onBegin;
            begun = false;

            Boxer player = controller.BoxerPlayer;
            Boxer opponent = controller.BoxerOpponent;
            FightManager manager = controller.FightManager;

            titleText.text = controller.GetFightTypeName() +
                             (manager != null && manager.IsCompetition ? $" - stage {manager.CurrentStage + 1} of {manager.StagesCount}" : "");
            playerNameText.text = $"{player.GetFullName()} ({player.GetBoxerRank()})";
            playerStatsText.text = Secretary.StatsLine(player);
            opponentNameText.text = $"{opponent.GetFullName()} ({opponent.GetBoxerRank()})";

            Secretary secretary = GameData.GetSecretary();
            // Opponent stats need a secretary who exists and is hired and working; otherwise a
            // fixed notice is shown.
            opponentStatsText.text = secretary != null && secretary.IsHiredAndWorking
                ? $"{secretary.GetFullName()}: {Secretary.RevealStats(opponent)}"
                : "Unknown - a secretary would scout the opponent.";

            gameObject.SetActive(true);
            Debug.Log($"Pre-match: {titleText.text} - {playerNameText.text} [{RingFigures(controller.PlayerController)}] vs " +
                      $"{opponentNameText.text} [{RingFigures(controller.OpponentController)}]. Press Enter to begin.");
        }

        /// <summary>What the boxer's attributes make of him in the ring (FightBoxerModel).</summary>
        public static string RingFigures(FightBoxerController boxer)
        {
            FightBoxerModel model = boxer.Model;
            // Chances are stored as fractions and printed as whole percentages, so 0.25 shows as
            // 25%. Stamina shows current over maximum.
            return $"HP {model.Hp:0}, stamina {boxer.CurST:0}/{model.Stamina:0}, damage {model.BaseDamage:0.0}, crit {model.CriticalChance * 100:0}%, " +
                   $"accuracy {model.HitAccuracy * 100:0}%, dodge {model.Dodging * 100:0}%, block {model.BlockChance * 100:0}%, punch every {model.PunchInterval:0.0}s";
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
            if (key != Key.Enter || PauseGame.IsGamePaused()) return;
            if (App.TutorialManager != null && App.TutorialManager.IsOpen) return;
            Begin();
        }

        /// <summary>The Begin button; starts the fight once.</summary>
        public void Begin()
        {
            // begun is set before the callback, so a Begin triggered from inside it is ignored.
            if (begun || onBegin == null) return;
            begun = true;
            App.AudioManager.PlaySfx("UI-enter confirm");
            onBegin();
        }
    }
}
