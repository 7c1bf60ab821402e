namespace jalnenia
{
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// Ends the office day: shows the audience (Muxy) status on the way out and runs the clock
    /// transition, which ends the day and starts the next one.
    /// </summary>
    public class ClockOutHandler : MonoBehaviour
    {
        [SerializeField] private ClockTransition clockTransition;
        [SerializeField] private TMP_Text muxyStatusText;

        public ClockTransition ClockTransition => clockTransition;

        /// <summary>
        /// Tells the streamer, while Muxy is connected, whether an audience poll is still running
        /// as the day ends; hidden otherwise.
        /// </summary>
        public void ShowMuxyStatus()
        {
            MuxyManager muxy = App.MuxyManager;
            bool connected = muxy != null && muxy.IsMuxyAuthenticated;

            muxyStatusText.gameObject.SetActive(connected);

            if (connected)
                muxyStatusText.text = LocalizationManager.RealtimeTextLocalization(muxy.IsPollRunning ? "Audience poll in progress" : "Connected to Muxy");
        }

        /// <summary>
        /// The clock-out once the office has allowed it (no fight event today, nobody else booked).
        /// </summary>
        public void StartClockOut(OfficeSceneController controller)
        {
            clockTransition.StartClockTransition(controller);
        }

        /// <summary>
        /// The clock-out a story scene forces: none of the office's checks, so today's fight
        /// bookings are dropped here before the day ends.
        /// </summary>
        public void AutoStartClockOut(OfficeSceneController controller)
        {
            ShowMuxyStatus();

            LocalDate today = GameData.GetCurrentDate();
            foreach (Boxer boxer in GameData.GetOwnedBoxers())
                boxer.RemoveScheduleForFight(today);

            App.AudioManager.PlaySfx("the day is ending transition");
            StartClockOut(controller);
        }
    }
}
