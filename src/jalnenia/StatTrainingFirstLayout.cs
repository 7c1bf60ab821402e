/*
 * Builds the first stat-training page, with one schedule row per owned boxer. The rows are created
 * fresh each time the object is enabled and destroyed when it is disabled. selectedSlot tracks the
 * highlighted row and survives enable cycles. Keyboard moves, pointer hover and the slider change
 * which rows are selected or shown. Clicking a row or submitting passes the boxer at that index to
 * the controller's second stat-training page. Rows are built in owned-boxer order, which lets
 * Submit index that list with the same slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace jalnenia
{
    public class StatTrainingFirstLayout : LayoutController, IScrollHandler
    {
        [SerializeField] private TrainingScheduleItem trainSchedulePrefab;
        [SerializeField] private Slider sliderBar;
        [SerializeField] private GameObject sliderHandle;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private Transform content;
        
        /// <summary>
        /// Rows are kept in the same order as GameData.GetOwnedBoxers(), so a row's position is
        /// also its boxer's index.
        /// </summary>
        private List<TrainingScheduleItem> trainingSchedules = new List<TrainingScheduleItem>();
        /// <summary>
        /// It is not reset on disable, so returning to the page restores the last highlighted row
        /// if that row still exists.
        /// </summary>
        private int selectedSlot;
        private MouseWheelDetector mouseWheel;

        public GymSceneController Controller => controller as GymSceneController;
        
        protected override void Start()
        {
            base.Start();
            mouseWheel = GetComponent<MouseWheelDetector>();
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            
            sliderBar.onValueChanged.AddListener(OnMoveSlider);
            // The slider handle appears only when there are three or more boxers.
            sliderHandle.SetActive(GameData.GetOwnedBoxers().Count >= 3);
                
            foreach (var boxer in GameData.GetOwnedBoxers())
            {
                var trainSchedule = Instantiate(trainSchedulePrefab, content);
                trainSchedule.Setup(boxer, Controller.RestDaySprite, Controller.FightDaySprite, Controller.SkillTrainingSprite, this);
                if (trainSchedule.trainingItem.TryGetComponent<EventTrigger>(out var trigger))
                {
                    // Hovering a row selects it; a row with no PointerEnter entry gets no hover
                    // behavior.
                    trigger.triggers.FirstOrDefault(entry => entry.eventID == EventTriggerType.PointerEnter)?.callback.AddListener(_ => Select(trainSchedule));
                }
                if (trainSchedule.trainingItem.TryGetComponent<CustomButton>(out var customButton))
                {
                    customButton.onClick.AddListener(() => Submit());
                }
                trainingSchedules.Add(trainSchedule);
            }
            
            // On the first visit outside story mode, the first row is forced and handed to the
            // tutorial.
            if(!GameData.GetTutorialCompleted(TutorialType.StatTrainingUI.ToString()) && !StoryManager.IsActive())
            {
                selectedSlot = 0;
                App.TutorialManager.ShowTutorial(TutorialType.StatTrainingUI, trainingSchedules[0].GetSelectableObj());
            }
            else
            {
                // If boxers were removed since the last visit, the saved slot can be past the end,
                // so it falls back to row 0; the selection is deferred through the controller's
                // scheduler.
                if (selectedSlot >= trainingSchedules.Count)
                {
                    Controller.Scheduler(() =>
                    {
                        App.InputManager.StoreSelection(trainingSchedules[0].GetSelectableObj());
                        selectedSlot = 0;
                    });
                }
                else
                {
                    Controller.Scheduler(() =>
                    {
                        App.InputManager.StoreSelection(trainingSchedules[selectedSlot].GetSelectableObj());
                    });
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            sliderBar.onValueChanged.RemoveListener(OnMoveSlider);
            
            // Rows are destroyed and the list cleared, so the next OnEnable rebuilds them from
            // current boxer data without duplicates.
            foreach (var trainingSchedule in trainingSchedules)
            {
                Destroy(trainingSchedule.gameObject);
            }
            trainingSchedules.Clear();
        }
        
        protected void Select(TrainingScheduleItem item)
        {
            // Turns a hovered row into a relative move: with slot 1 selected and the row at
            // sibling index 4 hovered, dir is 3 and the slot becomes 4, clamped to the last row.
            ChangeSelectionVertically(item.GetSiblingIndex() - selectedSlot);
        }

        protected override void ChangeSelectionVertically(int dir)
        {
            // Clamped so that moving past either end stays on the first or last row.
            var nextSelection = Mathf.Clamp(selectedSlot + dir, 0, trainingSchedules.Count - 1);
            App.InputManager.StoreSelection(trainingSchedules[nextSelection].GetSelectableObj());
            selectedSlot = nextSelection;
        }
        
        public override void Submit()
        {
            // This relies on the slot order matching the owned-boxer order built in OnEnable.
            Controller.SelectedBoxer = GameData.GetOwnedBoxers()[selectedSlot];
            Controller.GoToStatTrainingSecondPage(Controller.SelectedBoxer);
        }

        /// <summary>
        /// Left empty so the base highlighting does not run; selection goes through
        /// App.InputManager.StoreSelection instead.
        /// </summary>
        public override void HighlightSelectable()
        {
        }

        public void OnMoveSlider(float value)
        {
            // A slider value of 0 shows the top (normalized y 1) and 1 shows the bottom; 0.25
            // gives y 0.75.
            scrollRect.normalizedPosition = (1f - value) * Vector2.up;
        }
        
        public void OnScroll(PointerEventData eventData)
        {
            // Wheel events on this object are forwarded to the MouseWheelDetector found in Start.
            mouseWheel.OnScroll(eventData);
        }

    }
}
