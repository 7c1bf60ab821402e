/*
 * Drives the office scene through TestGame's text commands ("click", "key", "show") and checks the
 * game state that clocking out and the office menus leave behind. Each test starts a fresh career
 * with OpenOffice, sets up state directly through GameData or the boxer, runs the scene, and then
 * compares the screen text and the data. ClockOut is the shared loop: it clicks the clock-out
 * button, then reads the screen and answers whichever panel is up, collecting alert, summary,
 * recruit and dialogue lines. It stops once a summary has been seen and the office takes input
 * again. Tests rely on that collected order, such as taking the last summary line or comparing the
 * positions of two alerts.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using jalnenia;
using Xunit;

public class OfficeTests
{
    /// <summary>
    /// The cast holds only while the office is the current scene; with any other scene controller
    /// current it throws.
    /// </summary>
    private static OfficeSceneController Office => (OfficeSceneController)App.GameManager.CurrentSceneController;

    /// <summary>
    /// A new career in the office, its tutorial dismissed: the one boxer the career starts with.
    /// </summary>
    private static Boxer OpenOffice()
    {
        TestGame.Boot("Office");
        TestGame.Run("key Enter");
        // Single throws unless the new career owns exactly one boxer, so the helper also checks
        // the starting roster.
        return GameData.GetOwnedBoxers().Single();
    }

    /// <summary>
    /// Clocks out and answers what the new day shows (alerts, events, trinkets, dialogues,
    /// tutorials) until the office is free again; returns the alerts' texts and the summary.
    /// </summary>
    private static List<string> ClockOut()
    {
        var seen = new List<string>();
        // The click must return no text; any output fails here, before the loop starts answering
        // panels.
        Assert.Equal("", TestGame.Run("click ClockOut_Button"));

        // Each pass either answers one panel or waits half a second, so sixty passes bound the
        // wait and a day that never frees the office reaches the exception below instead of
        // looping forever.
        for (int i = 0; i < 60; i++)
        {
            string shown = TestGame.Run("show");
            // Alerts and tutorials are answered with Enter before any panel button is looked for.
            if (App.AlertManager.IsOpen || App.TutorialManager.IsOpen)
            {
                // Joins every title and message line, each trimmed and followed by a space, into
                // one string, so one Contains can match words from both: a title line and a
                // message line give "AlertTitle: … AlertMessage: … ".
                seen.Add(shown.Split('\n').Where(l => l.Contains("AlertTitle") || l.Contains("AlertMessage")).Aggregate("", (a, b) => a + b.Trim() + " "));
                TestGame.Run("key Enter");
            }
            else if (shown.Contains("Summary_Close"))
            {
                // First throws if the summary panel is up without a SummaryText line.
                seen.Add(shown.Split('\n').First(l => l.Contains("SummaryText")));
                TestGame.Run("click Summary_Close");
            }
            else if (shown.Contains("DailyEvent_Continue"))
                TestGame.Run("click DailyEvent_Continue");
            else if (shown.Contains("NewTrinket_Continue"))
                TestGame.Run("click NewTrinket_Continue");
            else if (shown.Contains("NewBoxer_Continue"))
            {
                // Recruit lines are kept so a test can count how often a boxer was welcomed.
                seen.Add(shown.Split('\n').First(l => l.Contains("NewBoxerInfo")));
                TestGame.Run("click NewBoxer_Continue");
            }
            else if (shown.Contains("Dialogue_Next"))
            {
                seen.Add(shown.Split('\n').First(l => l.Contains("DialogueLine")));
                TestGame.Run("click Dialogue_Next");
            }
            else if (!Office.BlockInput && !Office.isCurrentlyClockingOut && seen.Any(s => s.Contains("SummaryText")))
                return seen;
            else
                TestGame.Seconds(0.5f);
        }
        // The message joins everything collected with " | ", which shows how far the day got.
        throw new Xunit.Sdk.XunitException("The day did not end: " + string.Join(" | ", seen));
    }

    private static Training Workout(StatsTrainingSO so)
    {
        // Copies the workout and its three stat effects from the asset, so the week test can read
        // the expected rises and falls back from the scheduled Training.
        return new Training(so.workout) { majorIncrease = so.majorIncrease, minorIncrease = so.minorIncrease, minorDecrease = so.minorDecrease };
    }

    [Fact]
    public void ClockingOutSevenTimesDoesTheScheduledWeek()
    {
        Boxer boxer = OpenOffice();
        // Keeps only workouts the starting boxer may do; the schedule below uses indexes 0 to 2,
        // so at least three must qualify.
        StatsTrainingSO[] workouts = App.BoxersManager.StatsTrainings
            .Where(so => ClockTransition.IsWorkout(so.workout) && boxer.GetAvailableWorkouts().Contains((int)so.workout)).ToArray();
        Training rest = new Training(WorkoutType.RestDay);
        // Seven entries with two rest days and repeated workouts, so the loop goes through both
        // the rest branch and the workout branch.
        boxer.SetTrainingsSchedule(new[] { Workout(workouts[0]), Workout(workouts[1]), rest, Workout(workouts[2]), Workout(workouts[0]), rest, Workout(workouts[1]) });
        GameData.Save();
        // Cash and the start date are kept to show that the week costs nothing and moves the
        // calendar exactly seven days.
        int cash = GameData.GetCash();
        LocalDate start = GameData.GetCurrentDate();

        for (int day = 0; day < 7; day++)
        {
            Training today = boxer.GetScheduledTrainings()[0];
            Training tomorrow = boxer.GetScheduledTrainings()[1];
            float energy = boxer.GetEnergy();
            // Stats are read before clocking out; a Null attribute counts as 0 and is never read
            // from the boxer.
            float major = today.majorIncrease == TrainingAttribute.Null ? 0 : boxer.GetStatValueByBoxerAttributes(today.majorIncrease);
            float decrease = today.minorDecrease == TrainingAttribute.Null ? 0 : boxer.GetStatValueByBoxerAttributes(today.minorDecrease);
            // The drain is halved while AGoodNightsSleep is active, the same check the game is
            // expected to make on that day.
            float drain = App.GameManager.ENERGY_DECREASE_PER_WORKOUT * (DailyEventManager.AGoodNightsSleep.IsActive() ? 0.5f : 1f);

            string summary = ClockOut().Last(s => s.Contains("SummaryText"));

            // One day per clock out: after the third pass, elapsed days equal start plus 3.
            Assert.Equal(start.GetElapsedDays + day + 1, GameData.GetCurrentDate().GetElapsedDays);
            Assert.Contains(boxer.GetFullName(), summary);
            // The schedule shifts by one, so yesterday's second slot is now first.
            Assert.Equal(tomorrow.workout, boxer.GetScheduledTrainings()[0].workout);
            if (today.workout == WorkoutType.RestDay)
            {
                // Rest adds ENERGY_GAIN_PER_REST capped at 100: with 95 energy and a gain of 10,
                // the result is 100, not 105.
                Assert.Equal(System.Math.Min(100, energy + App.GameManager.ENERGY_GAIN_PER_REST), boxer.GetEnergy());
                Assert.Contains("Rest day", summary);
            }
            else
            {
                // The drain is added after MathF.Round, which rounds halves to even: 7.5 gives 8
                // and 6.5 gives 6.
                Assert.Equal(energy + System.MathF.Round(drain), boxer.GetEnergy());
                // The major stat rises by the gym's pointGain and the minor decrease drops by half
                // of it, both compared to three decimals to absorb float error.
                Assert.Equal(major + GameData.GetGym().pointGain, boxer.GetStatValueByBoxerAttributes(today.majorIncrease), 3);
                if (today.minorDecrease != TrainingAttribute.Null)
                    Assert.Equal(decrease - GameData.GetGym().pointGain * 0.5f, boxer.GetStatValueByBoxerAttributes(today.minorDecrease), 3);
            }
        }

        // After seven clock outs every slot holds RestDay, so used days are refilled with rest.
        Assert.All(boxer.GetScheduledTrainings(), t => Assert.Equal(WorkoutType.RestDay, t.workout));
        Assert.Equal(cash, GameData.GetCash());
        // Cash is written with US grouping whatever the machine culture: 12345 shows as "Cash:
        // $12,345".
        Assert.Contains("Cash: $" + cash.ToString("N0", CultureInfo.GetCultureInfo("en-US")), TestGame.Run("show"));
        // No clock-out days remain pending once the week is done.
        Assert.Equal(0, GameData.DaysToClockOut);
    }

    [Fact]
    public void TheOfficeShowsTheCashLeftAfterAnExtendedContractAndTheSurprisePackage()
    {
        OpenOffice();
        Staff doctor = GameData.GetDoctor();
        doctor.isHired = true;
        // Hired 28 days back, so the doctor's contract comes due on this clock out, and the 5000
        // cash set below covers the extension.
        doctor.hiredDate = GameData.GetCurrentDate() - 28;
        GameData.SetCash(5000);

        // The summary and the office write the cash in the game's English, not the machine's German.
        CultureInfo machine = CultureInfo.CurrentCulture;
        // German formats 5000 as "5.000" and US as "5,000", so this culture shows whether the
        // texts really use en-US.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        try
        {
            List<string> seen = ClockOut();
            string cash = "Cash: $" + GameData.GetCash().ToString("N0", CultureInfo.GetCultureInfo("en-US"));
            Assert.Contains(seen, s => s.Contains("contract has been extended"));
            Assert.Contains(cash, seen.Last(s => s.Contains("SummaryText")));
            Assert.Contains(cash, TestGame.Run("show"));
        }
        finally
        {
            // Restoring the culture in finally keeps a failed assertion from leaving later tests
            // under de-DE.
            CultureInfo.CurrentCulture = machine;
        }

        // December 10: the surprise package fell due yesterday; paid, its next date is in January.
        GameData.SetCurrentDate(new LocalDate(10, 11, 0));
        // Sets the package due yesterday; the second argument is passed as true.
        GameData.SetSurprisePackage(GameData.GetCurrentDate() - 1, true);
        ClockOut();
        // Once paid, the next due date is 28 days after the day this clock out moved to.
        Assert.Equal(GameData.GetCurrentDate() + 28, GameData.SuprisePackageData.Item1);
        int paid = GameData.GetCash();
        ClockOut();
        // A second clock out leaves cash unchanged, so the package is not charged again before its
        // new date.
        Assert.Equal(paid, GameData.GetCash());
    }

    [Fact]
    public void ClockOutIsRefusedWhileAFightIsBookedToday()
    {
        Boxer boxer = OpenOffice();
        LocalDate today = GameData.GetCurrentDate();
        // The booking is for today, which is what blocks the clock out.
        GameData.AddCalendarEvent(new CalendarEvent(today.GetDeepCopy(), CalendarEventType.FightEvent, new Fight(FightType.Exhibition, boxer.GetId())));

        TestGame.Run("click ClockOut_Button");
        Assert.Contains("You have a fight event today!", TestGame.Run("show"));
        TestGame.Run("key Enter");
        // Three seconds give a clock out time to proceed; the unchanged date shows it never did.
        TestGame.Seconds(3);
        Assert.Equal(today, GameData.GetCurrentDate());

        // With IsAnotherBoxerBooked set, the same refusal uses a different message.
        App.GameManager.IsAnotherBoxerBooked = true;
        TestGame.Run("click ClockOut_Button");
        Assert.Contains("Participate in the scheduled event", TestGame.Run("show"));
        TestGame.Run("key Enter");
        TestGame.Seconds(3);
        Assert.Equal(today, GameData.GetCurrentDate());
    }

    [Fact]
    public void TheLastSkillDayTeachesTheSkillAndARankUnlocksWorkouts()
    {
        Boxer boxer = OpenOffice();
        Training[] week = boxer.GetScheduledTrainings();
        // Only the first slot becomes skill training; the rest of the week stays as it was.
        week[0] = new Training(WorkoutType.SkillTraining);
        boxer.SetTrainingsSchedule(week);
        boxer.SetSkillInTraining(new Skill { prefix = "Iron", suffix = "Chin" });
        // The rank is set before the clock out, which then unlocks Firewalking.
        boxer.SetBoxerRank(BoxerTier.Novice);
        float energy = boxer.GetEnergy();

        List<string> seen = ClockOut();

        int unlocked = seen.FindIndex(s => s.Contains("Training Unlocked") && s.Contains("Firewalking"));
        int learned = seen.FindIndex(s => s.Contains("Skill Learned") && s.Contains("learned Iron Chin"));
        // FindIndex returns -1 when a text is missing, so unlocked >= 0 with learned > unlocked
        // also proves both alerts appeared, unlock first.
        Assert.True(unlocked >= 0 && learned > unlocked, string.Join(" | ", seen));
        Assert.Contains(boxer.GetInnateSkills(), s => s.prefix == "Iron" && s.suffix == "Chin");
        Assert.Null(boxer.GetSkillInTraining());
        Assert.Contains((int)WorkoutType.Firewalking, boxer.GetAvailableWorkouts());
        // The skill day changes energy by ENERGY_DECREASE_PER_SKILL with no rounding.
        Assert.Equal(energy + App.GameManager.ENERGY_DECREASE_PER_SKILL, boxer.GetEnergy());
        // Both notification queues are empty once their alerts have been shown.
        Assert.Empty(GameData.GetLearnedSkillNotifications());
        Assert.Empty(GameData.GetUnlockedTrainings());
    }

    [Fact]
    public void AnExpiredContractIsOfferedAndDecliningTerminatesIt()
    {
        OpenOffice();
        Trainer trainer = GameData.GetTrainer();
        trainer.name = "Anthony Robinson";
        trainer.isHired = true;
        // Hired 27 days back, so the contract has run out by the next day.
        trainer.hiredDate = GameData.GetCurrentDate() + (-27);

        TestGame.Run("click ClockOut_Button");
        TestGame.Seconds(3);
        string shown = TestGame.Run("show");
        Assert.Contains("Anthony Robinson's contract has expired", shown);
        // The offer quotes the Amateur monthly staff cost.
        Assert.Contains("$" + StaffsManager.StaffMonthlyCost(BoxerTier.Amateur), shown);

        // Escape declines the offer, which ends the contract and clears isHired.
        TestGame.Run("key Escape");
        Assert.Contains("Anthony Robinson's contract has been terminated.", TestGame.Run("show"));
        Assert.False(trainer.isHired);
    }

    [Fact]
    public void DailyEventsStartByNameOnlyWhenTheyQualify()
    {
        OpenOffice();
        DailyEvent hike = DailyEventManager.SkillTrainingPriceHike;

        // Without a hired trainer the price hike does not qualify and cannot be started.
        Assert.False(DailyEventManager.TryGetDailyEvent(hike.Name, out _));
        GameData.GetTrainer().isHired = true;
        // Starting by display name returns the same instance the manager exposes and makes it
        // active.
        Assert.True(DailyEventManager.TryGetDailyEvent(hike.Name, out DailyEvent ev));
        Assert.Same(hike, ev);
        Assert.True(hike.IsActive());
        // The field's identifier is not accepted as a name; only Name matches.
        Assert.False(DailyEventManager.TryGetDailyEvent("SkillTrainingPriceHike", out _));
        DailyEventManager.GetQualifiedDailyEvents(out List<DailyEvent> qualified);
        // An event already running is left out of the qualified list.
        Assert.DoesNotContain(hike, qualified);

        // Twenty-eight days later the hike is no longer active.
        GameData.SetCurrentDate(GameData.GetCurrentDate() + 28);
        Assert.False(hike.IsActive());
        GameData.SetCurrentDate(GameData.GetCurrentDate() + (-1));
        // A day back it would be active again, so ResetSavedData is what makes it inactive here.
        hike.ResetSavedData();
        Assert.False(hike.IsActive());
        Assert.False(DailyEventManager.TryGetDailyEvent("No such event", out _));
    }

    [Fact]
    public void JanesGiftShowsTheEventAndThenTheTrinket()
    {
        OpenOffice();

        Office.PlayDailyEvent("Jane's Gift");
        Assert.Contains("DailyEventTitle: Jane's Gift", TestGame.Run("show"));
        Trinket trinket = GameData.GetOwnedTrinkets().Single();
        // wasPresented stays false until the trinket panel is actually shown.
        Assert.False(trinket.wasPresented);

        // Enter closes the event panel and opens the trinket panel, which marks the trinket
        // presented.
        TestGame.Run("key Enter");
        string shown = TestGame.Run("show");
        Assert.DoesNotContain("DailyEventTitle", shown);
        Assert.Contains("NewTrinketName: " + trinket.Name, shown);
        Assert.Contains("in fights", shown);
        Assert.True(trinket.wasPresented);

        TestGame.Run("click NewTrinket_Continue");
        Assert.DoesNotContain("NewTrinketName", TestGame.Run("show"));
        Assert.False(Office.BlockInput);
    }

    [Fact]
    public void ThreeWeeksWithoutAFightBringTheBoxerToTheOffice()
    {
        Boxer boxer = OpenOffice();
        // Twenty-one days, three weeks, since the last fight triggers the boxer's visit on the
        // next clock out.
        boxer.SetLastFightDate(GameData.GetCurrentDate() + (-21));

        List<string> seen = ClockOut();

        // The visit resets the last fight date to the new day, so it does not repeat every day.
        Assert.Equal(GameData.GetCurrentDate(), boxer.GetLastFightDate());
        Assert.Contains(seen, s => s.Contains("weeks since my last fight") || s.Contains("nobody to hit"));
        Assert.DoesNotContain("DialogueLine", TestGame.Run("show"));
        Assert.False(Office.BlockInput);
        // Down moving the selection shows the office takes input after the dialogue.
        TestGame.Run("key Down");
        Assert.Contains("[selected]", TestGame.Run("show"));
    }

    [Fact]
    public void TheMenuKeysStillWorkAfterTheStreamingPanelTakesTheSelection()
    {
        OpenOffice();
        // Three seconds in, MuxyManager selects its hidden "Get a PIN" button.
        TestGame.Seconds(4);
        TestGame.Run("key Down");
        Assert.Contains("\"Gym\" [selected]", TestGame.Run("show"));
    }

    [Fact]
    public void ARecruitIsWelcomedOnceAfterTheDay()
    {
        OpenOffice();
        Boxer recruit = App.BoxersManager.GenerateBoxer(BoxerTier.Amateur, "Rocky", "Tester", false, false, true, false);
        // With the last fight today, the recruit is far from the three weeks that bring a boxer to
        // the office.
        recruit.SetLastFightDate(GameData.GetCurrentDate());
        GameData.AddBoxer(recruit);

        List<string> seen = ClockOut();

        // Single fails on zero or on repeated welcomes within one day.
        Assert.Single(seen, s => s.Contains("NewBoxerInfo: Rocky Tester"));
        Assert.True(recruit.GetWelcomed());
        // The welcome is stored on the recruit, so a second day shows none.
        Assert.DoesNotContain(ClockOut(), s => s.Contains("NewBoxerInfo"));
    }

    [Fact]
    public void TheOfficeListsOpenAndGoBack()
    {
        Boxer boxer = OpenOffice();
        GameData.SetOfficeRecordStar(true);
        // The star is drawn only after UpdateRecordStars reads the saved flag.
        Office.UpdateRecordStars();
        Assert.Contains("RecordStar: *", TestGame.Run("show"));

        TestGame.Run("click Boxers_Button");
        string shown = TestGame.Run("show");
        Assert.Contains("BoxerListLayout_List: " + boxer.GetFullName(), shown);
        Assert.IsType<OfficeBoxerListUI>(Office.CurrentLayout);
        TestGame.Run("key Escape");
        Assert.DoesNotContain("BoxerListLayout_List", TestGame.Run("show"));
        Assert.IsType<OfficeMainLayout>(Office.CurrentLayout);

        TestGame.Run("click Trinkets_Button");
        Assert.Contains("TrinketsLayout_List: No trinkets yet.", TestGame.Run("show"));
        TestGame.Run("click TrinketsLayout_Back");
        Assert.IsType<OfficeMainLayout>(Office.CurrentLayout);

        TestGame.Run("click Records_Button");
        shown = TestGame.Run("show");
        Assert.Contains("RecordsLayout_List: Damage in match: --", shown);
        TestGame.Run("key Escape");
        shown = TestGame.Run("show");
        Assert.DoesNotContain("RecordsLayout_List", shown);
        // Leaving the records clears both the drawn star and the saved flag.
        Assert.DoesNotContain("RecordStar", shown);
        Assert.False(GameData.OfficeRecordStar());

        // A menu button assigned for the highlight is the one selected.
        UnityEngine.GameObject trinkets = UnityEngine.GameObject.Find("Trinkets_Button");
        Office.AssignedHighlightButton = trinkets;
        // The half-second wait lets the highlight settle before the selection is read.
        Office.HighlightAButtonInMenu();
        TestGame.Seconds(0.5f);
        Assert.Same(trinkets, App.InputManager.GetCurrentSelection());
    }

    [Fact]
    public void AClockOutCutShortCarriesOnWhenTheOfficeOpens()
    {
        Boxer boxer = OpenOffice();
        LocalDate today = GameData.GetCurrentDate();
        // Two pending days are saved to be played when the office next opens.
        GameData.DaysToClockOut = 2;
        GameData.Save();

        // Boots the saved career instead of starting a new one.
        TestGame.Boot("Office", newCareer: false);
        TestGame.Seconds(4);

        // A daily event (and its trinket) may come before the summary.
        string shown = TestGame.Run("show");
        for (int i = 0; i < 3 && !shown.Contains("SummaryText"); i++)
        {
            TestGame.Run("key Enter");
            shown = TestGame.Run("show");
        }
        string summary = shown.Split('\n').First(l => l.Contains("SummaryText"));
        // Splitting on the text yields n+1 pieces for n occurrences, so 3 pieces mean two rest
        // days in one summary.
        Assert.Equal(2, summary.Split(boxer.GetFullName() + ": Rest day").Length - 1);
        // Both pending days were played, moving the date by two.
        Assert.Equal(today.GetElapsedDays + 2, GameData.GetCurrentDate().GetElapsedDays);
        Assert.Equal(0, GameData.DaysToClockOut);
    }
}
