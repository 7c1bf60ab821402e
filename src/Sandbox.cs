/*
 * A debug scene for driving career-mode systems by hand from UI buttons. Start hides the grid and
 * leaves only the first init button usable; that button calls InitGame, which loads data
 * asynchronously, and OnDataLoaded then swaps which buttons can be pressed. TestNewGame or
 * TestSelectFirstBoxer fill the shared boxer field that the training, clinic, lounge and status
 * methods read. Methods that change cash, energy or stress call LogGameStatus afterwards so
 * debugText shows the new values.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using TMPro;
using System.Text;
using jalnenia;

public class Sandbox : MonoBehaviour
{
    [SerializeField] private GameMode gameMode;
    [SerializeField] private GameObject grid;
    /// <summary>
    /// Index 0 is the load button, and Start needs at least one entry; the other buttons stay
    /// locked until data has loaded.
    /// </summary>
    [SerializeField] private Button[] initButtons;
    [SerializeField] private Text debugText;
    
    //TRAINING
    private Boxer boxer;
    [Header("TRAINING RELATED")]
    [SerializeField] private StatsTrainingSO[] statsTrainings;
    [SerializeField] private BoxerSkillPrefixSO[] skillPrefixTrainings;
    [SerializeField] private BoxerSkillSuffixSO[] skillSuffixTrainings;
    /// <summary>
    /// These are the pools that TestAddInnateSkills draws from. GetAvailableSkillTrainings adds to
    /// them through Utils.AddSkills and does not clear them first.
    /// </summary>
    [SerializeField] private List<BoxerSkillPrefixSO> prefixes = new List<BoxerSkillPrefixSO>();
    [SerializeField] private List<BoxerSkillSuffixSO> suffixes = new List<BoxerSkillSuffixSO>();

    //TREATMENT & THERAPY
    [Header("CLINIC AND LOUNGE RELATED")]
    [SerializeField] private GameObject treatmentOptions;
    [SerializeField] private GameObject therapiesOptions;
    /// <summary>
    /// Indexed by the int that the panel buttons pass in, so each button's index must be within
    /// these arrays.
    /// </summary>
    [SerializeField] private ClinicTreatmentSO[] clinicTreatments;
    [SerializeField] private LoungeTherapySO[] loungeTherapies;

    //FACILITIES
    [Header("FACILITIES RELATED")]
    [SerializeField] private FacilitySO gymUpgrades;
    [SerializeField] private FacilitySO clinicUpgrades;
    [SerializeField] private FacilitySO loungeUpgrades;

    private void Awake()
    {
        // A null App.GameManager means this scene was opened without initialization, so the
        // initialization scene loads in its place.
        if (App.GameManager == null)
        {
            SceneManager.LoadScene(SceneName.Initialization.ToString());
            return;
        }
    }

    private void Start()
    {
        // The test grid stays hidden until TestSelectFirstBoxer has a boxer to act on.
        grid.SetActive(false);
        foreach (Button x in initButtons)
        {
            x.interactable = false;
        }
        // Only the load button can be pressed at first.
        initButtons[0].interactable = true;
    }
    /// <summary>
    /// This is async void so a button can call it. The handler is subscribed before LoadAllAsync
    /// starts so that an OnLoadedAll raised during the load still reaches it.
    /// </summary>
    public async void InitGame()
    {
        DataManager.OnLoadedAll += OnDataLoaded;
        await DataManager.LoadAllAsync(gameMode);
    }

    /// <summary>
    /// This reverses Start: it unlocks the test buttons and locks the load button. It then
    /// unsubscribes so that a later load does not run it again.
    /// </summary>
    private void OnDataLoaded()
    {        
        foreach (Button x in initButtons)
        {
            x.interactable = true;
        }
        initButtons[0].interactable = false;

        DataManager.OnLoadedAll -= OnDataLoaded;
    }


    /// <summary>
    /// Creates a fresh career save, adds five generated amateur rivals and one owned amateur boxer,
    /// then selects a boxer through TestSelectFirstBoxer.
    /// </summary>
    public void TestNewGame()
    {
        DataManager.NewGame(GameMode.CareerMode);

        for (int i = 0; i < 5; i++)
        {
            GameData.AddRival(App.BoxersManager.GenerateBoxer(BoxerTier.Amateur, "", "", true, false, false, false));
        }

        boxer = App.BoxersManager.GenerateBoxer(BoxerTier.Amateur, "", "", false, false, false, false);
        GameData.AddBoxer(boxer);

        TestSelectFirstBoxer();
    }

    /// <summary>
    /// Takes the first owned boxer, so at least one must exist. That holds after TestNewGame or
    /// after loading a save that has boxers.
    /// </summary>
    public void TestSelectFirstBoxer()
    {
        boxer = GameData.GetOwnedBoxers()[0];
        grid.SetActive(true);
        LogGameStatus();
    }

    public void TestAddMoney()
    {
        App.GameManager.CreditMoney(500);
        LogGameStatus();
    }
    /// <summary>
    /// Rebuilds the whole text on every call: stats, energy, stress and tier, then a blank line,
    /// then cash. It needs boxer to be set.
    /// </summary>
    private void LogGameStatus()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(boxer.ShowBoxerStats()).AppendLine()
            .Append("Energy: ").Append(boxer.GetEnergy()).AppendLine()
            .Append("Stress: ").Append(boxer.GetStress()).AppendLine()
            .Append("Tier: ").Append(boxer.GetBoxerRank()).AppendLine().AppendLine()
            .Append("Cash: ").Append(GameData.GetCash());

        debugText.text = sb.ToString();
    }

    /// <summary>
    /// Overwrites the boxer's schedule with seven fixed workouts, one for each schedule slot,
    /// starting with a rest day.
    /// </summary>
    public void TestAddTrainingStats()
    {
        Training[] trainingSchedule = new Training[]
        {
            new Training(WorkoutType.RestDay),
            new Training(WorkoutType.Archery),
            new Training(WorkoutType.BattingCage),
            new Training(WorkoutType.Catch),
            new Training(WorkoutType.Cycling),
            new Training(WorkoutType.Firewalking),
            new Training(WorkoutType.FlyCatching)
        };

        boxer.SetTrainingsSchedule(trainingSchedule);
    }

    /// <summary>
    /// Picks a random prefix and suffix and books a week of skill training. It stops early if
    /// either pool is empty or if a fight falls within the week. Booking clears the boxer's gym
    /// schedule, drops the stat-training events in that week and adds seven skill-training events.
    /// </summary>
    public void TestAddInnateSkills()
    {
        GetAvailableSkillTrainings();

        if (prefixes.Count == 0)
        {
            Debug.Log("<color=red>No available Skill Prefixes</color>");
            return;
        }

        if (suffixes.Count == 0)
        {
            Debug.Log("<color=red>No available Skill Suffixes</color>");
            return;
        }
        // The int overload of Random.Range excludes its upper bound, so with 3 prefixes the index
        // is 0, 1 or 2.
        int random = UnityEngine.Random.Range(0, prefixes.Count);
        BoxerSkillPrefixSO prefix = prefixes[random];

        Debug.Log("<color=red>chosenPrefix: " + prefix.prefix + "</color>");

        random = UnityEngine.Random.Range(0, suffixes.Count);
        BoxerSkillSuffixSO suffix = suffixes[random];

        Debug.Log("<color=red>chosenSuffix: " + suffix.suffix + "</color>");

        Skill skillToTrain = new Skill();
        skillToTrain.prefix = prefix.prefix;
        skillToTrain.suffix = suffix.suffix;

        //CHECK IF BOXER ALREADY HAS THE SKILL AS INNATE SKILL
        IList<Skill> innateSkills = boxer.GetInnateSkills();
        if (innateSkills != null)
        {
            foreach (Skill x in innateSkills)
            {
                // Requirements are only checked when the boxer already has this exact prefix and
                // suffix as an innate skill; failing either one aborts before anything is booked.
                if (x.prefix == skillToTrain.prefix && x.suffix == skillToTrain.suffix)
                {
                    if (!Utils.CheckSkillRequirement(prefix.statRequirement, prefix.requirementAmount, boxer)
                        || !Utils.CheckSkillRequirement(suffix.statRequirement, suffix.requirementAmount, boxer))
                    {
                        Debug.Log("<color=red>Requirements weren't fulfilled</color>");
                        return;
                    }
                }
            }
        }

        // Builds events for today and the next six days. futureDate advances only from the second
        // pass on and each event gets its own copy, so from day 10 the events fall on days 10 to
        // 16 and futureDate ends on 16.
        LocalDate currentDate = GameData.GetCurrentDate();
        LocalDate futureDate = currentDate.GetDeepCopy();
        List<CalendarEvent> trainingEvents = new List<CalendarEvent>();
        for (int i = 0; i < 7; i++)
        {
            if (i > 0)
            {
                futureDate++;
            }
            trainingEvents.Add(new CalendarEvent(futureDate.GetDeepCopy(), CalendarEventType.SkillTrainingEvent));
        }
        // The window includes both ends, so a fight today or on the last training day still blocks
        // the booking.
        List<CalendarEvent> eventCalendar = GameData.GetCalendar().Where(c => c.date >= currentDate && c.date <= futureDate).ToList();
        var fightEvent = eventCalendar.Where(e => e.calendarEvent == CalendarEventType.FightEvent);

        //CHECK IF THE THERE'S ALREADY A FIGHT PLANNED FOR THE WEEK
        if (fightEvent != null && fightEvent.Count() > 0)
        {
            Debug.Log("<color=red>Can't undergo a skill training because there is a fight scheduled for the week</color>");
            return;
        }

        //REMOVE THE BOXER'S SCHEDULED GYM TRAININGS
        boxer.SetTrainingsSchedule(null);

        //CHECK IF THE THERE'S ALREADY ANY OTHER TRAINING PLANNED FOR THE WEEK
        var statTrainingEvent = eventCalendar.Where(e => e.calendarEvent == CalendarEventType.StatTrainingEvent);
        // The loop enumerates eventCalendar, a separate list made by ToList, so removing events
        // from the game calendar does not disturb the loop.
        if (statTrainingEvent != null && statTrainingEvent.Count() > 0)
        {
            foreach (var x in statTrainingEvent)
            {
                GameData.RemoveCalendarEvent(x);
            }
        }

        foreach (var x in trainingEvents)
        {
            GameData.AddCalendarEvent(x);
        }
        Debug.Log("<color=red>SKILL TRAINING SUCCESFULLY SCHEDULED!!!</color>");
    }

    /// <summary>
    /// Every configured prefix and suffix asset is offered to Utils.AddSkills together with its
    /// stat requirement, its amount and the current boxer.
    /// </summary>
    private void GetAvailableSkillTrainings()
    {
        foreach (BoxerSkillPrefixSO skill in skillPrefixTrainings)
        {
            Utils.AddSkills(prefixes, skill, skill.statRequirement, skill.requirementAmount, boxer);
        }

        foreach (BoxerSkillSuffixSO skill in skillSuffixTrainings)
        {
            Utils.AddSkills(suffixes, skill, skill.statRequirement, skill.requirementAmount, boxer);
        }
    }

    public void TestAdvanceDay()
    {
        Debug.Log($"<color=red>Month: {Mathf.FloorToInt(1.2857142857142856f)}</color>");
        Debug.Log($"<color=red>Day: {8f}</color>");
    }

    /// <summary>
    /// The treatment panel opens only when a doctor is hired, is working today, and the boxer has
    /// no treatment recorded for today; DoTreatment records it with SetTreatment(true).
    /// </summary>
    public void TestTreatment()
    {
        Doctor doctor = GameData.GetDoctor();
        if (doctor == null || !doctor.isHired)
        {
            Debug.Log($"<color=red>You don't have a doctor. Please, hire one and try again!</color>");
            return;
        }

        if (!doctor.isWorking)
        {
            Debug.Log($"<color=red>The doctor isn't working today!</color>");
            return;
        }

        if (boxer.HasDoneTreatment())
        {
            Debug.Log($"<color=red>Boxers can only be treated at the Clinic once per day!</color>");
            return;
        }

        treatmentOptions.SetActive(true);
    }

    /// <summary>
    /// The rank check runs before the cost check, so a locked treatment never takes money.
    /// </summary>
    public void TestDoTreatment(int i)
    {
        if (boxer.GetBoxerRank() < clinicTreatments[i].unlockTier)
        {
            Debug.Log($"<color=red>Unlocked at {clinicTreatments[i].unlockTier} Rank.</color>");
            return;
        }

        if (CanAffordTreatment(clinicTreatments[i].GetCost()))
        {
            DoTreatment(clinicTreatments[i].energyRestore);
        }
    }

    /// <summary>
    /// Besides checking, this debits the cost when cash is at least the cost, so true means payment
    /// has already happened and the caller only applies the effect. Cash equal to the cost is
    /// enough.
    /// </summary>
    private bool CanAffordTreatment(int cost)
    {
        if (GameData.GetCash() < cost)
        {
            Debug.Log($"<color=red>Not enough money...</color>");
            return false;
        }

        App.GameManager.DebitMoney(cost);
        LogGameStatus();

        return true;
    }
    /// <summary>
    /// Adds the energy and marks the boxer as treated, which TestTreatment later reads through
    /// HasDoneTreatment.
    /// </summary>
    private void DoTreatment(int energyAmount)
    {
        boxer.AddEnergy(energyAmount);
        boxer.SetTreatment(true);

        LogGameStatus();
    }

    /// <summary>
    /// Mirrors TestTreatment for the lounge: it needs a hired therapist working today and no
    /// therapy recorded for the boxer today.
    /// </summary>
    public void TestTherapy()
    {
        Therapist therapist = GameData.GetTherapist();
        if (therapist == null || !therapist.isHired)
        {
            Debug.Log($"<color=red>You don't have a therapist. Please, hire one and try again!</color>");
            return;
        }

        if (!therapist.isWorking)
        {
            Debug.Log($"<color=red>The therapist isn't working today!</color>");
            return;
        }

        if (boxer.HasDoneTherapy())
        {
            Debug.Log($"<color=red>Boxers can only stay at the Lounge to relive stress once per day!</color>");
            return;
        }

        therapiesOptions.SetActive(true);
    }

    public void TestDoTherapy(int i)
    {
        if (boxer.GetBoxerRank() < loungeTherapies[i].unlockTier)
        {
            Debug.Log($"<color=red>Unlocked at {loungeTherapies[i].unlockTier} Rank.</color>");
            return;
        }

        if (CanAffordTherapy(loungeTherapies[i].GetCost()))
        {
            DoTherapy(loungeTherapies[i].stressReduce);
        }
    }

    /// <summary>
    /// Like CanAffordTreatment, this debits the cost whenever it returns true.
    /// </summary>
    private bool CanAffordTherapy(int cost)
    {
        if (GameData.GetCash() < cost)
        {
            Debug.Log($"<color=red>Not enough money...</color>");
            return false;
        }

        App.GameManager.DebitMoney(cost);
        LogGameStatus();        

        return true;
    }
    private void DoTherapy(int amount)
    {
        // Stress is lowered by adding the negated amount; a stressReduce of 10 calls
        // AddStress(-10).
        boxer.AddStress(-amount);
        boxer.SetTherapy(true);

        LogGameStatus();
    }

    public void TestImproveGym()
    {
        ImproveFacility(GameData.GetGym(), gymUpgrades);
    }

    public void TestImproveClinic()
    {
        ImproveFacility(GameData.GetClinic(), clinicUpgrades);
    }

    public void TestImproveLounge()
    {
        ImproveFacility(GameData.GetLounge(), loungeUpgrades);
    }
    /// <summary>
    /// Raises a facility by one BoxerTier step and reads the cost and point gain at the new rank's
    /// numeric value; for example, rank value 1 reads facilityRank[2]. facilityRank therefore needs
    /// an entry for each reachable tier. Money is debited before the rank changes, and WorldClass
    /// stops further upgrades.
    /// </summary>
    private void ImproveFacility(Facilities facilities, FacilitySO facilitySO)
    {
        if (facilities.rank == BoxerTier.WorldClass)
        {
            Debug.Log($"<color=red>Facility is at max rank!</color>");
            return;
        }
        int nextRank = (int)facilities.rank + 1;
        int cost = facilitySO.facilityRank[nextRank].cost;

        if (GameData.GetCash() < cost)
        {
            Debug.Log($"<color=red>Not enough money...</color>");
            return;
        }

        App.GameManager.DebitMoney(cost);
        LogGameStatus();

        facilities.rank = (BoxerTier)nextRank;
        facilities.pointGain = facilitySO.facilityRank[nextRank].pointGain;
        // The save task is discarded rather than awaited, so the method returns before saving
        // finishes.
        _ = DataManager.SaveGameAsync(GameData.GetGameMode());
        Debug.Log($"<color=red>Facility improved!</color>");
    }

    /// <summary>
    /// Books an exhibition fight for the current boxer on day 1 of the current month.
    /// </summary>
    public void Test()
    {
        LocalDate currentDate = GameData.GetCurrentDate();
        GameData.AddCalendarEvent(new CalendarEvent(new LocalDate(1, currentDate.Month, currentDate.Year), CalendarEventType.FightEvent, new Fight(FightType.Exhibition, boxer.GetId())));
    }
}
