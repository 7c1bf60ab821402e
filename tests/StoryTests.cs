/*
 * Plays story mode through TestGame and checks StoryManager's scene state, the calendar bookings
 * its scenes make and how the fight scene behaves under each story condition. StoryAt reaches a
 * named scene by finishing and playing scenes in turn and reading each through with EnterUntil.
 * OpenStoryFight then moves the date to the latest story booking and loads the fight scene.
 * EnterUntil is the shared wait: it presses Enter until a condition holds and reports whether it
 * did, so callers wrap it in Assert.True. Fight tests deal a 9999 hit to one side and follow what
 * the story does next.
 */
using System;
using System.Linq;
using jalnenia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests
{
    /// <summary>Presses Enter (0.2 s apart) until the condition holds.</summary>
    private static bool EnterUntil(Func<bool> condition, int maxPresses = 3000)
    {
        // The condition is checked before each press, so no key is sent once it holds; with
        // maxPresses 10, at most ten presses are made.
        for (int i = 0; i < maxPresses && !condition(); i++)
            TestGame.Run("key Enter");
        // Checks once more after the loop, so a condition met by the last press still counts.
        return condition();
    }

    /// <summary>
    /// A new story career from the Story scene, its first scene read to the end; then, as the gym
    /// and the office do, each scene's task finished and the next scene played and read, until the
    /// scene with the action is current.
    /// </summary>
    private static void StoryAt(string action)
    {
        TestGame.Boot("Story");
        Assert.True(EnterUntil(() => !StoryManager.IsDialoguePlaying(), 10));
        // Advances at most ten scenes; the assertion after the loop fails if the action is never
        // reached.
        for (int scene = 0; scene < 10 && StoryManager.ActionIdentifier != action; scene++)
        {
            // The current scene is finished before the next is played, the order the gym and
            // office follow.
            StoryManager.FinishScene();
            StoryManager.PlayNextScene();
            Assert.True(EnterUntil(() => !StoryManager.IsDialoguePlaying(), 10));
        }
        Assert.Equal(action, StoryManager.ActionIdentifier);
    }

    /// <summary>Goes to the day of the story fight the current scene booked and opens the fight.</summary>
    private static FightSceneController OpenStoryFight()
    {
        // Last picks the most recent story booking when the calendar holds several.
        CalendarEvent booking = GameData.GetCalendar().Last(e => e.calendarEvent == CalendarEventType.FightEvent && e.fight.isStoryMode);
        GameData.SetCurrentDate(booking.date);
        // The speed preference is written before the fight scene loads.
        PlayerPrefs.SetInt(FightSpeedHandler.SPEED_PREF, 2);
        TestGame.Run("scene Fight");
        FightSceneController fight = UnityEngine.Object.FindObjectOfType<FightSceneController>();
        // Waits with the default 3000 presses until the fight runs and no tutorial is open.
        Assert.True(EnterUntil(() => fight.IsFightOngoing && !App.TutorialManager.IsOpen));
        return fight;
    }

    [Fact]
    public void NewStoryCareerPlaysItsFirstScenesThroughTheGymAndTheOffice()
    {
        TestGame.Boot("Story");
        Assert.Equal(GameMode.StoryMode, GameData.GetGameMode());
        Assert.Single(GameData.GetOwnedBoxers());
        Assert.Contains("Welcome back to Brockton", TestGame.Run("show"));

        TestGame.Run("key Enter");
        Assert.Contains("set your first workout", TestGame.Run("show"));
        TestGame.Run("key Enter");
        Assert.False(StoryManager.IsDialoguePlaying());
        Assert.DoesNotContain("StoryText", TestGame.Run("show"));
        Assert.True(StoryManager.GetActionIdentifier("Training"));
        // Right after the first scene, the conditions for the next one are not met.
        Assert.False(StoryManager.CheckNextSceneConditions());

        // The gym's story training step: a workout set for the first day ends the scene.
        TestGame.Run("scene Gym");
        TestGame.Run("key Enter");
        // The gym tutorial is dismissed only if it opened.
        if (App.TutorialManager.IsOpen)
            TestGame.Run("key Enter");
        TestGame.Run("key Enter");
        TestGame.Run("key Right");
        TestGame.Run("key Enter");
        Assert.Equal(WorkoutType.Archery, GameData.GetOwnedBoxers()[0].GetScheduledTrainings()[0].workout);
        Assert.True(StoryManager.CheckNextSceneConditions());

        // The office plays the next scene: a fight with Vic Romano, booked for tomorrow.
        TestGame.Run("scene Office");
        // The office starts the next scene on its own within five seconds.
        Assert.True(EngineLoop.RunUntil(() => StoryManager.IsDialoguePlaying(), 5f));
        Assert.True(StoryManager.GetActionIdentifier_MatchHalfway());
        Assert.Contains("prize fight tomorrow against Vic Romano", TestGame.Run("show"));
        Assert.True(EnterUntil(() => !StoryManager.IsDialoguePlaying(), 5));

        CalendarEvent booking = GameData.GetCalendar().Single(e => e.fight != null && e.fight.isStoryMode);
        // The scene books a local match for tomorrow against Vic Romano.
        Assert.Equal(GameData.GetCurrentDate() + 1, booking.date);
        Assert.Equal(FightType.LocalMatch, booking.fight.fightType);
        Assert.Equal(new[] { "Vic", "Romano" }, StoryManager.GetFightEventOpponent());
        Assert.False(StoryManager.PopupPlayed);
    }

    [Fact]
    public void MatchHalfwayHoldsTheBoxerAtHalfHpPlaysTheNextSceneAtTheEndOfTheRoundAndTheDaySummaryWaitsForTheScene()
    {
        StoryAt("Match_Halfway");
        FightSceneController fight = OpenStoryFight();
        Assert.Equal("Vic", fight.BoxerOpponent.GetName());
        Assert.Equal(2, fight.BoxerOpponent.GetBoxerCustomization().head.partIndex);

        FightBoxerController player = fight.PlayerController;
        // A hit far above max HP, which the story condition holds at half.
        player.TakeHit(9999, 9999, false, false, fight.OpponentController);

        Assert.Equal(player.MaxHP * 0.5f, player.CurHP);
        Assert.True(StoryManager.IsFightConditionCompleted());
        Assert.True(fight.IsFightOngoing);

        // The round ends and the next scene plays over the fight, which waits for it.
        Assert.True(EngineLoop.RunUntil(() => StoryManager.IsDialoguePlaying(), 30f));
        // The condition flag clears once the next scene starts at the end of the round.
        Assert.False(StoryManager.IsFightConditionCompleted());
        Assert.True(StoryManager.GetActionIdentifier("Coming_Back_From_Fight"));
        Assert.True(EngineLoop.RunUntil(() => TestGame.Run("show").Contains("Halfway there"), 2f));
        Assert.False(fight.IsFightOngoing);

        TestGame.Run("key Enter");
        Assert.False(StoryManager.IsDialoguePlaying());
        Assert.DoesNotContain("Halfway there", TestGame.Run("show"));
        Assert.True(SceneManager.GetSceneByName("Fight").isLoaded);

        // Back from the fight, one scene plays.
        Assert.True(EnterUntil(() => fight.IsFightOngoing && !StoryManager.IsDialoguePlaying()));
        fight.OpponentController.TakeHit(9999, 9999, false, false, fight.PlayerController);
        // Knocking out the opponent leads through the post-fight scene to the clock-out action.
        Assert.True(EnterUntil(() => StoryManager.GetActionIdentifier("Clock_Out"), 100));

        // The day ends behind the scene; its summary takes Enter only once the scene is read.
        TestGame.Seconds(3);
        TestGame.Run("key Enter");
        string shown = TestGame.Run("show");
        Assert.Contains("Clock out and rest", shown);
        Assert.Contains("Summary Report", shown);
        // The summary waits behind the scene; reading on brings up the disqualification scene.
        Assert.True(EnterUntil(StoryManager.GetActionIdentifier_Disqualification, 10));
        Assert.True(EnterUntil(() => !StoryManager.IsDialoguePlaying(), 10));
        // Exactly one story booking remains, now against Roach.
        Assert.Single(GameData.GetCalendar(), e => e.fight != null && e.fight.isStoryMode);
        Assert.Equal("Roach", StoryManager.GetFightEventOpponent()[0]);
    }

    [Fact]
    public void DisqualificationEndsTheFightAsALossAndTheOfficePlaysTheNextScene()
    {
        StoryAt("Disqualification");
        FightSceneController fight = OpenStoryFight();
        Assert.Equal("Roach", fight.BoxerOpponent.GetName());
        Boxer player = fight.BoxerPlayer;

        // Even the opponent's HP going under half disqualifies the player.
        fight.OpponentController.TakeHit(9999, 9999, false, false, fight.PlayerController);

        // The opponent is held at half HP, and the player still loses.
        Assert.Equal(fight.OpponentController.MaxHP * 0.5f, fight.OpponentController.CurHP);
        Assert.Equal(FightResult.Loser, fight.GetFightResult);
        Assert.False(fight.IsFightOngoing);

        // After the loss, Enter presses lead back to the office, which plays the next scene.
        Assert.True(EnterUntil(() => SceneManager.GetSceneByName("Office").isLoaded, 100));
        Assert.Equal(FightResult.Loser, player.GetLastMatchResults().fightResult);
        Assert.True(EngineLoop.RunUntil(() => StoryManager.GetActionIdentifier("Clock_Out"), 5f));
        Assert.Contains("Disqualified", TestGame.Run("show"));
    }

    [Fact]
    public void ARestartedStoryFightGoesBackToTheSceneThatBookedIt()
    {
        StoryAt("Match_Halfway");
        StoryManager.PlayNextScene();
        Assert.True(EnterUntil(() => !StoryManager.IsDialoguePlaying(), 5));
        Assert.True(StoryManager.GetActionIdentifier("Coming_Back_From_Fight"));
        // The scene after the fight has no opponent.
        Assert.Null(StoryManager.GetFightEventOpponent());

        // Reverting restores the scene that booked the fight and its opponent.
        StoryManager.RevertSceneBeforeFight();

        Assert.True(StoryManager.GetActionIdentifier_MatchHalfway());
        Assert.Equal("Romano", StoryManager.GetFightEventOpponent()[1]);
        Assert.Equal(5, StoryManager.GetBoxerGloveColorIndex("Vic"));
        // An unknown name gets glove colour index 0.
        Assert.Equal(0, StoryManager.GetBoxerGloveColorIndex("Nobody"));
    }

    [Fact]
    public void TheStoryEndsAfterItsLastSceneAndACareerHasNoStory()
    {
        StoryAt("Fight_Ended");
        Assert.True(StoryManager.IsActive());
        bool called = false;
        // The callback runs when the last scene is passed.
        StoryManager.SetCustomCallback(() => called = true);

        StoryManager.PlayNextScene();

        Assert.True(called);
        Assert.False(StoryManager.IsActive());
        Assert.False(StoryManager.CheckNextSceneConditions());

        // A new career mode game has no story, opponent or disqualification action.
        DataManager.NewGame(GameMode.CareerMode);
        Assert.False(StoryManager.IsActive());
        Assert.Null(StoryManager.GetFightEventOpponent());
        Assert.False(StoryManager.GetActionIdentifier_Disqualification());
    }

    [Fact]
    public void TheTitleFightWonByKOPlaysTheLastSceneAndTheStoryEndsInTheOffice()
    {
        StoryAt("Win_By_KO");
        FightSceneController fight = OpenStoryFight();
        fight.OpponentController.TakeHit(9999, 9999, false, false, fight.PlayerController);

        // The KO line shows within five seconds of the knockout hit.
        Assert.True(EngineLoop.RunUntil(() => TestGame.Run("show").Contains("Martinez is down"), 5f));
        Assert.True(EnterUntil(() => !StoryManager.IsActive(), 100));
        Assert.True(SceneManager.GetSceneByName("Office").isLoaded);
    }

    [Fact]
    public void AStorySavedBesideACareerSaveLoadsAsTheStory()
    {
        TestGame.Boot("Office");
        // After a career boot, Story is booted twice without a new career, and the game must still
        // load in story mode.
        TestGame.Boot("Story", false);
        TestGame.Boot("Story", false);
        Assert.Equal(GameMode.StoryMode, GameData.GetGameMode());
    }
}
