/*
 * Preset panel for the stat-training schedule. The player can save the selected boxer's current
 * week into a preset slot or load a slot back into the live schedule. Initialize must run with the
 * boxer first, because it copies the scheduled trainings that a later save reads. The slot in use
 * is presetIndex, changed by vertical input or SetIndex, and keys arrive through the InputHandler
 * subscription added in OnEnable and removed in OnDisable. Loading settles price differences
 * against cash and checks projected energy before it rewrites the schedule and returns to the
 * second stat-training page.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

namespace jalnenia
{
    public class StatTrainingPresetLayout : LayoutController
    {
        [Header("DISPLAY RELATED")] 
        [SerializeField] private GameObject savePrompt;
        [SerializeField] private GameObject noEnergyPrompt;
        [SerializeField] private GameObject promptButtons;
        
        [Header("PRESET ITEMS")] 
        [SerializeField] private PresetItems[] presets;
        [SerializeField] private TextMeshProUGUI[] presetsCosts;

        /// <summary>
        /// A copy of the boxer's schedule taken in Initialize; SavePreset reads this copy, not the
        /// live schedule.
        /// </summary>
        private Training[] selectedTrainingSchedule;

        /// <summary>
        /// The slot that Enter, Save and Load act on.
        /// </summary>
        private int presetIndex;
        
        public GymSceneController Controller => controller as GymSceneController;
        
        protected override void OnEnable()
        {
            App.AudioManager.PlaySfx("window pop up", 0.7f);
            // Cost labels are written only when there is one label per preset.
            if (presets.Length == presetsCosts.Length)
            {
                for (int i = 0; i < presetsCosts.Length; i++)
                {
                    presetsCosts[i].text = CalculatePresetCost(i).ToString();
                }
            }
            // Highlighting is delayed 0.1 s through the scheduler.
            controller.Scheduler(controller.CurrentLayout.HighlightSelectable, 0.1f);

            if (App.InputManager != null)
                App.InputManager.OnInput += InputHandler;
        }

        private void InputHandler(Key key)
        {
            // Keys are ignored while an alert is showing.
            if(App.AlertManager.IsOpen)
                return;
            
            switch (key)
            {
                case Key.X:
                    OpenSavePrompt();
                    break;
                case Key.Enter:
                    SubmitInput();
                    break;
                case Key.Escape:
                    EscapeInput();
                    break;
            }
        }

        public void SubmitInput()
        {
            // When the save prompt is open, Enter confirms: the slot is overwritten, the prompt
            // closes, input is unblocked and the slot is highlighted again; otherwise Enter loads
            // the slot.
            if (savePrompt.activeInHierarchy)
            {
                SavePreset(presetIndex);
                savePrompt.SetActive(false);
                promptButtons.SetActive(true);
                App.GameManager.CurrentSceneController.BlockInput = false;
                HighlightSelectable();
            }
            else
            {
                LoadPreset(presetIndex);
            }
        }

        public void EscapeInput()
        {
            // Escape closes an open save prompt without saving; otherwise it leaves the preset
            // panel.
            if (savePrompt.activeInHierarchy)
            {
                App.AudioManager.PlaySfx("UI back 2");
                savePrompt.SetActive(false);
                promptButtons.SetActive(true);
                App.GameManager.CurrentSceneController.BlockInput = false;
                HighlightSelectable();
            }
            else
            {
                ExitPreset();
            }
        }

        protected override void ChangeSelectionVertically(int dir)
        {
            // Vertical input keeps the slot between indices 0 and 2.
            presetIndex = Mathf.Clamp(presetIndex + dir, 0, 2);
        }
        
        protected override void OnDisable()
        {
            if (App.InputManager != null)
                App.InputManager.OnInput -= InputHandler;
        }
        
        internal void Initialize(Boxer boxer)
        {
            var trainings = boxer.GetScheduledTrainings();
            selectedTrainingSchedule = new Training[trainings.Length];
            
            // copy data to selectedSchedule
            for (int i = 0; i < trainings.Length; i++)
            {
                // Fresh Training objects that carry the workout and the three attribute fields, so
                // editing this copy does not write into the boxer's schedule array.
                selectedTrainingSchedule[i] = new Training(trainings[i].workout)
                {
                    majorIncrease = trainings[i].majorIncrease,
                    minorIncrease = trainings[i].minorIncrease,
                    minorDecrease = trainings[i].minorDecrease
                };
            }
            RefreshDisplay(boxer);
        }

        private void RefreshDisplay(Boxer boxer)
        {
            // Loops over Boxer.PRESETS slots, so presets needs at least that many entries.
            for (int i = 0; i < Boxer.PRESETS; i++)
            {
                presets[i].ReplacePreset(boxer.GetPresetTrainings(i));
            }
            
            if (presets.Length == presetsCosts.Length)
            {
                for (int i = 0; i < presetsCosts.Length; i++)
                {
                    // Overwrites the labels set in OnEnable, this time with a dollar prefix.
                    presetsCosts[i].text = "$" + CalculatePresetCost(i).ToString();
                }
            }
        }
        
        public void SaveButton()
        {
            SavePreset(presetIndex);
        }
        
        public void LoadButton()
        {
            LoadPreset(presetIndex);
        }

        public void OpenSavePrompt()
        {
            // The guard stops a repeated X press from storing the already cleared selection over
            // the one to restore.
            if (!savePrompt.activeInHierarchy)
            {
                // Scene input is blocked and the selection cleared while the prompt is up;
                // SubmitInput and EscapeInput reverse both.
                App.GameManager.CurrentSceneController.BlockInput = true;
                App.InputManager.StoreCurrentSelection();
                App.InputManager.ClearSelection();
                
                savePrompt.SetActive(true);
                promptButtons.SetActive(false);
            }
        }
        
        public void OpenNoEnergyPrompt()
        {
            App.InputManager.StoreCurrentSelection();

            // Closing the alert reselects what was stored just before it opened.
            App.AlertManager.ShowAlert("Preset", "Not enough energy.", "Okay",
                () => App.InputManager.ReselectLastInput());
        }

        private void SavePreset(int index)
        {
            var newTrainings = new Training[selectedTrainingSchedule.Length];
            
            for (int i = 0; i < selectedTrainingSchedule.Length; i++)
            {
                // Fight and skill days are stored as rest days, so presets hold only rest and stat
                // days.
                newTrainings[i] = selectedTrainingSchedule[i].workout == WorkoutType.FightDay || selectedTrainingSchedule[i].workout == WorkoutType.SkillTraining ?
                    new Training(WorkoutType.RestDay) : selectedTrainingSchedule[i];
            }
            Controller.SelectedBoxer.SetPresetTrainings(newTrainings, index);
            // Written to disk in every mode except story mode.
            if (GameData.GetGameMode() != GameMode.StoryMode)
            {
                GameData.Save();
            }
            RefreshDisplay(Controller.SelectedBoxer);
        }
        
        public void LoadPreset(int index)
        {
            var currentTrainings = Controller.SelectedBoxer.GetScheduledTrainings();
            var presetTrainings = Controller.SelectedBoxer.GetPresetTrainings(index);

            // Cash is compared with the full preset price, the sum of CalculateCost over every
            // preset day; the loop below then moves only per-day differences.
            var totalCost = CalculatePresetCost(index);
            
            if (GameData.GetCash() < totalCost)
            {
                App.AlertManager.ShowAlert("No money", "You don't have enough money to train.", "Continue");
                return;
            }
            
            float energyCost = 0;
            float currentEnergy = Controller.SelectedBoxer.GetEnergy();
            // The loop below moves money day by day; a refused load gives it back.
            int cashBefore = GameData.GetCash();
            // Energy lost per workout day: the absolute game constant, plus 4 when the current
            // trainer has one specific name.
            float defaultEnergyDecrease = Mathf.Abs(App.GameManager.ENERGY_DECREASE_PER_WORKOUT) + (GameData.GetTrainer().name == "Jeanne Patel" ? 4f : 0f);


            int i;
            // Walks the preset days while projected energy stays at or above 0, so it can stop
            // before the last day; currentTrainings must be at least as long as presetTrainings.
            for (i = 0; i < presetTrainings.Length && currentEnergy + energyCost >= 0; i++)
            {
                // Fight and skill days in the live schedule are kept below, so they move no money.
                // A stat day replaced by a skill day refunds the current day's cost.
                if (currentTrainings[i].workout != WorkoutType.SkillTraining && presetTrainings[i].workout == WorkoutType.SkillTraining)
                {
                    App.GameManager.CreditMoney(CalculateCost(currentTrainings[i]));
                }

                // Money moves only when the live day is neither a skill nor a fight day and the
                // preset day is not a skill day; if the live day costs 25 and the preset day 60,
                // 35 is debited, and if reversed, 35 is credited.
                if (currentTrainings[i].workout != WorkoutType.SkillTraining && currentTrainings[i].workout != WorkoutType.FightDay &&
                    presetTrainings[i].workout != WorkoutType.SkillTraining)
                {
                    if (CalculateCost(presetTrainings[i]) > CalculateCost(currentTrainings[i]))
                    {
                        App.GameManager.DebitMoney(CalculateCost(presetTrainings[i]) - CalculateCost(currentTrainings[i]));
                    }
                    else if (CalculateCost(presetTrainings[i]) < CalculateCost(currentTrainings[i]))
                    {
                        App.GameManager.CreditMoney(CalculateCost(currentTrainings[i]) - CalculateCost(presetTrainings[i]));
                    }
                }
                
                // Projected energy: rest days add the rest gain, skill days subtract the skill
                // loss, fight days change nothing, and any other workout subtracts
                // defaultEnergyDecrease.
                switch (presetTrainings[i].workout)
                {
                    case WorkoutType.RestDay:
                        energyCost += Mathf.Abs(App.GameManager.ENERGY_GAIN_PER_REST);
                        break;
                    case WorkoutType.SkillTraining:
                        energyCost -= Mathf.Abs(App.GameManager.ENERGY_DECREASE_PER_SKILL);
                        break;
                    case WorkoutType.FightDay:
                        break;
                    default:
                        energyCost -= Mathf.Abs(defaultEnergyDecrease);
                        break;
                }
            }
            
            // The preset is applied only if the whole projection stays non-negative.
            if(currentEnergy + energyCost >= 0)
            {
                for (int j = 0; j < currentTrainings.Length; j++)
                {
                    // Live fight and skill days stay as they are; every other day is replaced by a
                    // fresh copy of the preset day.
                    if (currentTrainings[j].workout != WorkoutType.FightDay &&
                        currentTrainings[j].workout != WorkoutType.SkillTraining)
                    {
                        currentTrainings[j] = new Training(presetTrainings[j].workout)
                        {
                            majorIncrease = presetTrainings[j].majorIncrease,
                            minorIncrease = presetTrainings[j].minorIncrease,
                            minorDecrease = presetTrainings[j].minorDecrease
                        };
                    }
                }
                Controller.SelectedBoxer.SetTrainingsSchedule(currentTrainings);

                Controller.CanBackPreviousLayout = true;
                // Returns to the second page, reinitialises it with the updated schedule, and
                // hides this panel.
                Controller.GoToPreviousLayout();
                Controller.statTrainingSecondLayout.Init(Controller.SelectedBoxer);
                gameObject.SetActive(false);
            }
            else
            {
                // Not enough energy: cash is restored to its value from before the loop and the
                // no-energy alert is shown.
                GameData.SetCash(cashBefore);
                OpenNoEnergyPrompt();
            }
        }
        
        /// <summary>
        /// Sums the per-day price of the slot as stored on the boxer, not the price of the live
        /// schedule.
        /// </summary>
        public int CalculatePresetCost(int index)
        {
            var presetTrainings = Controller.SelectedBoxer.GetPresetTrainings(index);
            int totalCost = 0;
            
            foreach (var training in presetTrainings)
            {
                totalCost += CalculateCost(training);
            }
            
            return totalCost;
        }
        
        public int CalculateCost(Training statTraining)
        {
            // The price depends on the boxer's current value of each targeted stat, in bands of
            // 0–29, 30–44, 45–59, 60–74, 75–89 and 90+. An attribute of None costs nothing, and a
            // negative stat value matches no band, so it also costs 0.
            int majorIncreaseCost = 0;
            int minorIncreaseCost = 0;
            
            if (statTraining.minorIncrease != TrainingAttributes.None)
            {
                var statValue = Controller.SelectedBoxer.GetStatValueByBoxerAttributes(statTraining.minorIncrease);
                if (0 <= statValue && statValue < 30)
                {
                    minorIncreaseCost = 10;
                }
                else if (30 <= statValue && statValue < 45)
                {
                    minorIncreaseCost = 25;
                }
                else if (45 <= statValue && statValue < 60)
                {
                    minorIncreaseCost = 45;
                }
                else if (60 <= statValue && statValue < 75)
                {
                    minorIncreaseCost = 65;
                }
                else if (75 <= statValue && statValue < 90)
                {
                    minorIncreaseCost = 90;
                }
                else if (statValue >= 90)
                {
                    minorIncreaseCost = 120;
                }
            }

            // Major increases use the same bands at higher prices; a minor stat of 50 costs 45 and
            // a major stat of 80 costs 135, for a total of 180.
            if (statTraining.majorIncrease != TrainingAttributes.None)
            {
                var statValue = Controller.SelectedBoxer.GetStatValueByBoxerAttributes(statTraining.majorIncrease);
                if (0 <= statValue && statValue < 30)
                {
                    majorIncreaseCost = 15;
                }
                else if (30 <= statValue && statValue < 45)
                {
                    majorIncreaseCost = 35;
                }
                else if (45 <= statValue && statValue < 60)
                {
                    majorIncreaseCost = 65;
                }
                else if (60 <= statValue && statValue < 75)
                {
                    majorIncreaseCost = 95;
                }
                else if (75 <= statValue && statValue < 90)
                {
                    majorIncreaseCost = 135;
                }
                else if (statValue >= 90)
                {
                    majorIncreaseCost = 180;
                }
            }
            
            Debug.Log($"Minor Increase: {statTraining.minorIncrease} - {Controller.SelectedBoxer.GetStatValueByBoxerAttributes(statTraining.minorIncrease)} | Major Increase: {statTraining.majorIncrease} - {Controller.SelectedBoxer.GetStatValueByBoxerAttributes(statTraining.majorIncrease)} | Minor Cost: {minorIncreaseCost} | Major Cost: {majorIncreaseCost}");

            return majorIncreaseCost + minorIncreaseCost;
        }

        public void ExitPreset()
        {
            // Going back is allowed only for this call and then blocked again; the second page is
            // reinitialised with the boxer's unchanged schedule.
            Controller.CanBackPreviousLayout = true;
            Controller.GoToPreviousLayout();
            Controller.CanBackPreviousLayout = false;
            Controller.statTrainingSecondLayout.Init(Controller.SelectedBoxer);
        }

        /// <summary>
        /// Sets the slot directly, without the clamping that vertical input applies.
        /// </summary>
        public void SetIndex(int index)
        {
            presetIndex = index;
        }
        
        /// <summary>
        /// Does nothing; Enter is handled through InputHandler and SubmitInput.
        /// </summary>
        public override void Submit()
        {
            
        }

        public override void HighlightSelectable()
        {
            // The highlighted object is the preset item for the current slot.
            LastSelection = presets[presetIndex].gameObject;
            base.HighlightSelectable();
        }
    }
}
