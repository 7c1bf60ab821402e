using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// One stat bar of the second stat-training page, with the change the highlighted workout
    /// would make: "++" major increase, "+" minor increase, "-" minor decrease.
    /// </summary>
    public class TrainingStatItem : MonoBehaviour
    {
        [SerializeField] private Image bar;
        [SerializeField] private TMP_Text valueText;
        [SerializeField] private TMP_Text changeText;

        /// <summary>Fills the bar from a stat value of 0 to 100.</summary>
        public void SetBarWidth(float value)
        {
            bar.fillAmount = Mathf.Clamp01(value / 100f);
            valueText.text = Mathf.RoundToInt(value).ToString();
        }

        public void ResetStatsChanges()
        {
            changeText.text = "";
        }

        public void ShowStatsChange(bool majorIncrease, bool minorIncrease, bool minorDecrease)
        {
            if (majorIncrease)
                changeText.text = "++";
            else if (minorIncrease)
                changeText.text = "+";
            else if (minorDecrease)
                changeText.text = "-";
        }
    }
}
