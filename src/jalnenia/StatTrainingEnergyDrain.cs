using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// The energy bar of the second stat-training page: the selected boxer's energy once the week's
    /// schedule has run, day by day (rest adds, workouts and skill days drain, fight days are
    /// skipped), kept within 0 to 100.
    /// </summary>
    public class StatTrainingEnergyDrain : MonoBehaviour
    {
        [SerializeField] private GymSceneController controller;
        [SerializeField] private Image energyBar;
        [SerializeField] private TMP_Text energyText;

        /// <summary>The energy after the week as a fraction of the full bar (0 to 1).</summary>
        public float ActualEnergy => EnergyAfterWeek() / 100f;

        private float EnergyAfterWeek()
        {
            Boxer boxer = controller.SelectedBoxer;
            if (boxer == null)
                return 0;

            float energy = boxer.GetEnergy();
            Training[] trainings = boxer.GetScheduledTrainings();
            for (int i = 0; i < trainings.Length; i++)
            {
                if (trainings[i] == null)
                    continue;

                switch (trainings[i].workout)
                {
                    case WorkoutType.FightDay:
                        continue;
                    case WorkoutType.RestDay:
                        energy += Mathf.Abs(App.GameManager.ENERGY_GAIN_PER_REST);
                        break;
                    case WorkoutType.SkillTraining:
                        energy -= Mathf.Abs(App.GameManager.ENERGY_DECREASE_PER_SKILL);
                        break;
                    default:
                        energy -= ClockTransition.WorkoutEnergyDrain(i);
                        break;
                }
                energy = Mathf.Clamp(energy, 0, 100);
            }

            return energy;
        }

        private void Update()
        {
            float energy = EnergyAfterWeek();
            energyBar.fillAmount = energy / 100f;
            energyText.text = Mathf.RoundToInt(energy).ToString();
        }
    }
}
