/*
 * Drives the Gym scene of a fresh career with key presses and clicks, then checks the boxer's
 * week, the cash and the alerts that result. BootGym fills the static gym and boxer fields that
 * every helper and test reads. OpenWeek, PickWorkout and AssertAlert each assume the layout that
 * the step before them left. Stat-training prices are read from the layouts' CalculateCost, so
 * expected cash is worked out during the test. Skill-training prices and the 90-stat band are
 * written as fixed numbers.
 */
using System.Linq;
using jalnenia;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The gym's jobs driven with the host's keys on a new career: stat training, presets and skill
/// training, with their refusals.
/// </summary>
public class GymTests
{
    /// <summary>
    /// Set by BootGym, so every test must call it before using any helper.
    /// </summary>
    private static GymSceneController gym;
    private static Boxer boxer;

    /// <summary>A new career's Gym, the first page's tutorial closed.</summary>
    private static void BootGym()
    {
        // The career in memory outlives a boot; a new one replaces it (the scene's starter then
        // gives it its boxer).
        if (GameData.Current != null)
            DataManager.NewGame(GameMode.CareerMode);
        TestGame.Boot("Gym");
        gym = Object.FindObjectOfType<GymSceneController>();
        // The first owned boxer is the one that the scene's starter gives the new career.
        boxer = GameData.GetOwnedBoxers()[0];
        if (App.TutorialManager.IsOpen)
            Key("Enter");
    }

    private static string Key(string key) => TestGame.Run("key " + key);
    private static string Show() => TestGame.Run("show");

    /// <summary>From the first page: the boxer's week, its tutorial closed.</summary>
    private static void OpenWeek()
    {
        Key("Enter");
        if (App.TutorialManager.IsOpen)
            Key("Enter");
        // Enter on the first page must lead to the week layout; any other layout fails here.
        Assert.Same(gym.statTrainingSecondLayout, gym.CurrentLayout);
    }

    /// <summary>Opens the workout list on the selected day and moves to the workout.</summary>
    private static void PickWorkout(WorkoutType workout)
    {
        Key("Enter");
        // The target is reached by comparing enum order, with at most 8 presses. If nothing is
        // selected, the comparison is false and Left is pressed, so a workout that is never
        // reached fails the assertion below, which shows the screen.
        for (int i = 0; i < 8 && SelectedWorkout() != workout; i++)
            Key(SelectedWorkout() < workout ? "Right" : "Left");
        Assert.True(workout == SelectedWorkout(), "selected " + SelectedWorkout() + "\n" + Show());
        // This Enter schedules the selected workout on the selected day.
        Key("Enter");
    }

    /// <summary>
    /// Returns null when nothing is selected or the selection is not a WorkoutItem.
    /// </summary>
    private static WorkoutType? SelectedWorkout() =>
        EventSystem.current.currentSelectedGameObject?.GetComponent<WorkoutItem>()?.StatsTraining?.workout;

    private static StatsTrainingSO Workout(WorkoutType workout) =>
        App.BoxersManager.StatsTrainings.First(so => so.workout == workout);

    private static void AssertAlert(string message)
    {
        Assert.True(App.AlertManager.IsOpen, "no alert; expected " + message);
        Assert.Contains(message, Show());
        // The alert must close on Enter, which leaves the layout behind it ready for the next key.
        Key("Enter");
        Assert.False(App.AlertManager.IsOpen);
    }

    [Fact]
    public void StatTrainingPaysForTheWorkoutRefundsItOnRestAndSavesTheWeek()
    {
        BootGym();
        OpenWeek();
        // The cost is read before booking, while the boxer's stats are still the ones the price is
        // based on.
        int cost = gym.statTrainingSecondLayout.CalculateCost(Workout(WorkoutType.Archery));
        Assert.True(cost > 0);

        PickWorkout(WorkoutType.Archery);
        Assert.Equal(WorkoutType.Archery, boxer.GetScheduledTrainings()[0].workout);
        // Day 0 is selected when the week opens, and the workout's cost is taken from the starting
        // cash.
        Assert.Equal(GameData.STARTING_CASH - cost, GameData.GetCash());
        Assert.Contains("[Archery]", Show());

        PickWorkout(WorkoutType.RestDay);
        Assert.Equal(WorkoutType.RestDay, boxer.GetScheduledTrainings()[0].workout);
        // Changing the day to rest refunds the whole cost.
        Assert.Equal(GameData.STARTING_CASH, GameData.GetCash());

        // Leaving the gym saves: the career loads again with the workout and the money spent.
        PickWorkout(WorkoutType.Archery);
        Key("Escape");
        if (App.TutorialManager.IsOpen)
            Key("Enter");
        // The first Escape backs out of the week and the second leaves the gym, which saves the
        // career.
        Key("Escape");
        Assert.Null(Object.FindObjectOfType<GymSceneController>());
        var load = DataManager.LoadAllAsync(GameMode.CareerMode);
        // The load runs asynchronously, so frames are pumped until it ends, up to a limit of 5,
        // and it must finish without an exception.
        Assert.True(EngineLoop.RunUntil(() => load.IsCompleted, 5) && load.Exception == null);
        Assert.Equal(WorkoutType.Archery, GameData.GetOwnedBoxers()[0].GetScheduledTrainings()[0].workout);
        Assert.Equal(GameData.STARTING_CASH - cost, GameData.GetCash());
    }

    [Fact]
    public void StatTrainingRefusesFightDaysTiredBoxersAndShortMoney()
    {
        BootGym();
        // Day 1 is set as a fight day before the week opens, so the layout shows it as booked.
        boxer.GetScheduledTrainings()[1] = new Training(WorkoutType.FightDay);
        OpenWeek();

        Key("Right");
        Key("Enter");
        AssertAlert("A fight is scheduled for this day!");
        // Left moves back to day 0 for the remaining checks.
        Key("Left");

        boxer.AddEnergy(-100);
        PickWorkout(WorkoutType.Archery);
        AssertAlert("Your boxer is too tired to train.");
        // Escape closes the workout list that PickWorkout opened.
        Key("Escape");

        boxer.AddEnergy(100);
        GameData.SetCash(0);
        PickWorkout(WorkoutType.Archery);
        AssertAlert("You don't have enough money to train.");
        Assert.Equal(WorkoutType.RestDay, boxer.GetScheduledTrainings()[0].workout);
        // The refused booking leaves day 0 at rest and takes no money.
        Assert.Equal(0, GameData.GetCash());
    }

    [Fact]
    public void PresetsSaveTheWeekAndLoadItWithItsCostAndEnergyChecks()
    {
        BootGym();
        OpenWeek();
        PickWorkout(WorkoutType.Archery);
        // The Archery price is worked out from the cash spent.
        int cost = GameData.STARTING_CASH - GameData.GetCash();

        Key("X");
        Assert.Same(gym.statTrainingPresetLayout, gym.CurrentLayout);
        Key("X");
        Key("Enter");
        Assert.Equal(WorkoutType.Archery, boxer.GetPresetTrainings(0)[0].workout);
        // After these keys, preset 0 holds the week and its row shows the same cost.
        Assert.Contains("Cost1: $" + cost, Show());

        // Loading onto a week of rest charges the preset's workouts.
        boxer.SetTrainingsSchedule(Enumerable.Range(0, 7).Select(_ => new Training(WorkoutType.RestDay)).ToArray());
        GameData.SetCash(GameData.STARTING_CASH);
        // Enter loads the preset, goes back to the week layout and charges its workouts again.
        Key("Enter");
        Assert.Same(gym.statTrainingSecondLayout, gym.CurrentLayout);
        Assert.Equal(WorkoutType.Archery, boxer.GetScheduledTrainings()[0].workout);
        Assert.Equal(GameData.STARTING_CASH - cost, GameData.GetCash());

        // A skill or fight day in the week is kept, and costs nothing.
        foreach (WorkoutType kept in new[] { WorkoutType.SkillTraining, WorkoutType.FightDay })
        {
            Training[] week = Enumerable.Range(0, 7).Select(_ => new Training(WorkoutType.RestDay)).ToArray();
            week[0] = new Training(kept);
            boxer.SetTrainingsSchedule(week);
            Key("X");
            Key("Enter");
            Assert.Same(gym.statTrainingSecondLayout, gym.CurrentLayout);
            Assert.Equal(kept, boxer.GetScheduledTrainings()[0].workout);
            // The preset's only workout was on day 0, where the kept day stays, so nothing more is
            // charged.
            Assert.Equal(GameData.STARTING_CASH - cost, GameData.GetCash());
        }

        // Too tired for the preset: the week stays as it was.
        boxer.SetTrainingsSchedule(Enumerable.Range(0, 7).Select(_ => new Training(WorkoutType.RestDay)).ToArray());
        boxer.AddEnergy(-100);
        Key("X");
        Key("Enter");
        // The preset needs more energy than the tired boxer has, so the week and the cash stay the
        // same.
        AssertAlert("Not enough energy.");
        Assert.Equal(WorkoutType.RestDay, boxer.GetScheduledTrainings()[0].workout);
        Assert.Equal(GameData.STARTING_CASH - cost, GameData.GetCash());
        Key("Escape");
        Assert.Same(gym.statTrainingSecondLayout, gym.CurrentLayout);
    }

    [Fact]
    public void SkillTrainingRefusesEachCaseThenSchedulesTheWeekOnTheAcceptedPrompt()
    {
        BootGym();
        // A new boxer's stats are drawn at random; raised, every skill's requirement is met.
        foreach (TrainingAttribute stat in System.Enum.GetValues(typeof(TrainingAttribute)))
            boxer.AddStatValue(stat, 100);
        TestGame.Run("click SkillTraining_Button");
        if (App.TutorialManager.IsOpen)
            Key("Enter");
        Assert.Same(gym.skillTrainingLayout, gym.CurrentLayout);

        // Short of money: the prompt's price cannot be paid.
        Key("Enter");
        // The first Enter opens the prompt at $1500; accepting it with a new career's cash is
        // refused.
        Assert.Contains("SkillCost: $1500", Show());
        Key("Enter");
        AssertAlert("You don't have enough money to train.");
        GameData.SetCash(5000);

        // Taking away 31 energy is enough for skill training to be refused.
        boxer.AddEnergy(-31);
        Key("Enter");
        AssertAlert("Not enough energy.");
        boxer.AddEnergy(100);

        // A fight three days from today falls inside the week that the skill training would fill.
        var fight = new CalendarEvent(GameData.GetCurrentDate() + 3, CalendarEventType.FightEvent, new Fight(FightType.Exhibition, boxer.GetId()));
        GameData.AddCalendarEvent(fight);
        Key("Enter");
        AssertAlert("a fight is scheduled");
        GameData.RemoveCalendarEvent(fight);

        // An Amateur skill is already known, and Amateur is the tier being trained, so the
        // one-per-tier rule applies.
        var learned = new Skill { prefix = "Iron", suffix = "Fist", tier = BoxerTier.Amateur };
        boxer.AddInnateSkill(learned);
        Key("Enter");
        AssertAlert("one skill per tier");
        boxer.GetInnateSkills().Remove(learned);

        // Every pair already known (from another tier): nothing left to learn.
        var prefixes = Assets.LoadAll<BoxerSkillPrefixSO>("Career/SkillPrefixes");
        var suffixes = Assets.LoadAll<BoxerSkillSuffixSO>("Career/SkillSuffixes");
        // Every prefix and suffix pair, learned at Gold tier, leaves no pair to train even though
        // the tier differs.
        var all = prefixes.SelectMany(p => suffixes.Select(s => new Skill { prefix = p.prefix, suffix = s.suffix, tier = BoxerTier.Gold })).ToList();
        all.ForEach(boxer.AddInnateSkill);
        Key("Enter");
        AssertAlert("No available trainings");
        all.ForEach(s => boxer.GetInnateSkills().Remove(s));

        // The discount halves the price and is used up by the accepted training.
        DailyEventManager.SkillTrainingDiscount.Activate();
        Key("Enter");
        Assert.Contains("SkillCost: $750", Show());
        TestGame.Run("click Skill_Accept");
        Assert.Equal(5000 - 750, GameData.GetCash());
        Assert.False(DailyEventManager.SkillTrainingDiscount.IsActive());
        Assert.All(boxer.GetScheduledTrainings(), t => Assert.Equal(WorkoutType.SkillTraining, t.workout));
        // The accepted prompt turns all seven days into skill training and books seven calendar
        // events.
        Assert.Equal(7, GameData.GetCalendar().Count(e => e.calendarEvent == CalendarEventType.SkillTrainingEvent));
        Assert.Equal(BoxerTier.Amateur, boxer.GetSkillInTraining().tier);

        Key("Enter");
        // While a skill is in training, a second one is refused.
        AssertAlert("another skill training in progress");
    }

    [Fact]
    public void WorkoutPriceOfAStatAtExactly90IsTheTopBand()
    {
        BootGym();
        // CalculateCost prices workouts for the selected boxer, so that boxer is set first.
        gym.SelectedBoxer = boxer;
        StatsTrainingSO archery = Workout(WorkoutType.Archery);
        // Adding the difference brings each stat to exactly 90, whatever its random starting
        // value.
        boxer.AddStatValue(archery.majorIncrease, 90 - boxer.GetStatValueByBoxerAttributes(archery.majorIncrease));
        boxer.AddStatValue(archery.minorIncrease, 90 - boxer.GetStatValueByBoxerAttributes(archery.minorIncrease));

        Assert.Equal(180 + 120, gym.statTrainingSecondLayout.CalculateCost(archery));
        // The preset layout prices a Training that carries its own stat increases, and it must
        // give the same 300 as the week layout.
        Assert.Equal(180 + 120, gym.statTrainingPresetLayout.CalculateCost(new Training(WorkoutType.Archery)
        {
            majorIncrease = archery.majorIncrease,
            minorIncrease = archery.minorIncrease
        }));
    }
}
