using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// One of the three preset rows of the preset page: the saved week as seven day icons and
    /// names. A preset never saved shows seven rest days.
    /// </summary>
    public class PresetItems : MonoBehaviour
    {
        [SerializeField] private GymSceneController controller;
        [SerializeField] private Image[] dayImages;
        [SerializeField] private TMP_Text[] dayTexts;

        public void ReplacePreset(Training[] trainings)
        {
            for (int i = 0; i < dayImages.Length; i++)
            {
                WorkoutType workout = trainings != null && i < trainings.Length && trainings[i] != null ? trainings[i].workout : WorkoutType.RestDay;
                StatsTrainingSO so = App.BoxersManager.StatsTrainings.FirstOrDefault(x => x.workout == workout);

                if (so == null)
                {
                    dayImages[i].sprite = controller.RestDaySprite;
                    dayTexts[i].text = "Rest";
                }
                else
                {
                    dayImages[i].sprite = so.trainingImage;
                    dayTexts[i].text = LocalizationManager.RealtimeTextLocalization(so.trainingName);
                }
            }
        }
    }
}
