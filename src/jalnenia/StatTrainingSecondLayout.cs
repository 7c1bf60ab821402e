/*
 * Drives a gym screen where the player picks a workout for each day of a boxer's schedule and sees
 * its price, energy cost and stat effects. The screen has two modes, held in isChoosingWorkout:
 * moving a pointer along the day row, and moving a pointer over a grid of workout items built by
 * Init and destroyed in OnDisable. Input (Submit, Back, the direction changes and the click and
 * pointer callbacks) is routed by that mode, and submitConsumed limits each frame to one accepted
 * submit. Confirming a workout writes a new Training into the boxer's schedule, saves outside
 * story mode, and debits or credits the difference in workout price.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using TMPro;

namespace jalnenia
{
    public class StatTrainingSecondLayout : LayoutController
    {
        public GymSceneController Controller => controller as GymSceneController;

        [Header("BOXER SCHEDULE RELATED")]
        [SerializeField] private TMP_Text boxerNameText;
        /// <summary>
        /// Day buttons, one per schedule day; Submit on the day row only goes on when the current
        /// day's button is interactable.
        /// </summary>
        [SerializeField] private Button[] daysGo;
        [SerializeField] private TMP_Text[] dayTexts;
        [SerializeField] private Image[] trainingImages;
        [SerializeField] private Animator scheduleSelectionPointerAnimator;
        /// <summary>
        /// Index of the day under the schedule pointer; OnMovePointerSchedule clamps it to 0..1
        /// until clocking out is done.
        /// </summary>
        private int dayIndex;

        [Header("STATS RELATED")]

        [SerializeField] private TMP_Text trainingNameText;
        /// <summary>
        /// Stat bars in the order Init fills them: strength, blocking, endurance, footwork,
        /// accuracy, speed, technique, reputation.
        /// </summary>
        [SerializeField] private TrainingStatItem[] statItems;

        [Header("WORKOUT RELATED")]

        [SerializeField] private WorkoutItem workoutItemPrefab;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private Transform content;
        [SerializeField] private Slider sliderBar;
        [SerializeField] private Animator workoutSelectionPointerAnimator;
        [SerializeField] private List<CustomButton> scheduleButtons;
        [SerializeField] private StatTrainingEnergyDrain statTrainingEnergy;

        /// <summary>
        /// workoutItems and statTrainingSOOrdered are filled together in Init, so one index points
        /// to the same workout in both.
        /// </summary>
        private List<WorkoutItem> workoutItems = new();
        private List<CustomButton> workoutButtons = new();
        /// <summary>
        /// Grid width, used to turn a row and column into a list index (row * 4 + column) and back.
        /// </summary>
        private int workoutMaxColumns = 4;
        /// <summary>
        /// Original parent of the workout pointer, cached in OnEnable so OnDisable can move the
        /// pointer back out before the workout items are destroyed.
        /// </summary>
        private Transform workoutSelectionPointerParent;
        /// <summary>
        /// Index of the highlighted workout in workoutItems and statTrainingSOOrdered, set by
        /// HighlightWorkout or SetSelectedWorkout.
        /// </summary>
        [SerializeField] private int curWorkoutIndex;
        private int workoutHorizontalIndex;
        private int workoutVerticalIndex;
        /// <summary>
        /// Row count from all StatsTrainings, SkillTraining included, so it can be larger than the
        /// rows the built items fill; vertical moves fix that up.
        /// </summary>
        private int workoutMaxRows;

        /// <summary>
        /// Per-day energy labels; OnMovePointerSchedule and SubmitTraining also parse their text to
        /// choose a colour.
        /// </summary>
        [SerializeField] private TMP_Text[] energyCosts;
        [SerializeField] private Color textColorDecrease;
        [SerializeField] private Color textColorGain;
        [SerializeField] private TMP_Text actualEnergyValue;
        [SerializeField] private TMP_Text workoutCost;

        [Header("UI RELATED")]
        [SerializeField] private GameObject presetButton;

        //Main members
        private bool isChoosingWorkout;
        /// <summary>
        /// Set after an accepted submit and in OnEnable, cleared in LateUpdate, so one press can't
        /// both open workout selection and confirm a workout in the same frame.
        /// </summary>
        private bool submitConsumed = false;
        /// <summary>
        /// Workouts in grid order: available ones first, SkillTraining left out.
        /// </summary>
        private List<StatsTrainingSO> statTrainingSOOrdered = new List<StatsTrainingSO>();
        /// <summary>
        /// True in story mode or once the ClockingOut tutorial is completed; until then only days 0
        /// and 1 can be picked.
        /// </summary>
        private bool isClockedOut;

        /// <summary>
        /// Runs after the frame's input handling, so a submit flag set during this frame stops any
        /// later submit in that same frame only.
        /// </summary>
        protected void LateUpdate()
        {
            submitConsumed = false;
        }

        /// <summary>
        /// Shows the StatTraining tutorial if it isn't completed yet, and finds the preset button
        /// by its path under Content when the field is empty.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            if (!GameData.GetTutorialCompleted(TutorialType.StatTraining.ToString()))
            {
                App.TutorialManager.ShowTutorial(TutorialType.StatTraining, null, null, true);
            }

            CheckIfClockingOutTutorialIsDone();

            if (!presetButton)
            {
                presetButton = this.transform.Find("Content").Find("Prompt Buttons").Find("X").gameObject;
            }
        }

        /// <summary>
        /// Fills the screen for a boxer: name, energy, each day's icon and energy label, the
        /// workout grid and the stat bars. Each call adds new workout items, so the ones from an
        /// earlier call have to be cleared first, which OnDisable does.
        /// </summary>
        public void Init(Boxer boxer)
        {
            // An empty surname shows the first name alone; otherwise the label reads "Surname,
            // Name".
            if (boxer.GetSurName().Equals(""))
            {
                this.boxerNameText.text = boxer.GetName();
            }
            else
            {
                this.boxerNameText.text = boxer.GetSurName() + ", " + boxer.GetName();
            }
            actualEnergyValue.text = boxer.GetEnergy().ToString() + " / 100";

            Training[] trainings = boxer.GetScheduledTrainings();

            CheckIfClockingOutTutorialIsDone();
            SetScheduleButtonsInteractable(true);

            //Set labels, costs and Icon
            for (int i = 0; i < Boxer.DAYS_IN_SCHEDULE; i++)
            {
                dayTexts[i].gameObject.SetActive(false);
                // Gives null when no StatsTrainings entry matches; only the default branch below
                // reads it.
                StatsTrainingSO statsTrainingSO = App.BoxersManager.StatsTrainings.FirstOrDefault(x => x.workout == trainings[i].workout);
                energyCosts[i].text = "--";

                // Fight days show "--", skill days the skill drain constant with no sign, rest
                // days "+gain", and any other workout "-drain" for that day.
                switch (trainings[i].workout)
                {
                    case WorkoutType.FightDay:
                        trainingImages[i].sprite = Controller.FightDaySprite;
                        energyCosts[i].text = "--";
                        energyCosts[i].color = textColorDecrease;
                        break;
                    case WorkoutType.SkillTraining:
                        trainingImages[i].sprite = Controller.SkillTrainingSprite;
                        energyCosts[i].text = $"{App.GameManager.ENERGY_DECREASE_PER_SKILL}";
                        energyCosts[i].color = textColorDecrease;
                        break;
                    case WorkoutType.RestDay:
                        trainingImages[i].sprite = Controller.RestDaySprite;
                        energyCosts[i].text = $"+{App.GameManager.ENERGY_GAIN_PER_REST}";
                        energyCosts[i].color = textColorGain;
                        break;
                    default:
                        trainingImages[i].sprite = statsTrainingSO.trainingImage;
                        // A workout costs the base drain, plus 4 more while one specific trainer
                        // is hired and working. Day 0 is halved while the good night's sleep event
                        // is active.
                        energyCosts[i].text = $"-{ClockTransition.WorkoutEnergyDrain(i)}";
                        energyCosts[i].color = textColorDecrease;
                        break;
                }

                // Rebuilds the text mesh at once so the new text and colour show in this frame.
                energyCosts[i].ForceMeshUpdate(true);
            }

            // Marks the currently selected day; the per-day colours above are overwritten for this
            // one label.
            energyCosts[dayIndex].color = Color.white;

            var availableWorkouts = Controller.SelectedBoxer.GetAvailableWorkouts();
            statTrainingSOOrdered.Clear();

            // Sort key 1 for available workouts and 0 for the rest puts available ones first;
            // OrderByDescending is stable, so each group keeps its StatsTrainings order.
            foreach (var scriptableObject in App.BoxersManager.StatsTrainings.OrderByDescending(so => availableWorkouts.Contains((int)so.workout) ? 1 : 0))
            {
                if (scriptableObject.workout != WorkoutType.SkillTraining)
                {
                    statTrainingSOOrdered.Add(scriptableObject);
                    // Items are children of content, so SelectWorkout can read an item's place in
                    // the grid from its sibling index.
                    var workout = Instantiate(workoutItemPrefab, content);
                    workout.SetMouseWheel(GetComponent<MouseWheelDetector>());
                    workoutItems.Add(workout);

                    if (workout.TryGetComponentInChildren<EventTrigger>(out var eventTrigger))
                    {
                        var selectCallback = new EventTrigger.Entry();
                        selectCallback.eventID = EventTriggerType.PointerEnter;
                        // Hovering an item moves the grid highlight to it and clicking it submits,
                        // both ignored unless a workout is being chosen.
                        selectCallback.callback.AddListener(_ => SelectWorkout(workout.transform));
                        eventTrigger.triggers.Add(selectCallback);

                        var submitCallback = new EventTrigger.Entry();
                        submitCallback.eventID = EventTriggerType.PointerClick;
                        submitCallback.callback.AddListener(_ => SelectWorkoutMouse());
                        eventTrigger.triggers.Add(submitCallback);
                    }

                    if (workout.TryGetComponentInChildren<CustomButton>(out var button))
                    {
                        workoutButtons.Add(button);
                        // Workout buttons stay off until SubmitTraining enters workout selection
                        // and are turned off again by Back.
                        button.interactable = false;
                    }

                    // Unavailable items are created but not set up, so the grid holds every
                    // workout and HighlightWorkout shows "[?]" for these.
                    if (availableWorkouts.Contains((int)scriptableObject.workout))
                    {
                        workout.SetupAvailable(scriptableObject, this);
                    }
                }
            }

            // Example: 9 StatsTrainings entries over 4 columns give ceil(2.25) = 3 rows.
            workoutMaxRows = Mathf.CeilToInt((float)App.BoxersManager.StatsTrainings.Length / workoutMaxColumns);

            // Puts the workout list back at world y 0 so a rebuilt grid starts at the same place.
            content.position = new Vector3(content.position.x, 0.0f, content.position.z);

            // A skill or fight day has no matching grid entry, so this gives -1 and the label
            // falls back to "Fight Day", "Skill Training" or "?".
            int index = FindMatchingWorkout(Controller.SelectedBoxer.GetScheduledTrainings()[dayIndex].workout);
            if (index >= 0)
            {
                trainingNameText.text = "[" + LocalizationManager.RealtimeTextLocalization(statTrainingSOOrdered[index].trainingName) + "]";
            }
            else
            {
                string workoutType = "?";
                switch (Controller.SelectedBoxer.GetScheduledTrainings()[dayIndex].workout)
                {
                    case WorkoutType.FightDay:
                        workoutType = "Fight Day";
                        break;
                    case WorkoutType.SkillTraining:
                        workoutType = "Skill Training";
                        break;
                }

                trainingNameText.text = "[" + LocalizationManager.RealtimeTextLocalization(workoutType) + "]";
            }

            // Set Stats
            statItems[0].SetBarWidth(boxer.GetStrength());
            statItems[1].SetBarWidth(boxer.GetBlocking());
            statItems[2].SetBarWidth(boxer.GetEndurance());
            statItems[3].SetBarWidth(boxer.GetFootwork());
            statItems[4].SetBarWidth(boxer.GetAccuracy());
            statItems[5].SetBarWidth(boxer.GetSpeed());
            statItems[6].SetBarWidth(boxer.GetTechnique());
            // ShowStatsChange reaches these same bars through StatsType values, so that enum has
            // to follow this order.
            statItems[7].SetBarWidth(boxer.GetReputation());
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Ignores a submit in the frame the screen is enabled, until LateUpdate clears the
            // flag.
            submitConsumed = true;
            sliderBar.onValueChanged.AddListener(OnMoveSlider);

            if (!workoutSelectionPointerParent)
            {
                workoutSelectionPointerParent = workoutSelectionPointerAnimator.transform.parent;
            }

            workoutCost.text = "---";
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            sliderBar.onValueChanged.RemoveListener(OnMoveSlider);
            // The pointer may be a child of a workout item; moving it back first keeps it from
            // being destroyed with the items below.
            workoutSelectionPointerAnimator.transform.SetParent(workoutSelectionPointerParent);
            workoutSelectionPointerAnimator.transform.localPosition = Vector2.zero;

            // Destroying the items here is what lets the next Init build a fresh grid without
            // duplicates; statTrainingSOOrdered is cleared by Init instead.
            for (int i = 0; i < workoutItems.Count; i++)
            {
                Destroy(workoutItems[i].gameObject);
            }

            workoutItems.Clear();
            workoutButtons.Clear();
        }

        public override void OnActivated()
        {
            base.OnActivated();
            // Refreshes the day highlight, name label and stored selection for the current day
            // without moving.
            OnMovePointerSchedule(0);
        }

        public void OnMoveSlider(float value)
        {
            // The slider runs opposite to the scroll view: value 0 gives normalizedPosition (0,
            // 1), the top; value 1 gives (0, 0), the bottom.
            scrollRect.normalizedPosition = (1.0f - value) * Vector2.up;
        }

        /// <summary>
        /// The day row only moves sideways, so vertical input does something only in workout
        /// selection.
        /// </summary>
        protected override void ChangeSelectionVertically(int dir)
        {
            if (App.TutorialManager.IsOpen)
            {
                return;
            }

            if (isChoosingWorkout)
            {
                OnMovePointerWorkoutVertically(dir);
                return;
            }
        }

        protected override void ChangeSelectionHorizontally(int dir)
        {
            if (App.TutorialManager.IsOpen)
            {
                return;
            }

            if (isChoosingWorkout)
            {
                OnMovePointerWorkoutHorizontally(dir);
            }
            else
            {
                OnMovePointerSchedule(dir);
            }
        }

        /// <summary>
        /// Enters workout selection for the current day: places the grid highlight on the day's
        /// current workout, shows both pointers, turns the workout buttons on and the day buttons
        /// off. Fight and skill days are refused with an alert.
        /// </summary>
        protected virtual void SubmitTraining()
        {
            if (submitConsumed)
            {
                return;
            }

            Training selectedTraining = Controller.SelectedBoxer.GetScheduledTrainings()[dayIndex];

            if (selectedTraining != null)
            {
                if (selectedTraining.workout == WorkoutType.FightDay ||
                    selectedTraining.workout == WorkoutType.SkillTraining)
                {
                    App.AlertManager.ShowAlert("Info", 
                    selectedTraining.workout == WorkoutType.FightDay ? "A fight is scheduled for this day!" : "A Skill Training is scheduled for this day!", "Continue");
                    return;
                }
            }

            presetButton.SetActive(false);

            // Has to run before the pointer is parented below, since it sets curWorkoutIndex.
            HighlightWorkout(true, selectedTraining.workout);

            // Keeps Back from leaving this screen while a workout is being chosen; Back sets it
            // true again only from the day row.
            Controller.CanBackPreviousLayout = false;
            scheduleSelectionPointerAnimator.SetBool("Enabled", true);
            scheduleSelectionPointerAnimator.transform.position = trainingImages[dayIndex].transform.position;

            workoutSelectionPointerAnimator.SetBool("Enabled", true);
            workoutSelectionPointerAnimator.transform.SetParent(workoutItems[curWorkoutIndex].transform);
            workoutSelectionPointerAnimator.GetRectTransform().anchoredPosition = Vector2.zero;

            isChoosingWorkout = true;
            submitConsumed = true;

            workoutButtons.ForEach(button => button.interactable = true);

            // "+N" parses as a non-negative number and gets the gain colour; "-N" and "--" (which
            // fails to parse) get the decrease colour. This replaces the selected day's highlight
            // colour.
            if (float.TryParse(energyCosts[dayIndex].text, out float result) && result >= 0)
            {
                energyCosts[dayIndex].color = textColorGain;
            }
            else
            {
                energyCosts[dayIndex].color = textColorDecrease;
            }

            SetScheduleButtonsInteractable(false);
        }

        /// <summary>
        /// Confirms the highlighted workout for the current day. Checks run in order: energy, cash,
        /// then the frame's submit flag and availability; after that the day's icon and label
        /// change, the schedule is written back, and the price difference is charged or refunded
        /// unless the story "Training" action finishes the scene instead.
        /// </summary>
        protected virtual void SubmitWorkout(bool goBackToDay)
        {
            var previousTraining = Controller.SelectedBoxer.GetScheduledTrainings()[dayIndex];

            Debug.Log("Submit: " + Controller.SelectedBoxer.GetEnergy());
            // The energy test blocks only in the case below: the day's icon is the rest sprite and
            // the new workout isn't rest. Other choices go ahead even when energy would run short.
            if (!IsPreviousEnergySufficient(workoutItems[curWorkoutIndex].StatsTraining.workout) || statTrainingEnergy.ActualEnergy < 0.06f) 
            {
                if (trainingImages[dayIndex].sprite == Controller.RestDaySprite && workoutItems[curWorkoutIndex].StatsTraining.workout != WorkoutType.RestDay)
                {
                    App.AlertManager.ShowAlert("Tired Boxer", "Your boxer is too tired to train. Give him some rest!", "Continue");
                    return;
                }
            }

            // Compares cash against the full price of the new workout, not against the difference
            // charged further down.
            if (GameData.GetCash() < CalculateCost(workoutItems[curWorkoutIndex].StatsTraining))
            {
                App.AlertManager.ShowAlert("No money", "You don't have enough money to train.", "Continue");
                return;
            }

            // Alerts above can show even in a frame where the submit is then ignored here.
            if (submitConsumed)
            {
                return;
            }

            if (!workoutItems[curWorkoutIndex].IsAvailable)
            {
                return;
            }

            // Shows the preset button again; SubmitTraining hid it while choosing.
            presetButton.SetActive(true);

            trainingImages[dayIndex].sprite = workoutItems[curWorkoutIndex].StatsTraining.trainingImage;

            switch (workoutItems[curWorkoutIndex].StatsTraining.workout)
            {
                case WorkoutType.FightDay:
                    break;
                case WorkoutType.RestDay:
                    energyCosts[dayIndex].text = $"+{App.GameManager.ENERGY_GAIN_PER_REST}";
                    energyCosts[dayIndex].color = textColorGain;
                    break;
                case WorkoutType.SkillTraining:
                    break;
                default:
                    energyCosts[dayIndex].text = $"-{ClockTransition.WorkoutEnergyDrain(dayIndex)}";
                    energyCosts[dayIndex].color = textColorDecrease;
                    break;
            }
            //Add picked workout to daily schedule
            workoutSelectionPointerAnimator.transform.SetParent(workoutItems[curWorkoutIndex].transform);
            workoutSelectionPointerAnimator.GetRectTransform().anchoredPosition = Vector2.zero;

            ResetWorkoutPointers();

            // Moves nothing but recolours the edited day's label from its new text and marks it
            // yellow again.
            OnMovePointerSchedule(0);

            StatsTrainingSO statsTrainingSO = workoutItems[curWorkoutIndex].StatsTraining;
            // Finds the price source for the day's old workout among the grid items;
            // SubmitTraining has already refused fight and skill days.
            StatsTrainingSO previousStatsTrainingSO = workoutItems.ToList().FirstOrDefault(a => a.StatsTraining.workout == previousTraining.workout).StatsTraining;
            
            // Only the workout type and the three stat targets are copied from the asset into the
            // new Training.
            Training new_training = new Training(statsTrainingSO.workout);
            new_training.majorIncrease = statsTrainingSO.majorIncrease;
            new_training.minorIncrease = statsTrainingSO.minorIncrease;
            new_training.minorDecrease = statsTrainingSO.minorDecrease;

            // The array from GetScheduledTrainings is changed in place and then handed back to
            // SetTrainingsSchedule.
            Training[] new_schedule = Controller.SelectedBoxer.GetScheduledTrainings();
            new_schedule[dayIndex] = new_training;

            Controller.SelectedBoxer.SetTrainingsSchedule(new_schedule);

            // The SetWorkout tutorial counts as done once days 0 and 1 both have a Training.
            if (new_schedule[0] != null && new_schedule[1] != null) {
                GameData.SetTutorialCompleted("SetWorkout", true);
            }

            if (GameData.GetGameMode() != GameMode.StoryMode) {
                GameData.Save();
            }
            // When the story's "Training" action is active, the scene finishes here: no money
            // changes hands, the submit flag stays clear and the screen stays in workout
            // selection.
            if (StoryManager.GetActionIdentifier("Training"))
            {
                StoryManager.FinishScene();
            }
            else
            {
                // Rest costs nothing. Rest to a workout debits its full price, a workout to rest
                // refunds the old price, and a workout to another workout settles the difference;
                // rest to rest changes nothing.
                if (previousTraining.workout == WorkoutType.RestDay && new_training.workout != WorkoutType.RestDay)
                {
                    App.GameManager.DebitMoney(CalculateCost(statsTrainingSO));
                }
                else if (previousTraining.workout != WorkoutType.RestDay && new_training.workout == WorkoutType.RestDay)
                {
                    App.GameManager.CreditMoney(CalculateCost(previousStatsTrainingSO));
                }
                else if(previousTraining.workout != WorkoutType.RestDay && new_training.workout != WorkoutType.RestDay)
                {
                    // Example: old workout priced 60, new one 95: debits 35; the other way round
                    // credits 35; equal prices do nothing.
                    if (CalculateCost(statsTrainingSO) > CalculateCost(previousStatsTrainingSO))
                    {
                        App.GameManager.DebitMoney(CalculateCost(statsTrainingSO) - CalculateCost(previousStatsTrainingSO));
                    }
                    else if (CalculateCost(statsTrainingSO) < CalculateCost(previousStatsTrainingSO))
                    {
                        App.GameManager.CreditMoney(CalculateCost(previousStatsTrainingSO) - CalculateCost(statsTrainingSO));
                    }
                }
                submitConsumed = true;
                // Submit and SelectWorkoutMouse pass true and return to the day row; ClickWorkout
                // passes false and stays in workout selection.
                if (goBackToDay) Back();
            }
        }

        /// <summary>
        /// Price of a workout, from the boxer's current values of the stats it raises: the minor
        /// stat costs 10, 25, 45, 65, 90 or 120 and the major stat costs 15, 35, 65, 95, 135 or
        /// 180, in bands of 0-30, 30-45, 45-60, 60-75, 75-90 and 90 or more. Example: a minor stat
        /// of 50 and a major stat of 20 cost 45 + 15 = 60. A value below 0 falls in no band and
        /// adds 0.
        /// </summary>
        public int CalculateCost(StatsTrainingSO statTraining)
        {
            int majorIncrease = 0;
            int minorIncrease = 0;

            // A TrainingAttribute.Null target adds nothing, so a workout with only a major target
            // costs just that band's price.
            if (statTraining.minorIncrease != TrainingAttribute.Null)
            {
                float val = Controller.SelectedBoxer.GetStatValueByBoxerAttributes(statTraining.minorIncrease);
                if (0 <= val && val < 30) minorIncrease = 10;
                else if (30 <= val && val < 45) minorIncrease = 25;
                else if (45 <= val && val < 60) minorIncrease = 45;
                else if (60 <= val && val < 75) minorIncrease = 65;
                else if (75 <= val && val < 90) minorIncrease = 90;
                else if (val >= 90) minorIncrease = 120;
            }

            if (statTraining.majorIncrease != TrainingAttribute.Null)
            {
                float val = Controller.SelectedBoxer.GetStatValueByBoxerAttributes(statTraining.majorIncrease);
                if (0 <= val && val < 30) majorIncrease = 15;
                else if (30 <= val && val < 45) majorIncrease = 35;
                else if (45 <= val && val < 60) majorIncrease = 65;
                else if (60 <= val && val < 75) majorIncrease = 95;
                else if (75 <= val && val < 90) majorIncrease = 135;
                else if (val >= 90) majorIncrease = 180;

            }

            Debug.Log($"Minor Increase: {statTraining.minorIncrease} - {Controller.SelectedBoxer.GetStatValueByBoxerAttributes(statTraining.minorIncrease)} | Major Increase: {statTraining.majorIncrease} - {Controller.SelectedBoxer.GetStatValueByBoxerAttributes(statTraining.majorIncrease)} | Minor Cost: {minorIncrease} | Major Cost: {majorIncrease}");
            return majorIncrease + minorIncrease;
        }

        /// <summary>
        /// Routes confirm input by mode; on the day row it only goes on if the day's button is
        /// interactable, which keeps locked days out before clocking out is done.
        /// </summary>
        public override void Submit()
        {
            if (App.TutorialManager.IsOpen)
            {
                return;
            }

            if (isChoosingWorkout)
            {
                SubmitWorkout(true);
            }
            else
            {
                if (daysGo[dayIndex].interactable)
                {
                    SubmitTraining();
                }
            }
        }

        /// <summary>
        /// From workout selection it goes back to the day row and undoes what SubmitTraining turned
        /// on; from the day row it only allows leaving the screen. The callback argument isn't
        /// read.
        /// </summary>
        public override void Back(Action callback = null)
        {
            if (App.TutorialManager.IsOpen)
            {
                return;
            }

            // Through OnMoveSlider this also scrolls the workout list back to the top.
            sliderBar.value = 0;

            if (isChoosingWorkout)
            {
                ResetWorkoutPointers();
                OnMovePointerSchedule();
                isChoosingWorkout = false;
                scheduleSelectionPointerAnimator.SetBool("Enabled", false);
                workoutSelectionPointerAnimator.SetBool("Enabled", false);

                SetScheduleButtonsInteractable(true);
                workoutButtons.ForEach(button => button.interactable = false);

                presetButton.SetActive(true);
            }
            else
            {
                Controller.CanBackPreviousLayout = true;
            }

            workoutCost.text = "---";
        }

        /// <summary>
        /// Clears every stat preview and the input manager's stored selection.
        /// </summary>
        private void ResetWorkoutPointers()
        {
            for (int i = 0; i < statItems.Length; i++)
            {
                statItems[i].ResetStatsChanges();
            }

            App.InputManager.StoreSelection(null);
        }

        /// <summary>
        /// -99 is clamped to 0, so the pointer always lands on the first day.
        /// </summary>
        public void ResetSchedulePointer()
        {
            //Reset schedule pointer to left most
            OnMovePointerSchedule(-99);
        }

        /// <summary>
        /// Moves the day pointer by dir days. The old day's label first gets its gain or decrease
        /// colour back from its text, the new index is clamped, and the new day's label turns
        /// yellow and its workout name is shown.
        /// </summary>
        private void OnMovePointerSchedule(int dir = 0)
        {
            if (float.TryParse(energyCosts[dayIndex].text, out float result) && result >= 0)
            {
                energyCosts[dayIndex].color = textColorGain;
            }
            else
            {
                energyCosts[dayIndex].color = textColorDecrease;
            }

            // Example: not clocked out, day 1 plus 1 stays on day 1; once clocked out with 7 day
            // buttons, the index can reach 6.
            dayIndex = Mathf.Clamp(dayIndex + dir, 0, isClockedOut ? daysGo.Length - 1 : 1);

            energyCosts[dayIndex].color = Color.yellow;

            int index = FindMatchingWorkout(Controller.SelectedBoxer.GetScheduledTrainings()[dayIndex].workout);
            if (index >= 0)
            {
                trainingNameText.text = "[" + LocalizationManager.RealtimeTextLocalization(statTrainingSOOrdered[index].trainingName) + "]";
            }
            else
            {
                string workoutType = "?";

                switch (Controller.SelectedBoxer.GetScheduledTrainings()[dayIndex].workout)
                {
                    case WorkoutType.FightDay:
                        workoutType = "Fight Day";
                        break;
                    case WorkoutType.SkillTraining:
                        workoutType = "Skill Training";
                        break;
                }

                trainingNameText.text = "[" + LocalizationManager.RealtimeTextLocalization(workoutType) + "]";
            }

            // Stores the day button as the input manager's selection, so the direction input
            // starts from it.
            scheduleSelectionPointerAnimator.transform.position = trainingImages[dayIndex].transform.position;
            App.InputManager.StoreSelection(daysGo[dayIndex].gameObject);
        }

        //These methods are called from the Day Buttons Buttons.
        public void SelectSchedule(Transform transform)
        {
            // Called from the day buttons. Turning the clicked button's sibling index into a step
            // from the current day lets OnMovePointerSchedule do the clamping, so before clocking
            // out, clicking day 4 lands on day 1.
            if (isChoosingWorkout)
            {
                return;
            }

            OnMovePointerSchedule(transform.GetSiblingIndex() - dayIndex);
        }

        /// <summary>
        /// Called on pointer hover; ignored on the day row.
        /// </summary>
        public void SelectWorkout(Transform transform)
        {
            if (!isChoosingWorkout)
            {
                return;
            }

            // Example: sibling 6 over 4 columns is row 1, column 2.
            int id = transform.GetSiblingIndex();
            workoutVerticalIndex = id / workoutMaxColumns;
            workoutHorizontalIndex = id % workoutMaxColumns;
            HighlightWorkout();
        }

        /// <summary>
        /// Called on pointer click over a workout item. Through Submit it runs SubmitWorkout with a
        /// return to the day row, and the tutorial check in Submit still applies.
        /// </summary>
        public void SelectWorkoutMouse()
        {
            //only enter here is starting workout selection array.
            if (!isChoosingWorkout)
            {
                return;
            }
            //Go to selection
            //It deactivates itself if selection != valid
            Submit();
        }
        //Bind this one on Day Button
        public void ClickSchedule()
        {
            // Called from a day button: enters workout selection for the current day through
            // Submit, ignored during workout selection.
            if (!isChoosingWorkout)
            {
                Submit();
            }
        }

        //Bind this one on Workout Button
        public void ClickWorkout()
        {
            if (isChoosingWorkout)
            {
                // Called from a workout button: confirms without going back to the day row.
                SubmitWorkout(false);
            }
        }
        /// <summary>
        /// Moves across one row. Moving past the last item of a short final row keeps the old
        /// column, and nothing wraps to another row.
        /// </summary>
        private void OnMovePointerWorkoutHorizontally(int dir = 0)
        {
            int oldIndex = workoutHorizontalIndex;
            workoutHorizontalIndex = Mathf.Clamp(workoutHorizontalIndex + dir, 0, workoutMaxColumns - 1);

            // Example: 10 items, row 2, column 1 (index 9), step right: index 10 is not below 10,
            // so the column goes back to 1.
            if (!IsWorkoutIndexInsideRange())
            {
                workoutHorizontalIndex = oldIndex;
            }

            HighlightWorkout();
        }

        /// <summary>
        /// Moves between rows; a step onto an empty cell jumps to the last item.
        /// </summary>
        private void OnMovePointerWorkoutVertically(int dir = 0)
        {
            workoutVerticalIndex = Mathf.Clamp(workoutVerticalIndex + dir, 0, workoutMaxRows - 1);

            // Example with 10 items in three rows: row 1, column 3, step down gives index 11, out
            // of range; it becomes row 2, column 10 % 4 - 1 = 1, index 9.
            if (!IsWorkoutIndexInsideRange())
            {
                workoutVerticalIndex = workoutMaxRows - 1;
                workoutHorizontalIndex = (workoutItems.Count % workoutMaxColumns) - 1;
            }

            HighlightWorkout();
        }

        /// <summary>
        /// Checks only the upper bound: the flat index row * columns + column must be below the
        /// item count.
        /// </summary>
        private bool IsWorkoutIndexInsideRange()
        {
            return (workoutVerticalIndex * workoutMaxColumns + workoutHorizontalIndex) < workoutItems.Count;
        }

        /// <summary>
        /// Highlights the grid cell at the stored row and column and previews its price and stat
        /// changes. With selectCurrentAssigned it first moves the row and column to the first entry
        /// of workoutType; with no match they stay as they were.
        /// </summary>
        private void HighlightWorkout(bool selectCurrentAssigned = false, WorkoutType workoutType = WorkoutType.RestDay)
        {
            if (selectCurrentAssigned)
            {
                for (int i = 0; i < App.BoxersManager.StatsTrainings.Length; i++)
                {
                    if (statTrainingSOOrdered[i].workout == workoutType)
                    {
                        workoutVerticalIndex = Mathf.FloorToInt(i / workoutMaxColumns);
                        // Reduces to i % columns. Example: i = 6 gives row 1 and column 6 - 8 + 4
                        // = 2.
                        workoutHorizontalIndex = (i - ((workoutVerticalIndex + 1) * workoutMaxColumns)) + workoutMaxColumns;
                        break;
                    }
                }

            }
            // Later code indexes the two parallel lists with this, so the row and column must
            // point inside the grid.
            curWorkoutIndex = workoutVerticalIndex * workoutMaxColumns + workoutHorizontalIndex;
            App.InputManager.StoreSelection(workoutItems[curWorkoutIndex].gameObject);

            //Reset all
            for (int i = 0; i < statItems.Length; i++)
            {
                statItems[i].ResetStatsChanges();
            }

            // Unavailable items show "[?]", keep the previous price text and show no stat
            // previews.
            if (!workoutItems[curWorkoutIndex].IsAvailable)
            {
                trainingNameText.text = "[?]";
                return;
            }

            StatsTrainingSO statsTrainingSO = statTrainingSOOrdered[curWorkoutIndex];

            trainingNameText.text = "[" + LocalizationManager.RealtimeTextLocalization(statsTrainingSO.trainingName) + "]";
            // The price shown is the full price, not the difference SubmitWorkout will charge.
            workoutCost.text = "$" + CalculateCost(statsTrainingSO).ToString();

            ShowStatsChange((int)statsTrainingSO.majorIncrease, true, false, false);
            ShowStatsChange((int)statsTrainingSO.minorIncrease, false, true, false);
            ShowStatsChange((int)statsTrainingSO.minorDecrease, false, false, true);
        }

        /// <summary>
        /// Turns a TrainingAttribute value into the matching stat bar and shows the change on it.
        /// Values with no case here, Null included, show nothing, and the reputation bar never gets
        /// a preview.
        /// </summary>
        private void ShowStatsChange(int attributeIndex, bool isMajorIncrease = false, bool isMinorIncrease = false, bool isMinorDecrease = false)
        {
            switch (attributeIndex)
            {
                case (int)TrainingAttribute.Strength:
                    statItems[(int)StatsType.Strength].ShowStatsChange(isMajorIncrease, isMinorIncrease, isMinorDecrease);
                    break;
                case (int)TrainingAttribute.Speed:
                    statItems[(int)StatsType.Speed].ShowStatsChange(isMajorIncrease, isMinorIncrease, isMinorDecrease);
                    break;
                case (int)TrainingAttribute.Accuracy:
                    statItems[(int)StatsType.Accuracy].ShowStatsChange(isMajorIncrease, isMinorIncrease, isMinorDecrease);
                    break;
                case (int)TrainingAttribute.Technique:
                    statItems[(int)StatsType.Technique].ShowStatsChange(isMajorIncrease, isMinorIncrease, isMinorDecrease);
                    break;
                case (int)TrainingAttribute.Endurance:
                    statItems[(int)StatsType.Endurance].ShowStatsChange(isMajorIncrease, isMinorIncrease, isMinorDecrease);
                    break;
                case (int)TrainingAttribute.Blocking:
                    statItems[(int)StatsType.Blocking].ShowStatsChange(isMajorIncrease, isMinorIncrease, isMinorDecrease);
                    break;
                case (int)TrainingAttribute.Footwork:
                    statItems[(int)StatsType.Footwork].ShowStatsChange(isMajorIncrease, isMinorIncrease, isMinorDecrease);
                    break;
            }
        }

        /// <summary>
        /// Does nothing, so the base class highlighting is skipped; the pointer methods store
        /// selections themselves.
        /// </summary>
        public override void HighlightSelectable()
        {
            return;
        }

        public override void EastButton()
        {
            // The preset button is hidden during workout selection, so this button only opens the
            // preset page from the day row.
            if (presetButton.activeSelf)
            {
                Controller.GoToStatPresetPage(Controller.SelectedBoxer);
            }
        }

        /// <summary>
        /// Turning the day buttons on while not clocked out leaves days 2 to 6 off, matching the
        /// clamp in OnMovePointerSchedule; this needs at least seven schedule buttons.
        /// </summary>
        private void SetScheduleButtonsInteractable(bool val)
        {
            scheduleButtons.ForEach(button => button.interactable = val);

            if (!isClockedOut && val == true)
            {
                scheduleButtons[2].interactable = false;
                scheduleButtons[3].interactable = false;
                scheduleButtons[4].interactable = false;
                scheduleButtons[5].interactable = false;
                scheduleButtons[6].interactable = false;
            }
        }

        /// <summary>
        /// Story mode always counts as clocked out; other modes do only once the ClockingOut
        /// tutorial is completed.
        /// </summary>
        private void CheckIfClockingOutTutorialIsDone()
        {
            isClockedOut = true;

            if (GameData.GetGameMode() != GameMode.StoryMode)
            {
                if (!GameData.GetTutorialCompleted(TutorialType.ClockingOut.ToString()))
                {
                    isClockedOut = false;
                    return;
                }

                isClockedOut = true;
            }
        }

        /// <summary>
        /// Simulates the schedule with workoutType placed on the current day and walks the days in
        /// order, keeping running energy. It fails as soon as the running value falls below 0 on
        /// any day.
        /// </summary>
        private bool IsPreviousEnergySufficient(WorkoutType workoutType)
        {
            float curEnergy = Controller.SelectedBoxer.GetEnergy();

            float energyGain = 0;
            float energyDrain = 0;
            // Works on a new array so putting the candidate in below leaves the boxer's schedule
            // unchanged.
            Training[] scheduledTrainings = Controller.SelectedBoxer.GetScheduledTrainings().ToArray();

            scheduledTrainings[dayIndex] = new Training(workoutType);

            for (int i = 0; i < scheduledTrainings.Length; i++)
            {
                switch (scheduledTrainings[i].workout)
                {
                    // continue skips the test too, so a fight day neither changes energy nor is
                    // checked.
                    case WorkoutType.FightDay:
                        continue;
                    case WorkoutType.RestDay:
                        energyGain += Mathf.Abs(App.GameManager.ENERGY_GAIN_PER_REST);
                        break;
                    case WorkoutType.SkillTraining:
                        energyDrain += Mathf.Abs(App.GameManager.ENERGY_DECREASE_PER_SKILL);
                        break;
                    default:
                        energyDrain += ClockTransition.WorkoutEnergyDrain(i);
                        break;
                }

                // Example: energy 10 and, say, two workout days draining 8 each: 2 after day 0,
                // then -6 after day 1, so the result is false.
                if (curEnergy + energyGain - energyDrain < 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the current workout by reference; an item not in the grid gives -1.
        /// </summary>
        public void SetSelectedWorkout(WorkoutItem selected)
        {
            curWorkoutIndex = workoutItems.FindIndex(i => i == selected);
        }

        /// <summary>
        /// Gives the first grid index holding workoutType, or -1. SkillTraining is never added to
        /// the list, so a skill day always gives -1.
        /// </summary>
        private int FindMatchingWorkout(WorkoutType workoutType = WorkoutType.RestDay)
        {
            for (int i = 0; i < statTrainingSOOrdered.Count; i++)
            {
                if (statTrainingSOOrdered[i].workout == workoutType)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Passes the hover sound setting to every workout button, only while a workout is being
        /// chosen.
        /// </summary>
        public void SetWorkoutButtonHoverSound(bool val)
        {
            if (isChoosingWorkout)
            {
                workoutButtons.ForEach(button => button.SetDisableHoverSound(val));
            }
        }
    }
}
