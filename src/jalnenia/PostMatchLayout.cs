using TMPro;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The after-match panel beside the match result: what the fight brought the boxer (purse,
    /// reputation, energy, stress, promotion). FightResultsController fills it.
    /// </summary>
    public class PostMatchLayout : LayoutController
    {
        [SerializeField] private TMP_Text rewardsText;

        public FightResultsController.MatchSummary Summary { get; private set; }

        public void SetSummary(FightResultsController.MatchSummary summary)
        {
            Summary = summary;
            rewardsText.text = $"Prize: ${summary.Prize}\n" +
                               $"Reputation: {summary.Reputation:+0;-0;0}\n" +
                               $"Energy: {summary.Energy}\n" +
                               $"Stress: +{summary.Stress}" +
                               (summary.Promoted ? "\nPromoted to the next tier!" : "");
            gameObject.SetActive(true);
        }
    }
}
