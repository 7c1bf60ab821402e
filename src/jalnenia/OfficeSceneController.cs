/*
 * Runs the office hub scene. Start and OnEnable set up the scene and sprites, then send the player
 * into a tutorial, a story scene, a clock-out or the normal menu. StartNewDay fills the
 * dailyMessages queue in a fixed order, and CheckDailyMessages shows those messages one alert at a
 * time. Each alert's callback calls CheckDailyMessages again, so the chain steps through the
 * queue. When the queue is empty it moves on to a daily event, recruitment or the summary report.
 * Closing the summary leads on to surprise-package payment, trinket prompts and boxer dialogues.
 * BlockInput is raised while a prompt or dialogue is open and lowered again by its close callback.
 */
namespace jalnenia
{
    using I2.Loc;
    using MoreMountains.Feedbacks;
    using MoreMountains.Tools;
    using MoreUI;
    using Muxy;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using TMPro;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    /// <summary>
    /// Sub-layouts are read by fixed index from the inherited layouts array, and input is gated by
    /// the inherited BlockInput flag.
    /// </summary>
    public class OfficeSceneController : SceneController
    {
        [SerializeField] private ClockOutHandler clockOutHandler;
        [SerializeField] private DateCurrencyUI dateCurrencyUI;
        [SerializeField] private DailyEventUI dailyEventUI;
        [SerializeField] private UnityEngine.UI.Image staffImage;
        [SerializeField] private UnityEngine.UI.Image managerImage;
        [SerializeField] private UnityEngine.UI.Image background;
        [SerializeField] private ButtonCondition scheduleOption;
        [SerializeField] private NewBoxerPromptUI newBoxerPrompt;
        [SerializeField] private NewTrinketPromptUI newTrinketPrompt;
        [SerializeField] private NewBoxerSpritePrompt newBoxerSpritePrompt;
        /// <summary>
        /// Needs at least six sprites, because Start reads indices 0 through 5 depending on game
        /// mode and story scenario.
        /// </summary>
        [SerializeField] private Sprite[] officeBackgrounds;
        [SerializeField] private SummaryReportUI summaryReportUI;
        [SerializeField] private OfficeDialogueUI storyDialogueUI;
        /// <summary>
        /// Both dialogue arrays must be non-empty, since PlayBoxerDialogue picks an entry with
        /// Random.Range over the array length.
        /// </summary>
        [SerializeField] private OfficeDialogueSO[] noFightsDialogues;
        [SerializeField] private OfficeDialogueSO[] championshipWonDialogues;
        [Header("SELECTION RELATED")] [SerializeField] private CustomButton recruitmentButton;
        [SerializeField] private CustomButton scheduleButton;
        [SerializeField] private CustomButton clockoutButton;
        [SerializeField] private GameObject[] recordStarsUI;
        [Header("QUEST NOTIFICATION")]
        [SerializeField] private PrizedFightsStoryProgress prizedFightNotification;

        /// <summary>
        /// The layouts array must hold the main, trinkets, achievements, boxer-list and records
        /// layouts at indices 0 to 4. A mismatched type at an index makes the as cast return null.
        /// </summary>
        private OfficeMainLayout officeMainLayout { get { return layouts[0] as OfficeMainLayout; } }
        public OfficeMainLayout MainLayout => officeMainLayout;
        private TrinketsSelectionLayout trinketsLayout { get { return layouts[1] as TrinketsSelectionLayout; } }
        private AchievementSelectionLayout achievementsLayout { get { return layouts[2] as AchievementSelectionLayout; } }
        public AchievementSelectionLayout AchievementsLayout => achievementsLayout;
        private OfficeBoxerListUI officeBoxerListUI { get { return layouts[3] as OfficeBoxerListUI; } }

        private RecordSelectionLayout recordsLayout { get { return layouts[4] as RecordSelectionLayout; } }
        public RecordSelectionLayout RecordsLayout => recordsLayout;

        /// <summary>
        /// Holds the dialogue picked by the most recent PlayBoxerDialogue call. It is only
        /// overwritten for the two known dialogue names.
        /// </summary>
        private OfficeDialogueSO currentScene;

        /// <summary>
        /// The message most recently shown by CheckDailyMessages. The staff contract handlers read
        /// its tempStaff to know which contract to extend or end.
        /// </summary>
        private DailyMessage curDailyMessage;
        /// <summary>
        /// Set by CheckBurnedOutBoxers when no owned boxers remain. CheckDailyMessages and
        /// CheckDailyEvents then send the player to recruitment instead of the summary. Nothing in
        /// this class resets it.
        /// </summary>
        private bool noBoxers;
        /// <summary>
        /// A one-shot button to highlight. HighlightAButtonInMenu consumes it and clears it.
        /// </summary>
        public GameObject AssignedHighlightButton;

        public bool isCurrentlyClockingOut = false;

        /// <summary>
        /// A FIFO queue filled by the Check* steps of StartNewDay and emptied one entry per
        /// CheckDailyMessages call.
        /// </summary>
        List<DailyMessage> dailyMessages = new List<DailyMessage>();

        bool isStartingDay;

        /// <summary>
        /// When false, GoToPreviousLayout still calls Back on the current layout but does not leave
        /// it.
        /// </summary>
        public bool CanBackPreviousLayout { get; set; } = true;

        /// <summary>
        /// Back runs first on every call, so the current layout can react even when the flag blocks
        /// the base navigation.
        /// </summary>
        public override void GoToPreviousLayout()
        {
            currentLayout.Back();

            if (CanBackPreviousLayout)
                base.GoToPreviousLayout();
        }

        protected override void Start()
        {
            base.Start();

            // The Muxy save slot is set up before CheckPolls runs at the end of Start. CheckPolls
            // compares that slot with the active one.
            GameData.InitializeMuxySaveSlot();

            dateCurrencyUI.UpdateDate();

            isStartingDay = false;

            // Only the first matching tutorial branch runs. The Transform.Find paths must match
            // the layout hierarchy names, or the .gameObject access throws.
            if (GameData.GetGameMode() != GameMode.StoryMode)
            {
                if (!GameData.GetTutorialCompleted(TutorialType.OfficeHub.ToString()))
                {
                    App.TutorialManager.ShowTutorial(TutorialType.OfficeHub, currentLayout.transform.Find("Content").Find("CommonButtons").Find("Gym_Button").gameObject);
                }
                else if (GameData.GetTutorialCompleted(TutorialType.StatTraining.ToString()) && GameData.GetTutorialCompleted(TutorialType.StatTrainingUI.ToString()) &&
                    GameData.GetTutorialCompleted("SetWorkout") && !GameData.GetTutorialCompleted(TutorialType.ClockingOut.ToString()))
                {
                    App.InputManager.StoreCurrentSelection();
                    App.TutorialManager.ShowTutorial(TutorialType.ClockingOut);
                }
                else if (GameData.GetTutorialCompleted(TutorialType.RecruitmentAnother.ToString()) && !GameData.GetTutorialCompleted(TutorialType.Roster.ToString()) && GameData.GetOwnedBoxers().Count == 1)
                {
                    // For a player who has finished RecruitmentAnother but not Roster and owns
                    // exactly one boxer, the Boxers button is disabled.
                    currentLayout.transform.Find("Content").Find("UniqueButtons").Find("Boxers_Button").GetComponent<CustomButton>().interactable = false;
                }
                else if (GameData.GetTutorialCompleted("Booked on Friday") && !GameData.GetTutorialCompleted(TutorialType.AfterBookingFriday.ToString()))
                {
                    App.InputManager.StoreCurrentSelection();
                    App.TutorialManager.ShowTutorial(TutorialType.AfterBookingFriday);
                }
            }

            // A pending count of days to skip plays the clock transition for that many days, with
            // input blocked during it.
            if (GameData.DaysToClockOut > 0)
            {
                clockOutHandler.ClockTransition.StartClockTransition(this, GameData.DaysToClockOut);
                BlockInput = true;
            }

            UpdateRecordStars();

            // The welcome prompts and no-fight dialogues in CheckBoxers run only in career mode.
            if (GameData.GetGameMode() == GameMode.CareerMode)
            {
                CheckBoxers();
            }

            CheckBoxerStats();

            // update ui background sprite
            background.sprite = officeBackgrounds[0];
            // Story scenarios override the default background. For Teddy_Roosevelt the sprite
            // depends on whether the scenario value In_White_House is above zero.
            if (GameData.GetGameMode() == GameMode.StoryMode)
            {
                StoryScenario currentScenario = GameData.GetCurrentStoryScenario();

                if (currentScenario == StoryScenario.An_Underdog_Story)
                {
                    background.sprite = officeBackgrounds[1];
                }
                else if (currentScenario == StoryScenario.The_Rock_from_Brockton)
                {
                    background.sprite = officeBackgrounds[2];
                }
                else if (currentScenario == StoryScenario.The_Pride_of_Harlem)
                {
                    background.sprite = officeBackgrounds[3];
                }
                else if (currentScenario == StoryScenario.Come_See_the_Excitement)
                {
                    background.sprite = officeBackgrounds[4];
                }
                else if (currentScenario == StoryScenario.Teddy_Roosevelt)
                {
                    if (GameData.GetScenarioData("In_White_House") > 0)
                    {
                        background.sprite = officeBackgrounds[5];
                    }
                    else
                    {
                        background.sprite = officeBackgrounds[2];
                    }
                }

                if (prizedFightNotification.gameObject != null)
                {
                    //color changes for these scenarioes
                    if (background.sprite == officeBackgrounds[2] || background.sprite == officeBackgrounds[5])
                        prizedFightNotification.SetColor(new Color(.2f, .2f, .2f, 1));
                }

                // A Fight scene still loaded from the last match is unloaded when the office opens
                // in story mode.
                if (App.GameManager.CheckSceneOpen(SceneName.Fight.ToString()))
                    App.GameManager.UnloadScene(SceneName.Fight);
                

                // When the story blocks office input, the next scene plays straight away and the
                // rest of Start is skipped, including the ambience loop and CheckPolls.
                if (StoryManager.GetActionIdentifier("Block_Office_Input"))
                {
                    App.InputManager.ClearSelection();
                    StoryManager.PlayNextScene();
                    return;
                }

                // The story flag is copied into the game manager so the IsComingBackFromFight
                // check below takes the clock-out path.
                if (StoryManager.GetActionIdentifier("Coming_Back_From_Fight"))
                {
                    App.GameManager.IsComingBackFromFight = true;
                }

                ShowStoryAlert();

                // A disqualification also plays the next scene and returns before the office setup
                // finishes.
                if (StoryManager.GetActionIdentifier_Disqualification())
                {
                    App.InputManager.ClearSelection();
                    StoryManager.PlayNextScene();
                    return;
                }
            }


            // Back from a fight with no other boxer booked, the day ends at once. OnClockOut then
            // sees IsComingBackFromFight, plays the clock transition and clears the flag.
            // Otherwise each boxer's reputation is saved as its previous value.
            if (App.GameManager.IsComingBackFromFight && !App.GameManager.IsAnotherBoxerBooked)
            {
                OnClockOut();
            }
            else
            {
                foreach (Boxer boxer in GameData.GetOwnedBoxers())
                    boxer.UpdatePreviousReputation();
            }

            App.AudioManager.PlayLoop("Room ambience loop", 0.4f);

            canDisableLayouts = false;
            // CheckPolls contains no yield return, so StartCoroutine runs it to the end within
            // this call.
            StartCoroutine(CheckPolls());
        }


        /// <summary>
        /// Three story paths are checked in order: the one-time prize-fight notice, the one-time
        /// "Get Prepared" popup, and otherwise moving on to the next story scene.
        /// </summary>
        public void ShowStoryAlert()
        {
            if (GameData.GetGameMode() == GameMode.StoryMode)
            {
                // PrizedFightNotify is cleared and PrizedFightNotificationShow is set, so this
                // notice appears once. The quest panel appears only after the alert is dismissed.
                if (!App.GameManager.IsComingBackFromFight && GameData.GetScenarioData("PrizedFightNotify") != 0)
                {
                    BlockInput = true;
                    
                    string message = LocalizationManager.RealtimeTextLocalization("Train for, schedule, and win 5 Prize Fights to continue.");
                    App.AlertManager.ShowAlert("Get Prepared", message, "Continue", () =>
                    {
                        ShowTutorial();
                        prizedFightNotification.ShowQuest();
                    });

                    GameData.SetScenarioData("PrizedFightNotify", 0);
                    GameData.SetScenarioData("PrizedFightNotificationShow", 1);
                    BlockInput = false;
                    StoryManager.SetPopupPlayed(true);
                    return;
                }

                // StoryManager.PopupPlayed limits this popup to one showing until the story
                // manager resets it.
                if (!App.GameManager.IsComingBackFromFight && !StoryManager.PopupPlayed)
                {
                    BlockInput = true;
                    string message = LocalizationManager.RealtimeTextLocalization("Train and prepare for the\\nnext event!").Replace("\\n", "\n");

                    App.AlertManager.ShowAlert("Get Prepared", message, "Continue", () =>
                    {
                        // The wording follows the count. With 3 scheduled fights the plural "New
                        // Matches" alert shows, then the championship alert. With 1 the singular
                        // alert shows. With 0 the tutorial runs instead.
                        if (GameData.StoryScheduledFights > 1)
                        {
                            App.AlertManager.ShowAlert("New Fights", "New Matches have been scheduled!", "Continue", () => 
                            { ShowChampionshipAlert(); });
                        }
                        else if (GameData.StoryScheduledFights == 1)
                        {
                            App.AlertManager.ShowAlert("New Fight", "A new fight has been scheduled!", "Continue", () => 
                            { ShowChampionshipAlert(); });
                        } else
                        {
                            ShowTutorial();
                        }   

                        // The counter is reset inside the first alert's callback, after the
                        // follow-up alert has been requested.
                        GameData.StoryScheduledFights = 0;
                    });

                    // Input is unblocked right after the alert is requested, not from its
                    // callback.
                    BlockInput = false;
                    StoryManager.SetPopupPlayed(true);
                    StoryManager.SetReturningToOffice(false);
                    return;
                }

                PlayNextStorySceneIfPossible();
            }
        }

        /// <summary>
        /// Does nothing unless the championship popup flag is set. The flag is cleared in the
        /// callback, so the popup shows once.
        /// </summary>
        public void ShowChampionshipAlert()
        {
            if (GameData.ShowChampionshipPopup)
            {
                BlockInput = true;
                App.AlertManager.ShowAlert("Get Prepared", "A championship match has been scheduled next month.", "Continue", () =>
                {
                    GameData.SetShowChampionshipPopup(false);

                    if (GameData.GetGameMode() == GameMode.StoryMode)
                        ShowTutorial();

                    BlockInput = false;
                });
                
            }
        }

        /// <summary>
        /// Only The_Pride_of_Harlem has tutorials here. The OfficeHub tutorial's completion
        /// callback schedules the ClockingOut tutorial, pointed at the Gym button, if that one is
        /// not yet done.
        /// </summary>
        private void ShowTutorial()
        {
            App.InputManager.ClearSelection();

            if (GameData.GetGameMode() == GameMode.StoryMode)
            {
                if (GameData.GetCurrentStoryScenario() == StoryScenario.The_Pride_of_Harlem)
                {
                    if (!GameData.GetTutorialCompleted(TutorialType.OfficeHub.ToString()))
                    {
                        App.TutorialManager.ShowTutorial(TutorialType.OfficeHub, null, () =>
                        {
                            Scheduler(() =>
                            {
                                if (!GameData.GetTutorialCompleted(TutorialType.ClockingOut.ToString()))
                                {
                                    App.TutorialManager.ShowTutorial(TutorialType.ClockingOut, currentLayout.transform.Find("Content").Find("CommonButtons").Find("Gym_Button").gameObject);
                                }
                            }, 0f);
                        });
                    }
                }

                // Runs right after the tutorial is requested, not after it finishes.
                PlayNextStorySceneIfPossible();

            }
        }

        /// <summary>
        /// Each time the scene is enabled, the input manager's update block is lifted and the staff
        /// and manager portraits are refreshed.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (App.InputManager.BlockInputManagerUpdate)
                App.InputManager.BlockInputManagerUpdate = false;

            // update ui secretary sprite
            SetStaffSprite(staffImage, GameData.GetSecretary());

            string managerName = GameData.GetManager()?.name;

            // The assignment inside the if sets the image's visibility and tests it in one step.
            // Single throws unless exactly one ManagerSO entry has the manager's name.
            if (managerImage.enabled = !string.IsNullOrEmpty(managerName))
            {
                managerImage.sprite = App.ManagersManager.ManagerSO.Single(manager => manager.managerName == managerName).managerSprite;
            }

            // Highlighting is delayed by 0.1 seconds through the base Scheduler.
            Scheduler(officeMainLayout.HighlightSelectable, .1f);
        }

        public void ShowMuxyStatus()
        {
            clockOutHandler.ShowMuxyStatus();
        }

        /// <summary>
        /// Checks run in priority order: story-driven auto clock-out, another booked boxer, return
        /// from a fight, a fight event today, and finally the normal clock-out.
        /// </summary>
        public void OnClockOut()
        {
            App.InputManager.ClearSelection();
            BlockInput = true;

            if (StoryManager.IsActive() && StoryManager.GetActionIdentifier("Clock_Out"))
            {
                clockOutHandler.AutoStartClockOut(this);
                return;
            }

            // The player must fight the booked event first. The alert's callback stores the
            // ClockOut button as the selection to return to.
            if (App.GameManager.IsAnotherBoxerBooked)
            {
                App.AlertManager.ShowAlert(
                    "Fight Event",
                    "Participate in the scheduled event before clocking out for the day.",
                    "Continue",
                    StoreHighlightClockOut);
                return;
            }

            // The flag is cleared here, so only the first clock-out after a fight takes this
            // transition path.
            if (App.GameManager.IsComingBackFromFight)
            {
                clockOutHandler.ClockTransition.StartClockTransition(this);
                App.GameManager.IsComingBackFromFight = false;
                App.AudioManager.PlaySfx("the day is ending transition");
                return;
            }

            // A FightEvent on today's calendar date blocks clocking out. A null calendar leaves
            // curCalendarEvent null and allows the normal path.
            LocalDate curDate = GameData.GetCurrentDate();
            var curCalendarEvent = GameData.GetCalendar()?.FirstOrDefault(cal => cal.date == curDate && cal.calendarEvent == CalendarEventType.FightEvent);

            if (curCalendarEvent != null)
            {
                App.AlertManager.ShowAlert(
                    "Fight Event",
                    "You have a fight event today! Please, select the 'Schedule' option on the menu.",
                    "Continue",
                    StoreHighlightClockOut);
            }
            else
            {
                clockOutHandler.ShowMuxyStatus();

                // Before the day ends, each boxer drops any fight schedule held for today's date.
                foreach (Boxer boxer in GameData.GetOwnedBoxers())
                    boxer.RemoveScheduleForFight(curDate);

                App.AudioManager.PlaySfx("the day is ending transition");
                clockOutHandler.StartClockOut(this);
            }
        }

        /// <summary>
        /// Every star object shows or hides together, following the single OfficeRecordStar flag.
        /// </summary>
        public void UpdateRecordStars()
        {
            foreach (var starsUI in recordStarsUI)
            {
                starsUI.SetActive(GameData.OfficeRecordStar());
            }
        }

        /// <summary>
        /// GameObject.Find searches only active objects by exact name, so the button must be active
        /// when this runs.
        /// </summary>
        public void StoreHighlightClockOut()
        {
            App.InputManager.StoreSelection(GameObject.Find("ClockOut_Button"));
        }

        /// <summary>
        /// The zero-delay Scheduler defers the lookup instead of running it inside the current
        /// call.
        /// </summary>
        public void StoreHighlightTrinket()
        {
            Scheduler(() =>
            {
                App.InputManager.StoreSelection(GameObject.Find("Trinkets_Button"));
            }, 0f);
        }

        /// <summary>
        /// Each Check* step only appends to dailyMessages, so alerts appear in call order. For
        /// example, one unlocked training and one burned-out boxer show the training alert first,
        /// then the burn-out alert. CheckDailyMessages must come last because it drains the queue.
        /// </summary>
        public void StartNewDay()
        {
            BlockInput = false;
            isStartingDay = true;

            dateCurrencyUI.UpdateDate();

            // IMPORTANT that these functions are checked in this order
            CheckUnlockedTrainings();
            CheckLearnedSkills();
            CheckBurnedOutBoxers();
            if (GameData.GetGameMode() != GameMode.StoryMode)
                CheckStaffContracts();
            CheckEquippedTrinket();
            CheckTrinketUses();
            CheckDailyMessages();
        }

        /// <summary>
        /// Calls CheckStats on each owned boxer once, during Start.
        /// </summary>
        private void CheckBoxerStats()
        {
            foreach (Boxer boxer in GameData.GetOwnedBoxers())
                boxer.CheckStats();
        }

        /// <summary>
        /// Each step quits early unless Muxy is authenticated, at least one boxer is owned and the
        /// AfterFight tutorial is done. Queued trinkets, queued events and polls are applied only
        /// when the Muxy save slot matches the active save slot, so audience results never reach
        /// another save.
        /// </summary>
        public IEnumerator CheckPolls()
        {
            // Each early exit ends the coroutine with no side effects.
            if (!App.MuxyManager.IsMuxyAuthenticated)
                yield break;

            if (GameData.GetOwnedBoxers().Count < 1)
                yield break;

            if (!GameData.GetTutorialCompleted(TutorialType.AfterFight.ToString()))
                yield break;

            // Each queued trinket is prompted, added and saved one at a time. The queue is cleared
            // after the loop so it is not changed while being enumerated. If the save slots
            // differ, the queue is kept for later.
            if (App.MuxyManager.GetTrinketsQueue().Count > 0)
            {
                if (GameData.MuxyCurrentSaveSlot == DataManager.CurrentSaveSlot)
                {
                    foreach (Trinket trinket in App.MuxyManager.GetTrinketsQueue())
                    {
                        ShowTrinketPrompt(trinket);
                        GameData.AddTrinket(trinket);
                        GameData.Save();
                    }
                    App.MuxyManager.GetTrinketsQueue().Clear();
                }
            }
            if (App.MuxyManager.GetEventsQueue().Count > 0)
            {
                if (GameData.MuxyCurrentSaveSlot == DataManager.CurrentSaveSlot)
                {
                    foreach (string ev in App.MuxyManager.GetEventsQueue())
                    {
                        PlayDailyEvent(ev, true);
                    }
                    App.MuxyManager.GetEventsQueue().Clear();
                }
            }

            // The trinket poll fires when no trigger date is stored or the stored date has
            // arrived. For example, a trigger date of day 20 fires on day 20 and on every later
            // visit.
            if (App.MuxyManager.IsTrinketPollActive)
            {
                if (GameData.MuxyCurrentSaveSlot == DataManager.CurrentSaveSlot)
                {
                    if (GameData.TrinketTriggerDate == null)
                    {
                        App.MuxyManager.TriggerPoll(MuxyManager.PollTypes.RandomTrinket, true, true);
                    }
                    else if (GameData.TrinketTriggerDate <= GameData.GetCurrentDate())
                    {
                        App.MuxyManager.TriggerPoll(MuxyManager.PollTypes.RandomTrinket, true, true);
                    }
                }
            }

            if (App.MuxyManager.IsEventPollActive)
            {
                if (GameData.MuxyCurrentSaveSlot == DataManager.CurrentSaveSlot)
                {
                    // With no stored event trigger date, the event poll waits until day 15 of the
                    // month. With a stored date, it fires once that date is reached.
                    if (GameData.EventTriggerDate == null && GameData.GetCurrentDate().Day >= 15)
                    {
                        App.MuxyManager.TriggerPoll(MuxyManager.PollTypes.RandomEvent, true, true);
                    }
                    else if (GameData.EventTriggerDate <= GameData.GetCurrentDate())
                    {
                        App.MuxyManager.TriggerPoll(MuxyManager.PollTypes.RandomEvent, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Handles at most one unwelcomed boxer per call, because the method returns after opening
        /// the welcome prompt. A lone boxer is marked welcomed first and so never gets the prompt.
        /// </summary>
        private void CheckBoxers()
        {
            // force welcome
            if (GameData.GetOwnedBoxers().Count == 1)
                GameData.GetOwnedBoxers()[0].SetWelcomed(true);

            // Welcomed boxers are still checked for dialogues until the loop reaches an unwelcomed
            // one.
            foreach (Boxer boxer in GameData.GetOwnedBoxers())
            {
                if (!boxer.GetWelcomed())
                {
                    App.InputManager.ClearSelection();
                    BlockInput = true;
                    newBoxerPrompt.gameObject.SetActive(true);
                    newBoxerPrompt.onClosePrompt = () => { BlockInput = false; };
                    newBoxerPrompt.UpdateBoxerInfo(boxer);
                    return;
                }
                else
                {
                    // The gap is counted in days from the last fight to today. A last fight on the
                    // 1st and today the 23rd of the same month gives 22 days, which is more than
                    // 21 and plays "No Fights". A championship win not yet congratulated takes
                    // precedence.
                    TimeSpan timeSpan = GameData.GetCurrentDate().ToDateTime().Subtract(boxer.GetLastFightDate().ToDateTime());

                    if (boxer.GetLastMatchResults() != null && boxer.GetLastMatchResults().fightType.Equals(FightType.ChampionFight) &&
                   boxer.GetLastMatchResults().fightResult.Equals(FightResult.Winner) && !boxer.GetCongratulated())
                    {
                        PlayBoxerDialogue(boxer, "Championship Won");
                        boxer.SetCongratulated(true);
                    }
                    else if (timeSpan.TotalDays > 21)
                    {
                        PlayBoxerDialogue(boxer, "No Fights");
                    }
                }
            }
        }

        /// <summary>
        /// Only updates the prompt from the poll trinket. It does not activate the prompt or block
        /// input.
        /// </summary>
        public void ShowTrinketPrompt(Trinket t)
        {
            newTrinketPrompt.UpdateTrinketFromPoll(t);

        }

        /// <summary>
        /// With no unpresented trinkets, it goes straight to the championship alert.
        /// isDailyEventTrinket decides whether closing the prompt also shows the summary report and
        /// the championship alert.
        /// </summary>
        public void CheckTrinkets(bool isDailyEventTrinket = false)
        {
            if (GameData.GetOwnedTrinkets().Where(t => t.wasPresented == false).ToArray().Length == 0)
            {
                ShowChampionshipAlert();
                return;
            }

            foreach (Trinket trinket in GameData.GetOwnedTrinkets())
            {

                // Trinkets are skipped while a story dialogue is playing. If every unpresented
                // trinket is skipped, no prompt appears and input stays unblocked.
                if (!trinket.wasPresented && !StoryManager.IsDialoguePlaying())
                {
                    App.InputManager.ClearSelection();
                    BlockInput = true;
                    // The close callback is set before the prompt is filled and activated, so it
                    // is in place when the player closes the prompt.
                    newTrinketPrompt.onClosePrompt = !isDailyEventTrinket ? () =>
                    {
                        BlockInput = false;
                    } : () =>
                    {
                        ShowSummaryReport();
                        ShowChampionshipAlert();
                        BlockInput = false;

                    };
                    newTrinketPrompt.UpdateTrinket(trinket);
                    newTrinketPrompt.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// A null list means nothing to report. Otherwise each entry becomes a "Training Unlocked"
        /// message.
        /// </summary>
        private void CheckUnlockedTrainings()
        {
            var unlockedTrainings = GameData.GetUnlockedTrainings();

            if (unlockedTrainings == null)
                return;

            for (int i = 0; i < unlockedTrainings.Count; i++)
            {
                var unlocked = unlockedTrainings[i];

                // The template is localized first and its placeholders are replaced afterwards.
                // The workout name is localized on its own, while the boxer name is inserted as it
                // is.
                string alertMessage = LocalizationManager.RealtimeTextLocalization("{unlocked.boxerName} has unlocked {unlocked.workoutName} training.")
                    .Replace("{unlocked.boxerName}", unlocked.boxerName).Replace("{unlocked.workoutName}", LocalizationManager.RealtimeTextLocalization(unlocked.workoutName));
                DailyMessage dailyMessage = new DailyMessage("Training Unlocked", alertMessage, false, "Continue", "", null);
                dailyMessages.Add(dailyMessage);
            }

            // Cleared after queuing, so the same unlocks are not reported again on a later day.
            GameData.ClearUnlockedTrainings();
        }

        /// <summary>
        /// Builds one "Skill Learned" message per notification, with the skill description on a
        /// second line.
        /// </summary>
        private void CheckLearnedSkills()
        {

            var learnedSkills = GameData.GetLearnedSkillNotifications();
            StringBuilder alertMessage;
            if (learnedSkills == null)
                return;

            for (int i = 0; i < learnedSkills.Count; i++)
            {
                var learned = learnedSkills[i];

                // With a last name, the text starts "Last, First learned Skill". Without one it
                // starts "First learned Skill".
                if (!string.IsNullOrEmpty(learned.lastName))
                {
                    alertMessage = new StringBuilder(LocalizationManager.RealtimeTextLocalization("{lastName}, {firstName} learned {skillName}."));
                    alertMessage = alertMessage.Replace("{lastName}", learned.lastName).Replace("{firstName}", learned.firstName).Replace("{skillName}", learned.skillName);
                    alertMessage.Append("\n").Append(learned.skillDescription);
                }
                else
                {
                    alertMessage = new StringBuilder(LocalizationManager.RealtimeTextLocalization("{firstName} learned {skillName}."));
                    alertMessage = alertMessage.Replace("{firstName}", learned.firstName).Replace("{skillName}", learned.skillName);
                    alertMessage.Append("\n").Append(learned.skillDescription);
                }


                DailyMessage dailyMessage = new DailyMessage("Skill Learned", alertMessage.ToString(), false, "Continue", "", null);
                dailyMessages.Add(dailyMessage);
            }

            // Cleared so the notifications are reported only once.
            GameData.ClearLearnedSkillNotifications();
        }

        /// <summary>
        /// Any boxer with stress at 100 or above leaves the agency and becomes a rival, and a
        /// message is queued for each.
        /// </summary>
        private void CheckBurnedOutBoxers()
        {

            var boxers = GameData.GetOwnedBoxers();

            // burn-outs are not handled in story mode
            if (GameData.GetGameMode() == GameMode.StoryMode)
                return;

            // TurnOwnedBoxerToRival takes the boxer out of the list, so the index stays on the
            // boxer that moved into its place.
            for (int i = 0; i < boxers.Count; i++)
            {
                var boxer = boxers[i];
                // The comparison is >=, so a stress of exactly 100 already counts as burn-out.
                if (boxer.GetStress() >= 100f)
                {
                    dailyMessages.Add(new DailyMessage("Boxer Alert", boxer.GetFullName() + "\nhas left the agency due to burn-out.", false, "Continue", "", null));
                    GameData.TurnOwnedBoxerToRival(boxer);
                    i--;
                }
            }

            if (!boxers.Any()) // last boxer automatically became rival
            {
                // Read by CheckDailyMessages and CheckDailyEvents at the end of the day's chain.
                noBoxers = true;
            }
        }

        /// <summary>
        /// Collects the trainer, doctor, therapist and secretary whose contract month has passed,
        /// and queues one payment message for each.
        /// </summary>
        private void CheckStaffContracts()
        {
            List<Staff> staffList = new List<Staff>();

            StaffExpiredContracts(staffList, GameData.GetTrainer());
            StaffExpiredContracts(staffList, GameData.GetDoctor());
            StaffExpiredContracts(staffList, GameData.GetTherapist());
            StaffExpiredContracts(staffList, GameData.GetSecretary());

            for (int i = 0; i < staffList.Count; i++)
            {
                // The price depends only on the agency's highest rank, not on the staff member.
                int cost = StaffsManager.StaffMonthlyCost(GameData.GetHighestRank());

                if (DailyEventManager.SkillTrainingPriceHike.IsActive())
                {
                    // The price hike adds 5% for a trainer, truncated by the int cast. A base of
                    // 1000 gives 1050. A base of 999 gives 999 + 49.95 = 1048.95, which becomes
                    // 1048.
                    if (staffList[i] is Trainer)
                        cost = (int)(StaffsManager.StaffMonthlyCost(GameData.GetHighestRank()) + StaffsManager.StaffMonthlyCost(GameData.GetHighestRank()) * 0.05);
                }

                string alertMessage = LocalizationManager.RealtimeTextLocalization("{staffs[i].name}'s contract has expired. Extend his/her contract for another 28 days for ${money}?")
                    .Replace("{staffs[i].name}", staffList[i].name).Replace("{money}", cost.ToString());
                // The answer is sent to OnStaffContractResult, and tempStaff records which staff
                // member the message concerns.
                DailyMessage dailyMessage = new DailyMessage(cost, LocalizationManager.RealtimeTextLocalization("Staff Contract"), alertMessage, LocalizationManager.RealtimeTextLocalization("Extend"), LocalizationManager.RealtimeTextLocalization("Terminate"), OnStaffContractResult);
                dailyMessage.tempStaff = staffList[i];
                dailyMessages.Add(dailyMessage);
            }
        }

        /// <summary>
        /// A null, unhired or still-current staff member is not added.
        /// </summary>
        void StaffExpiredContracts(List<Staff> list, Staff staff)
        {
            LocalDate curDate = GameData.GetCurrentDate();

            // The contract is due from hiredDate plus LocalDate.DAYS_PER_MONTH onward, on that day
            // and every later day until it is extended.
            if (staff != null && staff.isHired && curDate >= staff.hiredDate + LocalDate.DAYS_PER_MONTH)
                list.Add(staff);
        }

        /// <summary>
        /// Unequips each owned trinket whose EquippedDate is before today, so a trinket stays
        /// equipped through its EquippedDate.
        /// </summary>
        private void CheckEquippedTrinket()
        {
            var trinkets = GameData.GetOwnedTrinkets().Where(trinket => GameData.GetCurrentDate() > trinket.EquippedDate);

            foreach (var trinket in trinkets)
                trinket.UnequipTrinket();
        }

        /// <summary>
        /// Worn-out trinkets get a "Trinkets" message and are removed from the owned trinkets.
        /// </summary>
        private void CheckTrinketUses()
        {
            List<Trinket> deletedTrinkets = new List<Trinket>();
            string alertMessage;
            foreach (Trinket trinket in GameData.GetOwnedTrinkets())
            {
                if (trinket.ShouldDestroy())
                {
                    // If no display text is found, the generic word "Trinket" is used in the
                    // message instead.
                    if (TrinketTextSO.TryGetText(trinket, out string displayName, out _, out _, out _))
                        alertMessage = LocalizationManager.RealtimeTextLocalization("{Name} is worn out and not usable.").Replace("{Name}", displayName ?? "");
                    else
                        alertMessage = LocalizationManager.RealtimeTextLocalization("{Name} is worn out and not usable.").Replace("{Name}", "Trinket");
                    DailyMessage dailyMessage = new DailyMessage("Trinkets", alertMessage, false, "Continue", "", null);
                    dailyMessages.Add(dailyMessage);
                    deletedTrinkets.Add(trinket);
                }
            }

            // Removal waits until after the loop, so the owned collection is not changed while it
            // is being enumerated.
            foreach (Trinket trinket in deletedTrinkets)
                GameData.RemoveTrinket(trinket);
        }

        /// <summary>
        /// Each call shows at most one queued message and returns. The dialog's callback calls this
        /// method again for the next one. An empty queue falls through to a daily event, then
        /// recruitment, then the summary report.
        /// </summary>
        private void CheckDailyMessages()
        {

            if (dailyMessages.Count > 0)
            {
                var curDaily = dailyMessages[0];
                curDailyMessage = curDaily;

                // A payment message sends its result to its own onResult handler and sends a
                // decline to OnDeclinedStaffContract. Those handlers show a follow-up alert that
                // calls this method to continue the chain.
                if (curDaily.isPayment)
                    App.AlertManager.ShowPayment(curDaily.title, curDaily.message, curDaily.cost, curDaily.confirmText, curDaily.declineText, curDaily.onResult, OnDeclinedStaffContract);
                else if (curDaily.isMultipleChoice)
                    App.AlertManager.ShowPrompt(curDaily.title, curDaily.message, curDaily.confirmText, curDaily.declineText, CheckDailyMessages, CheckDailyMessages);
                else if (!curDaily.isMultipleChoice)
                    App.AlertManager.ShowAlert(curDaily.title, curDaily.message, curDaily.confirmText, CheckDailyMessages);
                

                // The message is removed from the queue right after its dialog is requested.
                dailyMessages.Remove(curDaily);
                return;
            }

            // A daily event that is shown takes over the flow, and its close callback continues to
            // the summary or recruitment.
            if (CheckDailyEvents())
                return;

            // After the last boxer burns out, the recruitment screen opens half a second later
            // instead of the summary report.
            if (noBoxers)
            {
                Scheduler(officeMainLayout.OnSelectBoxerRecruitment, .5f);
                return;
            }

            ShowSummaryReport();
        }

        /// <summary>
        /// Returns true only when a daily event was shown. Story mode and an empty roster always
        /// return false.
        /// </summary>
        private bool CheckDailyEvents()
        {
            if (GameData.GetGameMode() == GameMode.StoryMode)
                return false;

            if (noBoxers)
                return false;

            DailyEvent ev = null;

            if (DailyEventManager.TryGetDailyEvent(out ev))
            {
                // Trinket events go through CheckTrinkets(true), whose prompt close shows the
                // summary report. Other events show the summary directly, or recruitment if the
                // roster emptied.
                if (ev is DailyEvent_TrinketJane || ev.Identifier == "LocalPartnership")
                {
                    dailyEventUI.Setup(ev, () =>
                    {
                        CheckTrinkets(true);
                        App.InputManager.StoreLastSelection(officeMainLayout.Selectables[0].gameObject);
                    });
                }
                else
                {
                    dailyEventUI.Setup(ev, () =>
                    {
                        if (noBoxers)
                        {
                            Scheduler(officeMainLayout.OnSelectBoxerRecruitment, .5f);
                            return;
                        }
                        ShowSummaryReport();
                        App.InputManager.StoreLastSelection(officeMainLayout.Selectables[0].gameObject);
                    });
                }

                // Returning true stops CheckDailyMessages here, so the summary is not shown twice.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Plays a daily event by name, either a Muxy queued event or a named request. An unknown
        /// or unavailable event name shows a requirements alert instead.
        /// </summary>
        public void PlayDailyEvent(string eventName, bool isMuxy = false)
        {
            DailyEvent ev = null;

            if (DailyEventManager.TryGetDailyEvent(eventName, out ev))
            {
                Debug.Log("Setting event " + eventName);

                // Trinket events play in either mode and then run CheckTrinkets without the
                // daily-event flag, so closing the prompt does not show the summary.
                if (ev is DailyEvent_TrinketJane || ev.Identifier == "LocalPartnership")
                {
                    if (isMuxy)
                    {
                        dailyEventUI.SetupFromMuxy(ev, () =>
                        {
                            CheckTrinkets();
                        });
                    }
                    else
                    {
                        dailyEventUI.Setup(ev, () =>
                        {
                            CheckTrinkets();
                        });
                    }
                }
                else
                {
                    // A non-trinket event plays only when it comes from Muxy. Otherwise this
                    // branch takes no action.
                    if (isMuxy)
                    {
                        dailyEventUI.SetupFromMuxy(ev, () => currentLayout.HighlightSelectable());
                    }
                }
            }
            else
            {
                App.AlertManager.ShowAlert("Requirements not met", "Some of the requirements for this event were not completed. Please check the dev panel for info about the event requirements.");
            }
        }

        /// <summary>
        /// Does nothing without a current message and its staff. Either outcome shows an alert
        /// whose callback calls CheckDailyMessages to continue the chain.
        /// </summary>
        private void OnStaffContractResult(bool result)
        {
            if (curDailyMessage == null || curDailyMessage.tempStaff == null)
                return;

            string alertMessage = "";
            if (result)
            {
                // Today becomes the new hire date, so the next expiry is one contract month later.
                // A deep copy is stored so hiredDate is not the same object as the current date.
                curDailyMessage.tempStaff.hiredDate = GameData.GetCurrentDate().GetDeepCopy();
                alertMessage = LocalizationManager.RealtimeTextLocalization("{curDailyMessage.tempStaff.name}'s contract has been extended for another month.").Replace("{curDailyMessage.tempStaff.name}", curDailyMessage.tempStaff.name);
                App.AlertManager.ShowAlert("Staff Contract", alertMessage, "Continue", CheckDailyMessages);
            }
            else
            {
                // An unhired staff member is no longer picked up by StaffExpiredContracts.
                curDailyMessage.tempStaff.isHired = false;
                alertMessage = LocalizationManager.RealtimeTextLocalization("{curDailyMessage.tempStaff.name}'s contract has been terminated.").Replace("{curDailyMessage.tempStaff.name}", curDailyMessage.tempStaff.name);
                App.AlertManager.ShowAlert("Staff Contract", alertMessage, "Continue", CheckDailyMessages);

                // The portrait is refreshed because the terminated staff member may be the
                // secretary.
                SetStaffSprite(staffImage, GameData.GetSecretary());
            }
        }

        /// <summary>
        /// A decline from the payment dialog is handled the same way as terminating the contract.
        /// </summary>
        private void OnDeclinedStaffContract()
        {
            OnStaffContractResult(false);
        }

        public void OpenTrinketsUI()
        {
            ChangeLayout(trinketsLayout);
        }

        public void OpenAchievementsUI()
        {
            ChangeLayout(achievementsLayout);
        }

        /// <summary>
        /// Opening the records clears the record star flag and hides every star indicator.
        /// </summary>
        public void OpenRecordsUI()
        {
            ChangeLayout(recordsLayout);
            GameData.SetOfficeRecordStar(false);
            UpdateRecordStars();
        }

        /// <summary>
        /// The pop-up sound plays before the layout changes.
        /// </summary>
        public void OpenBoxerListUI()
        {
            App.AudioManager.PlaySfx("window pop up");
            ChangeLayout(officeBoxerListUI);

        }

        /// <summary>
        /// The close callback is set before Show, and OnClosedSummary clears it again.
        /// </summary>
        void ShowSummaryReport()
        {
            summaryReportUI.OnCloseSummary = OnClosedSummary;
            summaryReportUI.Show();
        }

        /// <summary>
        /// Closing the summary continues the day in career mode with tutorials, the surprise
        /// package, trinket prompts and boxer checks. In other modes it returns to the story
        /// alerts. In every mode the date is refreshed and the game is saved.
        /// </summary>
        private void OnClosedSummary()
        {
            summaryReportUI.OnCloseSummary = null;
            App.InputManager.ClearSelection();
            PauseGame.BlockPause(false);

            // Input stays blocked while either tutorial runs. It is unblocked here only when
            // neither tutorial applies.
            if (GameData.GetGameMode() == GameMode.CareerMode)
            {
                if (!GameData.GetTutorialCompleted(TutorialType.RecruitmentAnother.ToString()))
                {
                    App.TutorialManager.ShowTutorial(TutorialType.RecruitmentAnother, recruitmentButton.gameObject);
                }
                else if (GameData.GetTutorialCompleted(TutorialType.AccessingBooking.ToString()) && !GameData.GetTutorialCompleted(TutorialType.ClockOutThenParticipate.ToString()))
                {
                    App.TutorialManager.ShowTutorial(TutorialType.ClockOutThenParticipate, recruitmentButton.gameObject);
                }
                else
                {
                    BlockInput = false;
                }
                // Any exception while reading or paying the surprise package is caught and
                // ignored, so the trinket and boxer checks still run.
                try
                {
                    // Item2 marks the package as active and Item1 holds its next due date.
                    if (GameData.SuprisePackageData.Item2)
                    {
                        LocalDate curDate = GameData.GetCurrentDate();
                        Debug.Log($"{GameData.SuprisePackageData.Item1.Day}" +
                                $" / {GameData.SuprisePackageData.Item1.Month} < {GameData.GetCurrentDate().Day}" +
                                $" / {GameData.GetCurrentDate().Month}");
                        // The package is due once its stored date is past. On payment the next
                        // due date moves 28 days ahead of today and 50 is debited.
                        if (GameData.SuprisePackageData.Item1 < curDate)

                        {
                            App.GameManager.DebitMoney(50);
                            GameData.SetSurprisePackage(GameData.GetCurrentDate() + LocalDate.DAYS_PER_MONTH, true);
                            Debug.Log($"Pay time! Next payment is {GameData.SuprisePackageData.Item1.Day}" +
                                $" / {GameData.SuprisePackageData.Item1.Month} < {GameData.GetCurrentDate().Day}" +
                                $" / {GameData.GetCurrentDate().Month}");

                        }
                    }

                }
                catch (System.Exception)
                {
                }

                // Trinket prompts are checked before boxer dialogues. CheckTrinkets falls back to
                // the championship alert when there is nothing to present.
                CheckTrinkets();
                CheckBoxers();
            }
            else
            {
                ShowStoryAlert();
            }

            // A daily event window still open when the summary closes has its previous setup
            // reopened.
            if (dailyEventUI.gameObject.activeSelf)
            {
                StartCoroutine(dailyEventUI.ReOpenPreviousSetup());
            }

            dateCurrencyUI.UpdateDate();
            GameData.Save();
        }

        /// <summary>
        /// A completed prize-fight quest takes priority. Otherwise certain story action flags or
        /// met scene conditions advance the story. If nothing applies, the main menu gets the
        /// highlight.
        /// </summary>
        private void PlayNextStorySceneIfPossible()
        {
            if (GameData.GetScenarioData("PrizedFightQuestCompleted") != 0)
            {
                // The next scene plays only if no calendar entry holds a story-mode fight. The
                // completion flag is cleared in either case.
                if (!GameData.GetCalendar().Any(cal => cal.fight.isStoryMode))
                    StoryManager.PlayNextScene();
                
                GameData.SetScenarioData("PrizedFightQuestCompleted", 0);
                return;
            }


            // Any one of these story action identifiers, or the story's own next-scene conditions,
            // advances the story.
            if (StoryManager.GetActionIdentifier("Fight_Ended") || StoryManager.GetActionIdentifier("Waiting_Next_Day") ||
                StoryManager.GetActionIdentifier("Coming_Back_From_Fight") || StoryManager.GetActionIdentifier("Block_Office_Input") ||
                StoryManager.CheckNextSceneConditions())
            {
                StoryManager.PlayNextScene();
                return;
            }

            // Highlighting goes through the scheduler with zero delay instead of running inline.
            Scheduler(MainLayout.HighlightSelectable, 0f);

        }

        /// <summary>
        /// Any other dialogueName value leaves currentScene from the previous call, which is null on the
        /// first call. Today becomes the boxer's last fight date, which resets the 21-day no-fight
        /// timer.
        /// </summary>
        private void PlayBoxerDialogue(Boxer boxer, string dialogueName)
        {
            // The current selection is stored so FinishedScene can restore it after the dialogue
            // ends.
            App.InputManager.StoreCurrentSelection();
            BlockInput = true;
            storyDialogueUI.gameObject.SetActive(true);

            // Each dialogue name picks a random entry from its own array.
            if (dialogueName.Equals("No Fights"))
            {
                currentScene = noFightsDialogues[UnityEngine.Random.Range(0, noFightsDialogues.Length)];
            }
            else if (dialogueName.Equals("Championship Won"))
            {
                currentScene = championshipWonDialogues[UnityEngine.Random.Range(0, championshipWonDialogues.Length)];
            }

            // The scene's ambiance plays only when the scene sets one.
            if (currentScene.Ambiance != null)
            {
                App.AudioManager.PlayAmbiance(currentScene.Ambiance, 2f);
            }

            storyDialogueUI.SetPortraits(boxer);
            boxer.SetLastFightDate(GameData.GetCurrentDate());
            storyDialogueUI.PlayDialogue(currentScene, FinishedScene);
        }

        /// <summary>
        /// The dialogue's end callback unblocks input, restores the selection stored by
        /// PlayBoxerDialogue and hides the dialogue UI.
        /// </summary>
        private void FinishedScene()
        {
            BlockInput = false;
            App.InputManager.ReselectLastInput();
            storyDialogueUI.gameObject.SetActive(false);
        }

        /// <summary>
        /// Changes only the main layout's CanvasGroup alpha. Its interactable and raycast settings
        /// are left as they are.
        /// </summary>
        public void HideMainLayout()
        {
            layouts[0].GetComponent<CanvasGroup>().alpha = 0;
        }

        public void ShowMainLayout()
        {
            layouts[0].GetComponent<CanvasGroup>().alpha = 1;
        }

        /// <summary>
        /// Highlights the assigned button once and clears it, or falls back to the main layout's
        /// default highlight after 0.1 seconds.
        /// </summary>
        public void HighlightAButtonInMenu()
        {
            if (AssignedHighlightButton != null)
            {
                // The button is copied into a local first, because the field is cleared before the
                // scheduled lambda runs.
                GameObject button = AssignedHighlightButton;
                Scheduler(() => App.InputManager.StoreSelection(button), 0.1f);
                AssignedHighlightButton = null;
            }
            else
                Scheduler(officeMainLayout.HighlightSelectable, .1f);
        }
    }
}
