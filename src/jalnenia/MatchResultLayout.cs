using TMPro;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The match result screen: who won and how, the judges' totals after a decision, and each
    /// boxer's punches. Enter or Continue closes it (through the scene's CloseMatchResults), along
    /// with the post-match panel beside it.
    /// </summary>
    public class MatchResultLayout : LayoutController
    {
        [SerializeField] private TMP_Text resultText;
        [SerializeField] private TMP_Text detailsText;

        private bool showing;

        private FightSceneController FightScene => controller as FightSceneController;

        public void ShowResults()
        {
            FightSceneController scene = FightScene;
            Boxer player = scene.BoxerPlayer;
            Boxer opponent = scene.BoxerOpponent;
            bool byKnockout = scene.PlayerController.CurHP <= 0 || scene.OpponentController.CurHP <= 0;

            switch (scene.GetFightResult)
            {
                case FightResult.Winner: resultText.text = $"{player.GetFullName()} wins"; break;
                case FightResult.Loser: resultText.text = $"{opponent.GetFullName()} wins"; break;
                default: resultText.text = "Draw"; break;
            }
            resultText.text += byKnockout ? " by KO" :
                scene.FightJudges != null && scene.FightJudges.RoundsCount > 0 ? $" ({scene.FightJudges.PlayerTotal} - {scene.FightJudges.OpponentTotal})" : "";

            detailsText.text = $"{player.GetFullName()}: {Punches(scene.PlayerController)}\n" +
                               $"{opponent.GetFullName()}: {Punches(scene.OpponentController)}";

            showing = true;
            HighlightSelectable();
            Debug.Log($"Match result: {resultText.text}. Press Enter to continue.");
        }

        private static string Punches(FightBoxerController boxer)
        {
            return $"{boxer.PunchesSuccess}/{boxer.PunchesThrown} punches landed, {boxer.EvadedInMatch} dodged, {boxer.BlocksInMatch} blocked, {boxer.DamageDealt:0} damage";
        }

        /// <summary>Enter (routed by the scene) or the Continue button, while the results show.</summary>
        public override void Submit()
        {
            if (!showing || !gameObject.activeInHierarchy) return;
            showing = false;

            FightSceneController scene = FightScene;
            scene.PostMatch.gameObject.SetActive(false);
            gameObject.SetActive(false);
            scene.CloseMatchResults();
        }
    }
}
