/*
 * Shows one text over a boxer at a time. Every Show call overwrites the text and color and
 * restarts the countdown, so a new hit replaces the previous number rather than stacking with it.
 * Update counts down the frame time and clears and hides the text once the time runs out.
 */
using TMPro;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The number that pops over a boxer who takes a hit (or the word for a dodge), shown for a
    /// moment and then cleared.
    /// </summary>
    public class DamageNumbers : MonoBehaviour
    {
        [SerializeField] private TMP_Text numberText;
        [SerializeField] private float showTime = 0.8f;
        [SerializeField] private Color regularColor = Color.white;
        [SerializeField] private Color criticalColor = Color.yellow;
        [SerializeField] private Color blockedColor = new Color(0.6f, 0.6f, 0.6f, 1f);

        private float timeLeft;

        public void ShowBlockedDamage(float damage, float unblockedDamage)
        {
            // For damage 12.4 with 30 unblocked, this shows "12 (blocked 18)", since 30 - 12.4 =
            // 17.6 rounds to 18.
            Show($"{Mathf.RoundToInt(damage)} (blocked {Mathf.RoundToInt(unblockedDamage - damage)})", blockedColor);
        }

        public void ShowCriticalDamage(float damage)
        {
            Show($"{Mathf.RoundToInt(damage)}!", criticalColor);
        }

        public void ShowRegularDamage(float damage)
        {
            Show(Mathf.RoundToInt(damage).ToString(), regularColor);
        }

        public void ShowText(string text)
        {
            Show(text, regularColor);
        }

        private void Show(string text, Color color)
        {
            numberText.text = text;
            numberText.color = color;
            numberText.gameObject.SetActive(true);
            timeLeft = showTime;
        }

        private void Update()
        {
            if (timeLeft <= 0) return;
            // The timer is decreased first and then tested, and once it is at or below 0 Update
            // does nothing until the next Show.
            if ((timeLeft -= Time.deltaTime) <= 0)
            {
                numberText.text = "";
                numberText.gameObject.SetActive(false);
            }
        }
    }
}
