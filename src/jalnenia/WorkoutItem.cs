using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// One workout of the second stat-training page's grid. It stays locked ("?") until
    /// SetupAvailable gives it the workout the boxer can do.
    /// </summary>
    public class WorkoutItem : MonoBehaviour, IScrollHandler
    {
        [SerializeField] private Image workoutImage;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private GameObject lockedOverlay;
        [SerializeField] private CustomButton button;

        private MouseWheelDetector mouseWheel;
        private StatTrainingSecondLayout layout;

        public StatsTrainingSO StatsTraining { get; private set; }
        public bool IsAvailable { get; private set; }

        public void SetMouseWheel(MouseWheelDetector detector)
        {
            mouseWheel = detector;
        }

        public void SetupAvailable(StatsTrainingSO so, StatTrainingSecondLayout layout)
        {
            StatsTraining = so;
            this.layout = layout;
            IsAvailable = true;

            workoutImage.sprite = so.trainingImage;
            nameText.text = LocalizationManager.RealtimeTextLocalization(so.trainingName);
            lockedOverlay.SetActive(false);

            button.onClick.AddListener(OnClick);
        }

        /// <summary>A click picks this workout for the selected day.</summary>
        private void OnClick()
        {
            layout.SetSelectedWorkout(this);
            layout.ClickWorkout();
        }

        public void OnScroll(PointerEventData eventData)
        {
            if (mouseWheel)
            {
                mouseWheel.OnScroll(eventData);
            }
        }
    }
}
