/*
 * Shows one achievement popup at a time and queues the rest in arrival order. While the popup is
 * active, Setup only queues. Otherwise Setup activates the popup, sets the localized title and a
 * trophy sprite, and plays the intro. OnFinishAnimation hides the popup and passes the oldest
 * queued achievement back to Setup.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalnenia
{
    public class AchievementsNotification : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI achievementTitle;
        [SerializeField] private Image achievementIcon;
        [SerializeField] private Animator anim;

        [SerializeField] private Sprite[] trophies;

        private List<Achievement> queuedAchievements = new();

        public void Setup(Achievement ach)
        {
            if (gameObject.activeInHierarchy)
            {
                queuedAchievements.Add(ach);
                return;
            }
            else
            {

                gameObject.SetActive(true);


                achievementTitle.text = LocalizationManager.RealtimeTextLocalization(ach.Name);

                // Removes spaces and the characters ! - ' , so that "Knock-Out!" becomes
                // "KnockOut". The first trophy whose name contains that text, ignoring case, is
                // used, or null if none does.
                string achName = ach.Name.Replace(" ", "");
                achName = achName.Replace("!", "");
                achName = achName.Replace("-", "");
                achName = achName.Replace("'", "");
                achName = achName.Replace(",", "");

                achievementIcon.sprite = trophies.FirstOrDefault(spriteName => spriteName.name.IndexOf(achName, System.StringComparison.OrdinalIgnoreCase) >= 0);
            }
            Debug.Log("Showing notification " + ach.Name);
            anim.SetTrigger("Intro");
        }

        public void OnFinishAnimation()
        {
            gameObject.SetActive(false);
            if (queuedAchievements.Count > 0)
            {
                Setup(queuedAchievements[0]);
                queuedAchievements.RemoveAt(0);
            }
        }
    }
}
