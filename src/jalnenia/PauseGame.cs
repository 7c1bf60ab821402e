/*
 * Keeps pause state in static fields, so other screens can call IsGamePaused or BlockPause without
 * a reference. Each new instance takes over in Awake and resets both flags. The current instance's
 * OnDestroy clears itself and the paused flag. Escape toggles through InputHandler: Pause saves
 * Time.timeScale and sets it to zero, and Resume restores the saved value.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace jalnenia
{
    /// <summary>
    /// The pause menu. Escape opens it during a fight (stopping game time) and closes it again,
    /// unless pausing is blocked; hiding this object (as the round panels do) takes pausing away.
    /// </summary>
    public class PauseGame : MonoBehaviour
    {
        [SerializeField] private GameObject pausePanel;

        private static PauseGame instance;
        /// <summary>
        /// Shared by every screen that checks IsGamePaused before handling Enter.
        /// </summary>
        private static bool isPaused;
        /// <summary>
        /// Blocks only new pauses; Escape still resumes a pause already open.
        /// </summary>
        private static bool isBlocked;
        /// <summary>
        /// A scale of 0.5 before pausing comes back as 0.5, not 1.
        /// </summary>
        private float timeScaleBefore = 1f;

        public static PauseGame Instance => instance;

        public static bool IsGamePaused()
        {
            return isPaused;
        }

        public static void BlockPause(bool block)
        {
            isBlocked = block;
        }

        private void Awake()
        {
            instance = this;
            isPaused = false;
            isBlocked = false;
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

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
                // isBlocked is left as is; the next instance's Awake resets it.
                isPaused = false;
            }
        }

        private void InputHandler(Key key)
        {
            if (key != Key.Escape)
                return;

            // Resuming needs no check, so Escape always ends a pause, even outside a fight.
            if (isPaused)
                Resume();
            else if (!isBlocked && App.GameManager != null && App.GameManager.CurrentSceneController is FightSceneController)
                Pause();
        }

        public void Pause()
        {
            // Without this guard, a second Pause would overwrite timeScaleBefore with 0.
            if (isPaused)
                return;
            isPaused = true;
            timeScaleBefore = Time.timeScale;
            Time.timeScale = 0;
            if (pausePanel != null)
                pausePanel.SetActive(true);
            App.AudioManager?.PauseMusic(true);
        }

        /// <summary>The resume button's handler.</summary>
        public void Resume()
        {
            // A Resume without a pause leaves Time.timeScale untouched.
            if (!isPaused)
                return;
            isPaused = false;
            Time.timeScale = timeScaleBefore;
            if (pausePanel != null)
                pausePanel.SetActive(false);
            App.AudioManager?.PauseMusic(false);
        }
    }
}
