using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

namespace jalnenia
{
    /// <summary>
    /// The fight speed (1x, 2x or 3x game time). The player changes it with Left/Right or the
    /// speed button while a round is running; the scene turns changing off between rounds and
    /// during the knockdown minigame. The choice is kept in PlayerPrefs.
    /// </summary>
    public class FightSpeedHandler : SingletonMB<FightSpeedHandler>
    {
        public const string SPEED_PREF = "FightSpeed";
        private static readonly float[] speeds = { 1f, 2f, 3f };
        private static int speedIndex;

        [SerializeField] private TMP_Text speedText;

        private bool canChangeSpeed;

        public static float TimeScale => speeds[speedIndex];
        public bool CanChangeSpeed => canChangeSpeed;

        private void Start()
        {
            speedIndex = Mathf.Clamp(PlayerPrefs.GetInt(SPEED_PREF, 0), 0, speeds.Length - 1);
            UpdateText();
        }

        private void OnEnable()
        {
            if (App.InputManager != null)
                App.InputManager.OnInput += InputHandler;
        }

        private void OnDisable()
        {
            if (App.InputManager != null)
                App.InputManager.OnInput -= InputHandler;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Leaving the fight must not leave the rest of the game fast.
            Time.timeScale = 1f;
        }

        private void InputHandler(Key key)
        {
            if (PauseGame.IsGamePaused()) return;
            if (key == Key.RightArrow) ChangeSpeed(1);
            else if (key == Key.LeftArrow) ChangeSpeed(-1);
        }

        /// <summary>The speed button: steps to the next speed, from the fastest back to 1x.</summary>
        public void CycleSpeed()
        {
            if (!canChangeSpeed) return;
            SetSpeed((speedIndex + 1) % speeds.Length);
        }

        public void ChangeSpeed(int direction)
        {
            if (!canChangeSpeed) return;
            SetSpeed(Mathf.Clamp(speedIndex + direction, 0, speeds.Length - 1));
        }

        private void SetSpeed(int index)
        {
            if (index == speedIndex) return;
            speedIndex = index;
            Time.timeScale = TimeScale;
            App.AudioManager.PlaySfx("UI select 2");
            UpdateText();
            Debug.Log($"Fight speed: {TimeScale}x");
        }

        /// <summary>Allows changes again and puts the chosen speed back on the clock.</summary>
        public void EnableChangeSpeed()
        {
            canChangeSpeed = true;
            Time.timeScale = TimeScale;
        }

        public void DisableChangeSpeed()
        {
            canChangeSpeed = false;
        }

        public void SaveSpeedSettings()
        {
            PlayerPrefs.SetInt(SPEED_PREF, speedIndex);
            PlayerPrefs.Save();
        }

        private void UpdateText()
        {
            if (speedText) speedText.text = $"{TimeScale}x";
        }
    }
}
