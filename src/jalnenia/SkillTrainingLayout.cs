/*
 * Lets the player pick an owned boxer and request a skill training session in the gym scene. Start
 * sets the list title and a selection callback that only records the chosen boxer on the shared
 * GymSceneController. Submit then checks that boxer against a series of eligibility rules and, if
 * they all pass, opens the training prompt with a price. Confirming the prompt schedules the
 * session through the controller and refreshes the list's schedule display.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

namespace jalnenia
{
    public class SkillTrainingLayout : BoxerListLayout
    {
        [SerializeField] SkillTrainingPrompt trainingPrompt;
        [SerializeField] SkillLearnedPrompt learnedPrompt;
        
        int promptsCount;

        public GymSceneController Controller => controller as GymSceneController;
        
        protected override void Start()
        {
            base.Start();
            
            boxerListUI.SetTitle(LocalizationManager.RealtimeTextLocalization("SKILL TRAINING"));
            // Selecting a row only records the boxer; Submit reads Controller.SelectedBoxer later.
            boxerListUI.OnBoxerSelected = OnBoxerSelected;
            
            // The tutorial is shown only while it is not marked as completed.
            if (!GameData.GetTutorialCompleted(TutorialType.SkillTraining.ToString()))
            {
                App.TutorialManager.ShowTutorial(TutorialType.SkillTraining);
            }
        }
        
        public override void OnActivated()
        {
            base.OnActivated();
            // Both flags are cleared on activation so this layout receives input again.
            Controller.BlockInput = false;
            App.InputManager.BlockInputManagerUpdate = false;
        }
        
        bool DoesBoxerStillExist(string firstName, string lastName)
        {
            return GameData.GetOwnedBoxers().Any(boxer => boxer.GetName() == firstName && boxer.GetSurName() == lastName);
        }
        
        public override void Submit()
        {
            // The selection is stored and then cleared first, so each alert below can pass
            // LastSelection as the object to reselect.
            App.InputManager.StoreCurrentSelection();
            App.InputManager.ClearSelection();
            
            // The checks run in a fixed order, and the first one that fails shows its alert and
            // returns: a session already today, a fight this week, energy below 70, a skill
            // already in the current tier.
            if (Controller.HasSkillTrainingToday())
            {
                App.AlertManager.ShowAlert("Training Session", "Can't undergo a skill training because there already is another skill training in progress.", "Continue", null, App.InputManager.LastSelection, false, false);
                return;
            }
            
            if (Controller.CheckFightSchedule())
            {
                App.AlertManager.ShowAlert("Training Session", "New skills can't be trained during a week where a fight is scheduled.", "Continue", null, App.InputManager.LastSelection, false, false);
                return;
            }

            if (Controller.SelectedBoxer.GetEnergy() < 70)
            {
                App.AlertManager.ShowAlert("Training Session", "Not enough energy.", "Continue", null, App.InputManager.LastSelection, false, false);
                return;
            }
            
            if (Controller.HasSkillInCurrentTier())
            {
                App.AlertManager.ShowAlert("Training Session", "A boxer can only learn one skill per tier.", "Continue", null, App.InputManager.LastSelection, false, false);
                return;
            }

            // The price prompt appears only when skills are available and a random skill can be
            // chosen.
            if (Controller.CheckAvailableSkills() && Controller.GetRandomChosenSkill() != null)
            {
                // The price rises with the number of innate skills the boxer already has: 0 gives
                // 1500, 2 gives 5400, and 5 or more gives 14400.
                var cost = Controller.SelectedBoxer.GetInnateSkills().Count switch
                {
                    0 => 1500,
                    1 => 3200,
                    2 => 5400,
                    3 => 8000,
                    4 => 11000,
                    5 => 14400,
                    _ => 14400,
                };
                
                if (DailyEventManager.SkillTrainingDiscount.IsActive())
                {
                    // Integer halving while the daily discount is active, so 5400 becomes 2700 and
                    // 1500 becomes 750.
                    cost /= 2;
                }
                
                trainingPrompt.ShowMessage(Controller.SelectedBoxer, cost, OnAskedSkillTraining, null);
            }
            else
            {
                App.AlertManager.ShowAlert("Training Session", "No available trainings at the moment...", "Continue", null, App.InputManager.LastSelection, false, false);
            }
        }
        
        /// <summary>
        /// Callback from the training prompt; false means the player declined, and nothing changes.
        /// </summary>
        void OnAskedSkillTraining(bool result)
        {
            if(result == false)
                return;
            
            if (DailyEventManager.SkillTrainingDiscount.IsActive())
            {
                // Confirming clears the discount's saved data after its halved price has been
                // offered.
                DailyEventManager.SkillTrainingDiscount.ResetSavedData();
            }
            
            Controller.ScheduleSkillTraining();
            boxerListUI.UpdateTrainingSchedule();
        }

        public override void Back(System.Action callback = null)
        {
            // Back only releases a blocked controller input; it performs no navigation.
            if(controller.BlockInput)
                controller.BlockInput = false;
        }

        private void OnBoxerSelected(Boxer boxer)
        {
            Controller.SelectedBoxer = boxer;
        }
    }
}
