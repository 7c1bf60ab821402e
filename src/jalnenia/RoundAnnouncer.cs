using TMPro;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Shows "Round N" between rounds; Announce returns how long the announcement lasts so the
    /// fight can wait for it.
    /// </summary>
    public class RoundAnnouncer : MonoBehaviour
    {
        [SerializeField] private TMP_Text roundText;
        [SerializeField] private float duration = 1.5f;

        private float timeLeft;

        public float Announce(int round)
        {
            roundText.text = LocalizationManager.RealtimeTextLocalization("Round") + " " + round;
            timeLeft = duration;
            gameObject.SetActive(true);
            if (!StoryManager.IsDialoguePlaying())
                App.AudioManager.PlaySfx("Round announcer");
            Debug.Log(roundText.text);
            return duration;
        }

        private void Update()
        {
            if ((timeLeft -= Time.deltaTime) <= 0)
                gameObject.SetActive(false);
        }
    }
}
