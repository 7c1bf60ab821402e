using System;
using System.Collections.Generic;
using System.Linq;

namespace jalnenia
{
    /// <summary>
    /// The career save: everything one game of a mode keeps between sessions. DataManager loads or
    /// creates it as Current, and the static accessors below read and change Current.
    /// </summary>
    [Serializable]
    public class GameData
    {
        public const int STARTING_CASH = 1000;

        public static GameData Current { get; internal set; }

        private GameMode gameMode;
        private LocalDate currentDate = new LocalDate(1, 0, 1);
        private int cash = STARTING_CASH;

        private List<Boxer> ownedBoxers = new List<Boxer>();
        private List<Boxer> rivals = new List<Boxer>();
        private List<CalendarEvent> calendar = new List<CalendarEvent>();
        private List<Trinket> trinkets = new List<Trinket>();

        private Trainer trainer = new Trainer();
        private Doctor doctor = new Doctor();
        private Therapist therapist = new Therapist();
        private Secretary secretary = new Secretary();
        private Manager manager = new Manager();

        private Facilities gym = new Facilities();
        private Facilities clinic = new Facilities();
        private Facilities lounge = new Facilities();

        private List<string> tutorialsCompleted = new List<string>();
        private StoryScenario storyScenario;
        private Dictionary<string, int> scenarioData = new Dictionary<string, int>();
        private int storyScheduledFights;

        private int muxySaveSlot = -1;
        private LocalDate trinketTriggerDate;
        private LocalDate eventTriggerDate;

        private List<UnlockedTrainingNotification> unlockedTrainings = new List<UnlockedTrainingNotification>();
        private List<LearnedSkillNotification> learnedSkillNotifications = new List<LearnedSkillNotification>();

        private int daysToClockOut;
        private bool officeRecordStar;
        private bool showChampionshipPopup;
        private LocalDate surprisePackageDate = new LocalDate(1, 0, 1);
        private bool surprisePackage;

        public GameData()
        {
        }

        public GameData(GameMode mode)
        {
            gameMode = mode;
        }

        public static void Save()
        {
            DataManager.SaveGame(Current.gameMode);
        }

        #region Career
        public static GameMode GetGameMode() => Current.gameMode;
        public static LocalDate GetCurrentDate() => Current.currentDate;
        public static int GetCash() => Current.cash;
        public static void SetCash(int cash) => Current.cash = cash;

        /// <summary>
        /// Moves the career to the date (a new day after clocking out).
        /// </summary>
        public static void SetCurrentDate(LocalDate date) => Current.currentDate = date;

        public static bool GetTutorialCompleted(string key) => Current.tutorialsCompleted.Contains(key);

        public static void SetTutorialCompleted(string key, bool value = true)
        {
            Current.tutorialsCompleted.Remove(key);
            if (value)
                Current.tutorialsCompleted.Add(key);
        }

        /// <summary>
        /// Days of a multi-day clock-out still to pass; the office resumes it when it opens.
        /// </summary>
        public static int DaysToClockOut
        {
            get => Current.daysToClockOut;
            set => Current.daysToClockOut = value;
        }

        public static bool OfficeRecordStar() => Current.officeRecordStar;
        public static void SetOfficeRecordStar(bool value) => Current.officeRecordStar = value;
        public static bool ShowChampionshipPopup => Current.showChampionshipPopup;
        public static void SetShowChampionshipPopup(bool value) => Current.showChampionshipPopup = value;

        /// <summary>
        /// The date of the surprise package's next payment and whether it is subscribed.
        /// </summary>
        public static (LocalDate, bool) SuprisePackageData => (Current.surprisePackageDate, Current.surprisePackage);

        public static void SetSurprisePackage(LocalDate date, bool value)
        {
            Current.surprisePackageDate = date;
            Current.surprisePackage = value;
        }
        #endregion

        #region Boxers
        /// <summary>
        /// The live list: removing a boxer (TurnOwnedBoxerToRival) shrinks the list callers hold.
        /// </summary>
        public static List<Boxer> GetOwnedBoxers() => Current.ownedBoxers;

        /// <summary>
        /// A boxer joins the agency; one that never fought counts its days without fights from
        /// today.
        /// </summary>
        public static void AddBoxer(Boxer boxer)
        {
            if (boxer.GetLastMatchResults() == null)
                boxer.SetLastFightDate(GetCurrentDate());
            Current.ownedBoxers.Add(boxer);
        }

        public static void AddRival(Boxer boxer) => Current.rivals.Add(boxer);

        public static void TurnOwnedBoxerToRival(Boxer boxer)
        {
            if (Current.ownedBoxers.Remove(boxer))
                Current.rivals.Add(boxer);
        }

        /// <summary>
        /// The highest rank among the owned boxers (Amateur with none).
        /// </summary>
        public static BoxerTier GetHighestRank()
        {
            return Current.ownedBoxers.Count == 0 ? BoxerTier.Amateur : Current.ownedBoxers.Max(b => b.GetBoxerRank());
        }
        #endregion

        #region Trinkets
        public static List<Trinket> GetOwnedTrinkets() => Current.trinkets;
        public static void AddTrinket(Trinket trinket) => Current.trinkets.Add(trinket);
        public static void RemoveTrinket(Trinket trinket) => Current.trinkets.Remove(trinket);
        #endregion

        #region Calendar
        public static List<CalendarEvent> GetCalendar() => Current.calendar;
        public static void AddCalendarEvent(CalendarEvent e) => Current.calendar.Add(e);
        public static void RemoveCalendarEvent(CalendarEvent e) => Current.calendar.Remove(e);
        #endregion

        #region Staff and facilities
        public static Trainer GetTrainer() => Current.trainer;
        public static Doctor GetDoctor() => Current.doctor;
        public static Therapist GetTherapist() => Current.therapist;
        public static Secretary GetSecretary() => Current.secretary;
        public static Manager GetManager() => Current.manager;

        public static Facilities GetGym() => Current.gym;
        public static Facilities GetClinic() => Current.clinic;
        public static Facilities GetLounge() => Current.lounge;
        #endregion

        #region Story
        public static StoryScenario GetCurrentStoryScenario() => Current.storyScenario;

        public static int StoryScheduledFights
        {
            get => Current.storyScheduledFights;
            set => Current.storyScheduledFights = value;
        }

        /// <summary>
        /// A value the story scenario keeps by name; 0 when never set.
        /// </summary>
        public static int GetScenarioData(string key) => Current.scenarioData.TryGetValue(key, out int value) ? value : 0;

        public static void SetScenarioData(string key, int value) => Current.scenarioData[key] = value;
        #endregion

        #region Muxy
        public static int MuxyCurrentSaveSlot => Current.muxySaveSlot;

        /// <summary>
        /// Ties Muxy's results to the save slot now in use.
        /// </summary>
        public static void InitializeMuxySaveSlot() => Current.muxySaveSlot = DataManager.CurrentSaveSlot;

        /// <summary>
        /// When the next trinket poll is due; null when none is planned or no career is loaded.
        /// </summary>
        public static LocalDate TrinketTriggerDate => Current?.trinketTriggerDate;
        public static void SetTrinketTriggerDate(LocalDate date) => Current.trinketTriggerDate = date;

        /// <summary>
        /// When the next event poll is due; null when none is planned or no career is loaded.
        /// </summary>
        public static LocalDate EventTriggerDate => Current?.eventTriggerDate;
        public static void SetEventTriggerDate(LocalDate date) => Current.eventTriggerDate = date;
        #endregion

        #region Notifications
        public static List<UnlockedTrainingNotification> GetUnlockedTrainings() => Current.unlockedTrainings;
        public static void AddUnlockedTraining(UnlockedTrainingNotification n) => Current.unlockedTrainings.Add(n);
        public static void ClearUnlockedTrainings() => Current.unlockedTrainings.Clear();
        public static List<LearnedSkillNotification> GetLearnedSkillNotifications() => Current.learnedSkillNotifications;
        public static void AddLearnedSkillNotification(LearnedSkillNotification n) => Current.learnedSkillNotifications.Add(n);
        public static void ClearLearnedSkillNotifications() => Current.learnedSkillNotifications.Clear();
        #endregion
    }
}
