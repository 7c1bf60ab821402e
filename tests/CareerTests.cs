/*
 * Tests the career layer through the Sandbox scene. The bench tests boot it, press its debug
 * buttons with host commands and then read GameData and the on-screen DebugText. The other tests
 * call LocalDate, the tournament assets and FightBoxerModel directly. Do captures console output
 * around each command, so refusals the game only logs can still be matched. StartBench is the
 * shared setup: it leaves a fresh career in the static GameData, and the rest of each test reads
 * and changes that career.
 */
using System;
using System.IO;
using System.Linq;
using jalnenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The career's data and saves, driven through the Sandbox bench as the host builds it.
/// </summary>
public class CareerTests
{
    /// <summary>Runs a host command and returns what it printed, the game's log included.</summary>
    private static string Do(string command)
    {
        // Console.Out is swapped for a StringWriter so anything the game writes during the command
        // is collected, and the old writer is kept to put back.
        TextWriter previous = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // The command's own result comes first and the captured log after it, so a Contains
            // check matches text from either source.
            return TestGame.Run(command) + log;
        }
        finally
        {
            // Restoring in finally means a command that throws does not leave console output
            // redirected for later tests.
            Console.SetOut(previous);
        }
    }

    /// <summary>
    /// Looks up the DebugText object each time it is read, so it shows the screen after the latest
    /// command; if the object is absent, Find returns null and this throws.
    /// </summary>
    private static string DebugText => GameObject.Find("DebugText").GetComponent<Text>().text;

    private static Boxer StartBench()
    {
        TestGame.Boot("Sandbox");
        // Before InitGame runs, the new-game button must report that it is not interactable, so
        // the order of these clicks matters.
        Assert.Contains("not interactable", Do("click TestNewGame"));
        Do("click InitGame");
        Do("click TestNewGame");
        // Single throws unless exactly one boxer is owned, so this also checks that a new career
        // starts with one boxer.
        return GameData.GetOwnedBoxers().Single();
    }

    [Fact]
    public void SandboxBench_NewCareer_SavesAndReloads()
    {
        Boxer boxer = StartBench();
        Assert.Contains(boxer.GetFullName(), DebugText);
        // A new career starts with 1000 cash.
        Assert.Contains("Cash: 1000", DebugText);

        Do("click TestAddMoney");
        // TestAddMoney adds 500: 1000 becomes 1500.
        Assert.Contains("Cash: 1500", DebugText);

        Assert.Contains("Facility improved!", Do("click TestImproveGym"));
        Assert.Equal(BoxerTier.Novice, GameData.GetGym().rank);
        Assert.Equal(2, GameData.GetGym().pointGain);
        // The upgrade costs 1000 (1500 to 500); with 500 left, the next upgrade is refused.
        Assert.Contains("Cash: 500", DebugText);
        Assert.Contains("Not enough money...", Do("click TestImproveGym"));

        // Booting with newCareer: false must bring back the same boxer id and stats, the Novice
        // gym and 500 cash, so every change above must have reached the save.
        TestGame.Boot("Sandbox", newCareer: false);
        Do("click InitGame");
        Do("click TestSelectFirstBoxer");
        Boxer loaded = GameData.GetOwnedBoxers().Single();
        Assert.Equal(boxer.GetId(), loaded.GetId());
        Assert.Equal(boxer.ShowBoxerStats(), loaded.ShowBoxerStats());
        Assert.Equal(BoxerTier.Novice, GameData.GetGym().rank);
        Assert.Contains("Cash: 500", DebugText);
    }

    [Fact]
    public void ClinicAndLounge_RefuseUntilAllowed_ThenChargeOncePerDay()
    {
        Boxer boxer = StartBench();
        Assert.Contains("You don't have a doctor", Do("click TestTreatment"));
        GameData.GetDoctor().isHired = true;
        GameData.GetDoctor().isWorking = false;
        Assert.Contains("The doctor isn't working today!", Do("click TestTreatment"));
        GameData.GetDoctor().isWorking = true;
        Do("click TestTreatment");

        // Treatment 1 is refused while the rank is below Novice.
        Assert.Contains("Unlocked at Novice Rank.", Do("click TestDoTreatment1"));
        boxer.AddEnergy(-50);
        Do("click TestDoTreatment0");
        Assert.Equal(70, boxer.GetEnergy());
        // Cash falls from 1000 to 900, so treatment 0 costs 100.
        Assert.Equal(900, GameData.GetCash());
        Assert.Contains("once per day", Do("click TestTreatment"));

        Assert.Contains("You don't have a therapist", Do("click TestTherapy"));
        GameData.GetTherapist().isHired = true;
        boxer.AddStress(40);
        Do("click TestTherapy");
        GameData.SetCash(50);
        // With 50 cash the therapy is refused; with 900 it is charged 80 (900 to 820).
        Assert.Contains("Not enough money...", Do("click TestDoTherapy0"));
        GameData.SetCash(900);
        Do("click TestDoTherapy0");
        Assert.Equal(25, boxer.GetStress());
        Assert.Equal(820, GameData.GetCash());

        // WorldClass is treated as the top rank, so any further improvement is refused.
        GameData.GetLounge().rank = BoxerTier.WorldClass;
        Assert.Contains("Facility is at max rank!", Do("click TestImproveLounge"));
    }

    [Fact]
    public void SkillTraining_NeedsStats_AndAWeekWithoutFights()
    {
        Boxer boxer = StartBench();
        foreach (TrainingAttribute stat in Enum.GetValues(typeof(TrainingAttribute)))
            boxer.AddStatValue(stat, -100);
        // With every stat lowered by 100, no skill prefix's requirement is met.
        Assert.Contains("No available Skill Prefixes", Do("click TestAddInnateSkills"));

        foreach (TrainingAttribute stat in Enum.GetValues(typeof(TrainingAttribute)))
            boxer.AddStatValue(stat, 100);
        Assert.Contains("SKILL TRAINING SUCCESFULLY SCHEDULED", Do("click TestAddInnateSkills"));
        // Scheduling books one SkillTrainingEvent for each of the seven days of the week.
        Assert.Equal(7, GameData.GetCalendar().Count(e => e.calendarEvent == CalendarEventType.SkillTrainingEvent));

        // Test books an exhibition on day 1 of this month: today, in a new career.
        Do("click Test");
        Assert.Contains("fight scheduled for the week", Do("click TestAddInnateSkills"));
    }

    [Fact]
    public void GameDataDebugger_LoadsTheSave_ElseStartsACareer()
    {
        TestGame.Boot("Sandbox");
        Assert.Empty(GameData.GetOwnedBoxers());
        // A new career writes its save at once, before any boxer is added.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "CareerMode_0.json")));

        GameData.AddBoxer(new Boxer());
        GameData.Save();
        TestGame.Boot("Sandbox", newCareer: false);
        Assert.Single(GameData.GetOwnedBoxers());
    }

    [Fact]
    public void LocalDate_HasTwentyEightDayMonths_AndValueEquality()
    {
        // With 28-day months, 36 elapsed days fall in month index 1, on day 8.
        LocalDate day36 = new LocalDate { elapsedDays = 36 };
        Assert.Equal((1, 8), (day36.Month, day36.Day));
        // The constructor takes day, month and year and carries overflow forward: day 35 of month
        // 3 is day 7 of month 4.
        Assert.Equal(new LocalDate(7, 4, 1), new LocalDate(35, 3, 1));
        // List.Contains relies on Equals, so a date built by adding a day must equal a newly built
        // date.
        Assert.Contains(new LocalDate(2, 0, 1), new[] { new LocalDate(1, 0, 1) + 1 }.ToList());

        LocalDate endOfMonth = new LocalDate(28, 11, 1);
        LocalDate next = endOfMonth + 1;
        // Month 11 is the last month, so one day past its 28th gives day 1 of month 0 in the next
        // year.
        Assert.Equal((1, 0, 2), (next.Day, next.Month, next.Year));
        // ToDateTime must keep the same distance: 28 days to the end of month 10's span plus 1
        // gives 29.
        Assert.Equal(29, (next.ToDateTime() - new LocalDate(28, 10, 1).ToDateTime()).TotalDays);
        // A comparison with null returns false instead of throwing.
        Assert.False(next > null);
        Assert.True(endOfMonth < next && next >= endOfMonth && endOfMonth != next);
    }

    [Fact]
    public void Tournaments_RecurOnTheirDates_AndAdmitByWins()
    {
        TournamentSO[] tournaments = Assets.LoadAll<TournamentSO>("Tournaments");
        // Single also checks that exactly one tournament asset exists for each of these fight
        // types.
        TournamentSO weekly = tournaments.Single(t => t.FightType == FightType.WeeklyTournament);
        TournamentSO challenger = tournaments.Single(t => t.FightType == FightType.ChallengerTournament);
        TournamentSO qualifier = tournaments.Single(t => t.FightType == FightType.Qualifier);

        // The weekly tournament falls on days 7, 14, 21 and 28, and the search includes its end
        // date, so days 10 to 28 give 14, 21 and 28.
        Assert.Equal(new[] { 14, 21, 28 }, weekly.GetAllOccurrencesBetween(new LocalDate(10, 0, 1), new LocalDate(28, 0, 1)).Select(d => d.Day));
        Assert.True(weekly.OccursOnDate(new LocalDate(7, 3, 1)));
        Assert.False(weekly.OccursOnDate(new LocalDate(8, 3, 1)));

        Boxer boxer = new Boxer();
        // A boxer with no wins may enter the challenger tournament but not the qualifier; winning
        // "Promotion" reverses both answers.
        Assert.True(challenger.Qualifies(boxer));
        Assert.False(qualifier.Qualifies(boxer));
        boxer.AddWonTournament("Promotion");
        Assert.False(challenger.Qualifies(boxer));
        Assert.True(qualifier.Qualifies(boxer));

        Assert.Equal(BoxerTier.Silver, qualifier.EnemyTier(boxer));
        // The qualifier shows its span as "Bronze~Gold" but sets a Silver opponent for this boxer.
        Assert.Equal("Bronze~Gold", qualifier.GetFightInfo().fightTier);
    }

    [Fact]
    public void FightModel_ComesFromTheBoxersStats_EnergyAndTrinket()
    {
        TestGame.Boot("Sandbox");
        Boxer boxer = new Boxer();
        foreach (TrainingAttribute stat in Enum.GetValues(typeof(TrainingAttribute)))
            boxer.AddStatValue(stat, 50);
        GameObject go = new GameObject("Boxer");
        // The object is inactive, so Unity does not call Awake on the added controller; its boxer
        // field is then set by name.
        go.SetActive(false);
        FightBoxerController controller = go.AddComponent<FightBoxerController>();
        Serialized.Set(controller, "boxer", boxer);

        FightBoxerModel model = new FightBoxerModel(controller, BoxerStatsSettings.Instance, true);
        // With every stat at 50, Hp is 80 plus 0.5 times 120, which is 140.
        Assert.Equal(140f, model.Hp, 3);
        Assert.Equal(1.6f, model.PunchInterval, 3);
        Assert.Equal(0.175f, model.CriticalChance, 3);

        Trinket trinket = new Trinket { Attribute = BoxerAttributes.Endurance, Rarity = TrinketRarity.Masterwork, EquippedBoxerId = boxer.GetId(), EquippedDate = GameData.GetCurrentDate() };
        GameData.AddTrinket(trinket);
        // An equipped Masterwork endurance trinket raises the endurance fraction from 0.5 to
        // 0.575, giving 80 + 69 = 149.
        Assert.Equal(80f + 0.575f * 120f, new FightBoxerModel(controller, BoxerStatsSettings.Instance).Hp, 3);

        // Below 30 energy every stat drops: a quarter at 30 and 2% more a point below, so 20 energy
        // keeps 55% of it.
        boxer.AddEnergy(-80);
        // The expected fraction 0.275 is the 50-stat fraction of 0.5 times the 55% kept.
        Assert.Equal(80f + 0.275f * 120f, new FightBoxerModel(controller, BoxerStatsSettings.Instance, true).Hp, 3);

        // The hired trainer's bonus reaches every stat the player's model reads: Dale Cook adds a
        // tenth to each (speed is read after accuracy), Ivan Nguyen to the lowest (technique, read
        // for the stamina loss and then the recovery).
        GameData.GetTrainer().name = "Dale Cook";
        // 50 × 1.1 × 0.55 = 30.25: the trainer's tenth is applied before the energy cut.
        // GetPunchInterval gives milliseconds, so it is divided by 1000 to match the model's
        // seconds.
        Assert.Equal(BoxerStatsSettings.Instance.GetPunchInterval(50 * 1.1f * 0.55f) / 1000f, new FightBoxerModel(controller, BoxerStatsSettings.Instance).PunchInterval, 3);
        GameData.GetTrainer().name = "Ivan Nguyen";
        // With Technique lowered by 10 it becomes the lowest stat, at 40.
        boxer.AddStatValue(TrainingAttribute.Technique, -10);
        // The flag is cleared so the next model applies the staff effects again, now with the
        // second trainer.
        controller.appliedStaffFightEffects = false;
        Assert.Equal(BoxerStatsSettings.Instance.GetStaminaRecovery(40 * 1.1f * 0.55f), new FightBoxerModel(controller, BoxerStatsSettings.Instance).StaminaRecovery, 3);
    }
}
