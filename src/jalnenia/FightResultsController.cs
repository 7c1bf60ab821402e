/*
 * DoResults reads the finished match from the FightSceneController and computes a MatchSummary
 * with the static formulas. It applies money, reputation, energy and stress to the player only,
 * and promotes the player after a champion fight win. It records the last match and fight date on
 * both boxers, hands the summary to PostMatch and saves the game. Each call credits money and
 * changes stats again, so it must run once per match, before OnCloseMatchResults leaves the fight.
 */
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Settles a finished match for the career: purse, reputation, energy and stress, the
    /// boxers' last match and fight date, and a promotion for beating a champion.
    /// </summary>
    public class FightResultsController
    {
        public struct MatchSummary
        {
            public FightResult Result;
            public bool ByKnockout;
            public int Prize;
            public float Reputation;
            public int Energy;
            public int Stress;
            public bool Promoted;
        }

        private readonly FightSceneController controller;

        public MatchSummary Summary { get; private set; }

        public FightResultsController(FightSceneController controller)
        {
            this.controller = controller;
        }

        public void DoResults()
        {
            Boxer player = controller.BoxerPlayer;
            Boxer opponent = controller.BoxerOpponent;
            FightType fightType = controller.CurrentFightType;
            FightResult result = controller.GetFightResult;
            // It counts as a knockout when either side's HP is at or below 0, whoever fell;
            // otherwise the match went to a decision.
            bool byKnockout = controller.PlayerController.CurHP <= 0 || controller.OpponentController.CurHP <= 0;
            // True only for a win in the last stage of a competition, which triples the purse and
            // adds 10 reputation.
            bool finalWin = result == FightResult.Winner && controller.FightManager.IsCompetition && controller.FightManager.IsCompetitionLastStage;

            // The cost is positive, so it is negated here and AddEnergy then lowers energy.
            var summary = new MatchSummary
            {
                Result = result,
                ByKnockout = byKnockout,
                Prize = GetPrize(fightType, opponent.GetBoxerRank(), result, finalWin),
                Reputation = GetReputationChange(player.GetBoxerRank(), opponent.GetBoxerRank(), result, byKnockout, finalWin),
                Energy = -GetEnergyCost(controller.PlayerController.RoundsBoxed, result, byKnockout),
                Stress = GetStressGain(result, byKnockout)
            };

            // A zero prize, such as for a None result or an unknown fight type, skips crediting.
            if (summary.Prize > 0)
                App.GameManager.CreditMoney(summary.Prize);
            // The opponent's reputation, energy and stress are left as they were.
            player.AddReputation(summary.Reputation);
            player.AddEnergy(summary.Energy);
            player.AddStress(summary.Stress);

            // Beating a champion takes the boxer up to the champion's tier.
            if (fightType == FightType.ChampionFight && result == FightResult.Winner && player.GetBoxerRank() < BoxerTier.WorldClass)
            {
                // Adds one to the tier's underlying enum value.
                player.SetBoxerRank(player.GetBoxerRank() + 1);
                summary.Promoted = true;
            }

            LocalDate today = GameData.GetCurrentDate();
            player.SetLastMatchResults(fightType, result);
            player.SetLastFightDate(today);
            // The opponent gets the mirrored result, while Draw and None stay as they are.
            opponent.SetLastMatchResults(fightType, Opposite(result));
            opponent.SetLastFightDate(today);

            Summary = summary;
            controller.PostMatch.SetSummary(summary);

            Debug.Log($"Results: {player.GetFullName()} {DescribeResult(result, byKnockout)} vs {opponent.GetFullName()} - " +
                      $"prize ${summary.Prize}, reputation {summary.Reputation:+0;-0;0}, energy {summary.Energy}, stress +{summary.Stress}" +
                      (summary.Promoted ? $", promoted to {player.GetBoxerRank()}" : ""));

            // Saved only after every change above, so the stored game holds the complete outcome.
            GameData.Save();
        }

        public void OnCloseMatchResults()
        {
            controller.OnExitFight();
        }

        public static string DescribeResult(FightResult result, bool byKnockout)
        {
            switch (result)
            {
                case FightResult.Winner: return byKnockout ? "won by KO" : "won by decision";
                case FightResult.Loser: return byKnockout ? "lost by KO" : "lost by decision";
                case FightResult.Draw: return "drew";
                default: return "no result";
            }
        }

        private static FightResult Opposite(FightResult result)
        {
            switch (result)
            {
                case FightResult.Winner: return FightResult.Loser;
                case FightResult.Loser: return FightResult.Winner;
                default: return result;
            }
        }

        /// <summary>
        /// The purse grows with the opponent's tier; the loser takes a fifth of it, a draw half,
        /// and a tournament's winner three times a stage's purse.
        /// </summary>
        public static int GetPrize(FightType fightType, BoxerTier opponentTier, FightResult result, bool competitionWon)
        {
            // For example, a LocalMatch against tier value 2 is 250 * 3 = 750: a win pays 750, a
            // final win 2250, a draw 375 and a loss 150, with integer division rounding down.
            int purse = BasePurse(fightType) * (1 + (int)opponentTier);
            switch (result)
            {
                case FightResult.Winner: return competitionWon ? purse * 3 : purse;
                case FightResult.Draw: return purse / 2;
                case FightResult.Loser: return purse / 5;
                default: return 0;
            }
        }

        private static int BasePurse(FightType fightType)
        {
            switch (fightType)
            {
                case FightType.Exhibition:
                case FightType.TwitchExhibition: return 100;
                case FightType.LocalMatch: return 250;
                case FightType.WeeklyTournament: return 150;
                case FightType.ChallengerTournament: return 200;
                case FightType.Qualifier: return 250;
                case FightType.Championship: return 400;
                case FightType.NamedTournament: return 300;
                case FightType.ChampionFight: return 600;
                // Unknown fight types pay nothing.
                default: return 0;
            }
        }

        /// <summary>
        /// A win is worth more against a higher tier and by KO; a loss by KO costs more.
        /// </summary>
        public static float GetReputationChange(BoxerTier playerTier, BoxerTier opponentTier, FightResult result, bool byKnockout, bool competitionWon)
        {
            switch (result)
            {
                case FightResult.Winner:
                    // For example, a player of tier value 1 who beats tier value 3 by KO gets 5 *
                    // 3 + 2 = 17, or 27 in a final; a lower-tier opponent counts as 0 tiers above,
                    // giving 5.
                    int tiersAbove = Mathf.Max(0, (int)opponentTier - (int)playerTier);
                    return 5f * (1 + tiersAbove) + (byKnockout ? 2f : 0f) + (competitionWon ? 10f : 0f);
                case FightResult.Draw:
                    return 1f;
                case FightResult.Loser:
                    return byKnockout ? -5f : -3f;
                default:
                    return 0f;
            }
        }

        public static int GetEnergyCost(int roundsBoxed, FightResult result, bool byKnockout)
        {
            // For example, 4 rounds lost by KO cost 10 + 8 + 10 = 28, while a win by KO in 4
            // rounds costs 18.
            return 10 + 2 * roundsBoxed + (result == FightResult.Loser && byKnockout ? 10 : 0);
        }

        public static int GetStressGain(FightResult result, bool byKnockout)
        {
            switch (result)
            {
                case FightResult.Winner: return 5;
                case FightResult.Draw: return 8;
                // Loser and None both fall here: 17 by KO and 12 otherwise.
                default: return byKnockout ? 17 : 12;
            }
        }
    }
}
