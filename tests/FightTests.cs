using System;
using System.IO;
using System.Linq;
using jalnenia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FightTests
{
    /// <summary>
    /// A new career from the Sandbox (its Test button books an exhibition on day 1), then the Fight
    /// scene at 3x speed, with fightType booked instead when given. Returns the scene's controller.
    /// </summary>
    private static FightSceneController OpenBookedFight(FightType? fightType = null)
    {
        TestGame.Boot("Sandbox");
        // A new career with its boxers, as the bench's TestNewGame makes it (its button opens only
        // after the bench's own load).
        UnityEngine.Object.FindObjectOfType<Sandbox>().TestNewGame();
        if (fightType == null)
        {
            TestGame.Run("click Test");
        }
        else
        {
            Boxer boxer = GameData.GetOwnedBoxers()[0];
            GameData.AddCalendarEvent(new CalendarEvent(GameData.GetCurrentDate(), CalendarEventType.FightEvent, new Fight(fightType.Value, boxer.GetId())));
        }
        PlayerPrefs.SetInt(FightSpeedHandler.SPEED_PREF, 2);
        TestGame.Run("scene Fight");
        return UnityEngine.Object.FindObjectOfType<FightSceneController>();
    }

    /// <summary>Presses Enter (0.2 s apart) until the condition holds.</summary>
    private static bool EnterUntil(Func<bool> condition, int maxPresses = 3000)
    {
        for (int i = 0; i < maxPresses && !condition(); i++)
            TestGame.Run("key Enter");
        return condition();
    }

    /// <summary>Heals both boxers, so that no punch knocks one down; true, to start a condition.</summary>
    internal static bool OnTheirFeet(FightSceneController fight)
    {
        fight.PlayerController.AddHP(999);
        fight.OpponentController.AddHP(999);
        return true;
    }

    private static string Captured(Action action)
    {
        TextWriter original = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); }
        finally { Console.SetOut(original); }
        return writer.ToString();
    }

    [Fact]
    public void BookedExhibitionIsFoughtWithKeysAndSettledBackToTheOffice()
    {
        FightSceneController fight = OpenBookedFight();
        Boxer player = fight.BoxerPlayer;
        int cashBefore = GameData.GetCash();
        float energyBefore = player.GetEnergy();
        Assert.True(fight.IsPreMatchOpen);
        Assert.Contains("Exhibition", TestGame.Run("show"));

        // Both boxers are kept on their feet, so the fight goes the distance to the judges.
        string log = Captured(() => Assert.True(EnterUntil(() => OnTheirFeet(fight) && GameObject.Find("ContinueResults") != null)));

        Assert.Contains("Results: " + player.GetFullName(), log);
        FightResult result = player.GetLastMatchResults().fightResult;
        Assert.NotEqual(FightResult.None, result);
        Assert.Equal(FightType.Exhibition, player.GetLastMatchResults().fightType);
        Assert.Equal(cashBefore + FightResultsController.GetPrize(FightType.Exhibition, player.GetBoxerRank(), result, false), GameData.GetCash());
        Assert.True(player.GetEnergy() < energyBefore);

        // Each round goes to the better performance (even within a point is 10-10), and the
        // decision follows the totals.
        FightJudges judges = fight.FightJudges;
        Assert.Equal(FightSceneController.MAX_ROUNDS, judges.RoundsCount);
        foreach (FightJudges.RoundScore round in judges.Rounds)
        {
            float difference = round.PlayerPerformance - round.OpponentPerformance;
            Assert.Equal(difference > -1f, round.Player == 10);
            Assert.Equal(difference < 1f, round.Opponent == 10);
        }
        Assert.Equal(judges.GetFightResultFromScores, result);

        var calendar = GameData.GetCalendar();
        Assert.Contains(fight.FightEvent, calendar);
        Assert.True(EnterUntil(() => SceneManager.GetSceneByName("Office").isLoaded, 20));
        Assert.DoesNotContain(fight.FightEvent, calendar);
        Assert.Contains("Scorecards:", log);
        Assert.Equal(result == FightResult.Winner, log.Contains("Achievement unlocked: First Punch"));
    }

    [Fact]
    public void ArrowKeysAndTheWheelChooseTheTacticAndTheItemOnTheRoundPanels()
    {
        FightSceneController fight = OpenBookedFight();
        TestGame.Run("key Enter");
        Assert.True(EngineLoop.RunUntil(() => App.TutorialManager.IsOpen, 5f));
        TestGame.Run("key Enter");
        TestGame.Run("key Down");
        TestGame.Run("key Down");
        TestGame.Run("key Enter");
        Assert.Equal(FightTactic.TakeRisks, fight.PlayerController.CurrentTactic);

        // The speed tutorial opens the round; after it, the items' tutorial and the panel: the
        // wheel moves down to the Water, Down to the Swab, Enter takes it. Both boxers are kept on
        // their feet, so round 1 ends on the panel and not in a knockdown.
        Assert.True(EngineLoop.RunUntil(() => OnTheirFeet(fight) && App.TutorialManager.IsOpen, 60f));
        TestGame.Run("key Enter");
        Assert.True(EngineLoop.RunUntil(() => OnTheirFeet(fight) && App.TutorialManager.IsOpen, 60f));
        TestGame.Run("key Enter");
        TestGame.Run("scroll MedicalContent -1");
        Assert.Contains("SelectedName: Water", TestGame.Run("show"));
        TestGame.Run("key Down");
        Assert.Contains("SelectedName: Swab", TestGame.Run("show"));
        TestGame.Run("key Enter");
        Assert.Contains("TacticRisks \"Take Risks\" [selected]", TestGame.Run("show"));
    }

    [Fact]
    public void KnockdownMinigameLostWithoutMashingLosesByKnockout()
    {
        FightSceneController fight = OpenBookedFight();
        Assert.True(EnterUntil(() => fight.IsFightOngoing && !App.TutorialManager.IsOpen));
        Boxer player = fight.BoxerPlayer;
        float reputationBefore = player.GetReputation();

        fight.PlayerController.TakeHit(9999, 9999, false, false, fight.OpponentController);
        Assert.True(EngineLoop.RunUntil(() => fight.koMinigame.minigameEnabled || App.TutorialManager.IsOpen, 5f));
        if (App.TutorialManager.IsOpen)
            TestGame.Run("key Enter");
        Assert.True(EngineLoop.RunUntil(() => fight.koMinigame.minigameEnabled, 5f));
        // The time bar drains over the minigame's three seconds.
        TestGame.Seconds(1);
        Assert.Equal((3 - fight.koMinigame.elapsedTime) / 3, GameObject.Find("TimeBar").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
        Assert.True(EngineLoop.RunUntil(() => !fight.koMinigame.minigameEnabled, 5f));

        Assert.True(fight.MinigamePlayed);
        Assert.True(fight.PlayerKnocked);
        Assert.Equal(FightResult.Loser, fight.GetFightResult);
        Assert.True(EnterUntil(() => SceneManager.GetSceneByName("Office").isLoaded));
        Assert.Equal(FightResult.Loser, player.GetLastMatchResults().fightResult);
        Assert.Equal(Math.Max(0f, reputationBefore - 5f), player.GetReputation(), 3);
    }

    [Fact]
    public void KnockdownMinigameMashedGetsThePlayerUpWithSomeHp()
    {
        FightSceneController fight = OpenBookedFight();
        Assert.True(EnterUntil(() => fight.IsFightOngoing && !App.TutorialManager.IsOpen));

        fight.PlayerController.TakeHit(9999, 9999, false, false, fight.OpponentController);
        Assert.True(EnterUntil(() => fight.MinigamePlayed, 60));

        Assert.True(fight.PlayerController.CurHP > 0);
        Assert.False(fight.PlayerKnocked);
        Assert.True(EngineLoop.RunUntil(() => fight.IsFightOngoing, 5f));
    }

    [Fact]
    public void TournamentWinnerGoesOnToTheNextStageAgainstAWinnerOfTheBracket()
    {
        FightSceneController fight = OpenBookedFight(FightType.WeeklyTournament);
        FightManager manager = fight.FightManager;
        Assert.Equal(FightManager.COMPETITION_STAGES, manager.StagesCount);
        Assert.Equal(16, manager.Entrants.Count);
        Assert.Same(fight.BoxerPlayer, manager.Entrants[0]);
        Assert.Same(manager.Entrants[1], fight.BoxerOpponent);

        Assert.True(EnterUntil(() => fight.IsFightOngoing && !App.TutorialManager.IsOpen));
        // Punches land before the knockout; the next stage's first round counts only its own.
        Assert.True(EngineLoop.RunUntil(() => OnTheirFeet(fight) && fight.PlayerController.PunchesSuccessInRound > 0, 30f));
        fight.OpponentController.AddHP(-9999);
        fight.KnockedOut();
        Assert.True(EnterUntil(() => manager.CurrentStage == 1 && fight.IsPreMatchOpen, 400));
        Assert.Equal(0, fight.PlayerController.PunchesSuccessInRound);

        Assert.Equal(8, manager.Entrants.Count);
        Assert.Same(fight.BoxerPlayer, manager.Entrants[0]);
        Assert.Same(manager.Entrants[1], fight.BoxerOpponent);
        Assert.Contains(manager.StageResults[0], m => m.Winner == fight.BoxerOpponent);
        Assert.False(manager.IsCompetitionLastStage);
        Assert.Equal(FightResult.Winner, fight.BoxerPlayer.GetLastMatchResults().fightResult);

        // The next stage is fought punch after punch.
        Assert.True(EnterUntil(() => fight.IsFightOngoing && !App.TutorialManager.IsOpen));
        Assert.True(EngineLoop.RunUntil(() => fight.PlayerController.PunchesThrown > 1, 10f));
    }

    [Fact]
    public void HiredSecretaryScoutsTheOpponentOnThePreMatchCard()
    {
        FightSceneController fight = OpenBookedFight();
        Assert.Contains("Unknown - a secretary would scout the opponent.", TestGame.Run("show"));

        // The fight set up again against a southpaw: an exhibition opponent keeps that stance.
        GameData.GetSecretary().name = "Rita Jones";
        GameData.GetSecretary().isHired = true;
        fight.BoxerOpponent.SetOrthodox(false);
        fight.PrepareFight(fight.BoxerOpponent);
        Assert.False(fight.BoxerOpponent.IsOrthodox());

        string shown = TestGame.Run("show");
        Assert.Contains(Secretary.RevealStats(fight.BoxerOpponent), shown);
        Assert.Contains($"Strength {fight.BoxerOpponent.GetStrength():0}", shown);
    }

    [Fact]
    public void ReputationRewardsBeatingHigherTiersAndPunishesKnockouts()
    {
        Assert.Equal(5f, FightResultsController.GetReputationChange(BoxerTier.Amateur, BoxerTier.Amateur, FightResult.Winner, false, false));
        Assert.Equal(17f, FightResultsController.GetReputationChange(BoxerTier.Amateur, (BoxerTier)2, FightResult.Winner, true, false));
        Assert.Equal(-5f, FightResultsController.GetReputationChange(BoxerTier.Amateur, BoxerTier.Amateur, FightResult.Loser, true, false));
        Assert.Equal(-3f, FightResultsController.GetReputationChange(BoxerTier.Amateur, BoxerTier.Amateur, FightResult.Loser, false, false));
    }
}
