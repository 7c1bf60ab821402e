/*
 * EvaluateRound must be called once per scored round, in order, with the same two controllers. It
 * keeps the previous running DamageDealt totals so it can take each round's share. Each call
 * scores the round from the performance of both boxers and appends it. The totals and the match
 * result are always recomputed from the stored rounds, so a new FightJudges is needed for each
 * match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Scores each round that ends on the clock with the ten-point must system: the better boxer
    /// of the round gets 10 and the other 9, or 8 when outdone by half or more; an even round is
    /// 10-10. The match decision is the sum of the rounds.
    /// </summary>
    public class FightJudges
    {
        public struct RoundScore
        {
            public int Player;
            public int Opponent;
            public float PlayerPerformance;
            public float OpponentPerformance;
        }

        private readonly List<RoundScore> rounds = new List<RoundScore>();
        private float playerDamageBefore;
        private float opponentDamageBefore;

        public int RoundsCount => rounds.Count;
        public IReadOnlyList<RoundScore> Rounds => rounds;
        public int PlayerTotal => rounds.Sum(r => r.Player);
        public int OpponentTotal => rounds.Sum(r => r.Opponent);

        public FightResult GetFightResultFromScores
        {
            get
            {
                // Equal totals, including the case of no rounds scored, give a draw.
                if (PlayerTotal > OpponentTotal) return FightResult.Winner;
                if (PlayerTotal < OpponentTotal) return FightResult.Loser;
                return FightResult.Draw;
            }
        }

        public void EvaluateRound(FightBoxerController player, FightBoxerController opponent)
        {
            // DamageDealt runs over the match, so the round's share is what it grew by.
            float playerDamage = player.DamageDealt - playerDamageBefore;
            float opponentDamage = opponent.DamageDealt - opponentDamageBefore;
            playerDamageBefore = player.DamageDealt;
            opponentDamageBefore = opponent.DamageDealt;

            float playerPerformance = Performance(playerDamage, player.PunchesSuccessInRound, player.EvadedInRound, player.HPLostDuringRound);
            float opponentPerformance = Performance(opponentDamage, opponent.PunchesSuccessInRound, opponent.EvadedInRound, opponent.HPLostDuringRound);

            var score = new RoundScore
            {
                Player = 10,
                Opponent = 10,
                PlayerPerformance = playerPerformance,
                OpponentPerformance = opponentPerformance
            };

            // A performance gap under 1 point counts as an even round and is scored 10-10.
            if (Mathf.Abs(playerPerformance - opponentPerformance) >= 1f)
            {
                bool playerBetter = playerPerformance > opponentPerformance;
                float better = Mathf.Max(playerPerformance, opponentPerformance);
                float worse = Mathf.Min(playerPerformance, opponentPerformance);
                // For example, player 40 against opponent 18: 18 <= 20, so the round is 10-8; with
                // opponent 25 it would be 10-9, and a worse performance of 0 always gets 8.
                int loserPoints = worse <= better * 0.5f ? 8 : 9;
                if (playerBetter) score.Opponent = loserPoints;
                else score.Player = loserPoints;
            }

            rounds.Add(score);
            Debug.Log($"Judges: round {rounds.Count} {player.Boxer.GetFullName()} {score.Player} - {score.Opponent} {opponent.Boxer.GetFullName()} " +
                      $"(landed {player.PunchesSuccessInRound}/{opponent.PunchesSuccessInRound}, damage {playerDamage:0}/{opponentDamage:0}, " +
                      $"dodged {player.EvadedInRound}/{opponent.EvadedInRound})");
        }

        private static float Performance(float damage, int landed, int evaded, float hpLost)
        {
            // For example, damage 20, 4 landed, 3 evaded and 30 HP lost give 20 + 12 + 6 - 15 =
            // 23, and a negative sum is floored to 0.
            return Mathf.Max(0f, damage + 3f * landed + 2f * evaded - 0.5f * hpLost);
        }
    }
}
