using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Makes the opponents of today's fight. A single fight has one stage; a tournament is a
    /// knockout bracket of 2^COMPETITION_STAGES boxers where the player meets the winner of the
    /// neighbouring pair at each stage, and the other pairs are settled from their stats.
    /// </summary>
    public class FightManager
    {
        public const int COMPETITION_STAGES = 4;

        public struct StageMatch
        {
            public Boxer First;
            public Boxer Second;
            public Boxer Winner;
        }

        private readonly FightSceneController controller;
        private readonly List<Boxer> entrants = new List<Boxer>();
        private readonly List<List<StageMatch>> stageResults = new List<List<StageMatch>>();
        private Boxer opponent;

        public int CurrentStage { get; private set; }
        public int StagesCount { get; private set; } = 1;
        public bool IsCompetition => StagesCount > 1;
        public bool IsCompetitionLastStage => CurrentStage >= StagesCount - 1;
        /// <summary>The boxers still in the bracket, paired in order (0 with 1, 2 with 3, ...); the player is first.</summary>
        public IReadOnlyList<Boxer> Entrants => entrants;
        public IReadOnlyList<List<StageMatch>> StageResults => stageResults;

        public FightManager(FightSceneController controller)
        {
            this.controller = controller;
        }

        public void SetupFight(CalendarEvent fightEvent)
        {
            // A story reset replays the same fight, against the same opponent.
            if (controller.IsResetFight && opponent != null)
            {
                controller.PrepareFight(opponent);
                return;
            }

            Boxer player = controller.BoxerPlayer;
            FightType fightType = fightEvent.fight.fightType;
            BoxerTier tier = GetOpponentTier(fightType, player);
            if (controller.IsNerfingOpponent && tier > BoxerTier.Amateur)
                tier--;

            CurrentStage = 0;
            stageResults.Clear();
            entrants.Clear();
            StagesCount = IsCompetitionType(fightType) ? COMPETITION_STAGES : 1;

            if (IsCompetition)
            {
                entrants.Add(player);
                for (int i = 1; i < 1 << StagesCount; i++)
                    entrants.Add(GenerateOpponent(tier, ""));
                opponent = entrants[1];
                controller.PrepareCompetition(this);
            }
            else if (fightType == FightType.TwitchExhibition)
            {
                // The viewer who redeemed "Play As Opponent" lends the opponent their name.
                string viewer = App.MuxyManager.TwitchOpponents?.FirstOrDefault() ?? "";
                opponent = GenerateOpponent(tier, viewer);
                App.MuxyManager.TwitchFight(true);
            }
            else
            {
                opponent = GenerateOpponent(tier, "");
            }

            Debug.Log($"Fight: {controller.GetFightTypeName()} - {player.GetFullName()} ({player.GetBoxerRank()}) vs {opponent.GetFullName()} ({opponent.GetBoxerRank()})" +
                      (IsCompetition ? $", stage 1 of {StagesCount}" : ""));
            controller.PrepareFight(opponent);
        }

        public static bool IsCompetitionType(FightType fightType)
        {
            switch (fightType)
            {
                case FightType.WeeklyTournament:
                case FightType.ChallengerTournament:
                case FightType.Qualifier:
                case FightType.Championship:
                case FightType.NamedTournament:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Fights at the boxer's own tier, except a champion fight (the tier above) and a named
        /// tournament (its own enemy tier).
        /// </summary>
        public static BoxerTier GetOpponentTier(FightType fightType, Boxer player)
        {
            BoxerTier rank = player.GetBoxerRank();
            switch (fightType)
            {
                case FightType.ChampionFight:
                    return rank < BoxerTier.WorldClass ? rank + 1 : rank;
                case FightType.NamedTournament:
                    return FightSceneController.NamedTournament.EnemyTier(player);
                default:
                    return rank;
            }
        }

        private static Boxer GenerateOpponent(BoxerTier tier, string firstName)
        {
            return App.BoxersManager.GenerateBoxer(tier, firstName, "", true, false, false, false);
        }

        /// <summary>
        /// Settles the stage: the player's pair from the fight's result, the others from their
        /// stats; the winners make the next stage's bracket.
        /// </summary>
        public void ProcessStageResults()
        {
            Boxer player = controller.BoxerPlayer;
            var matches = new List<StageMatch>();
            var winners = new List<Boxer>();

            for (int i = 0; i + 1 < entrants.Count; i += 2)
            {
                Boxer first = entrants[i];
                Boxer second = entrants[i + 1];
                Boxer winner;
                if (first == player || second == player)
                {
                    Boxer other = first == player ? second : first;
                    winner = controller.GetFightResult == FightResult.Winner ? player : other;
                }
                else
                {
                    winner = SimulateMatch(first, second);
                }

                matches.Add(new StageMatch { First = first, Second = second, Winner = winner });
                winners.Add(winner);
            }

            stageResults.Add(matches);
            entrants.Clear();
            entrants.AddRange(winners);
        }

        /// <summary>
        /// The better boxer on the seven attributes is favoured in proportion to the totals.
        /// </summary>
        public static Boxer SimulateMatch(Boxer first, Boxer second)
        {
            float a = Overall(first), b = Overall(second);
            float chanceFirst = a + b > 0 ? a / (a + b) : 0.5f;
            return Random.value < chanceFirst ? first : second;
        }

        private static float Overall(Boxer boxer)
        {
            return boxer.GetStrength() + boxer.GetBlocking() + boxer.GetEndurance() + boxer.GetFootwork() +
                   boxer.GetAccuracy() + boxer.GetSpeed() + boxer.GetTechnique();
        }

        /// <summary>
        /// After the stage table: a player who won goes on to the next stage's fight, otherwise the
        /// fight day is over.
        /// </summary>
        public void OnFinishedStageResults()
        {
            bool playerGoesOn = IsCompetition && !IsCompetitionLastStage &&
                                controller.GetFightResult == FightResult.Winner &&
                                entrants.Count > 1 && entrants[0] == controller.BoxerPlayer;
            if (!playerGoesOn)
            {
                controller.DoCloseMatchResults();
                return;
            }

            CurrentStage++;
            opponent = entrants[1];
            controller.PlayerKnocked = false;
            controller.MinigamePlayed = false;
            controller.ResetItemRoundUsability();
            // The end of the stage paused the boxers' animations.
            controller.PlayerController.Animator.Resume();
            controller.OpponentController.Animator.Resume();
            foreach (var particle in controller.endMatchParticles)
                particle.SetActive(false);

            Debug.Log($"Fight: stage {CurrentStage + 1} of {StagesCount} - {controller.BoxerPlayer.GetFullName()} vs {opponent.GetFullName()}");
            controller.PrepareFight(opponent);
        }
    }
}
