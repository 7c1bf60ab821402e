using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace jalnenia
{
    /// <summary>
    /// Money, the game's constants, the scene controller that has the focus and scene changes. The
    /// Initialization scene stays loaded at index 0; every other scene is loaded additively on top.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        // Signed like the schedule shows them: workouts and skill days drain, rest gives.
        public float ENERGY_DECREASE_PER_WORKOUT = -10f;
        public float ENERGY_GAIN_PER_REST = 20f;
        public float ENERGY_DECREASE_PER_SKILL = -30f;
        public int TRINKET_MAX_USES = 3;

        [Tooltip("Tournaments whose occurrences are the recurring fights of the calendar")]
        [SerializeField] private TournamentSO[] recurringTournaments = new TournamentSO[0];

        private readonly List<SceneController> sceneControllers = new List<SceneController>();
        private readonly HackConsole hack = new HackConsole();

        public bool IsComingBackFromFight { get; set; }
        public bool IsAnotherBoxerBooked { get; set; }
        public HackConsole Hack => hack;

        /// <summary>
        /// The last enabled scene controller that is still enabled; null when none is.
        /// </summary>
        public SceneController CurrentSceneController
        {
            get
            {
                sceneControllers.RemoveAll(controller => controller == null);
                return sceneControllers.Count > 0 ? sceneControllers[sceneControllers.Count - 1] : null;
            }
        }

        /// <summary>
        /// The recurring fights of the current month and the next one, as fight events on the
        /// calendar (no boxer booked on them).
        /// </summary>
        public IEnumerable<CalendarEvent> RecurringFights
        {
            get
            {
                LocalDate today = GameData.GetCurrentDate();
                if (today == null)
                    yield break;

                LocalDate monthStart = new LocalDate(1, today.Month, today.Year);
                LocalDate end = monthStart + 56 - 1;
                foreach (TournamentSO tournament in recurringTournaments)
                {
                    if (tournament == null || tournament.Interval <= 0)
                        continue;
                    foreach (LocalDate date in tournament.GetAllOccurrencesBetween(monthStart, end))
                        yield return new CalendarEvent(date, CalendarEventType.FightEvent, new Fight(tournament.FightType, ""));
                }
            }
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            // The language chosen in the settings applies before any scene shows a text.
            LocalizationManager.Initialization();
        }

        internal void RegisterSceneController(SceneController controller)
        {
            sceneControllers.Remove(controller);
            sceneControllers.Add(controller);
        }

        internal void UnregisterSceneController(SceneController controller)
        {
            sceneControllers.Remove(controller);
        }

        public void CreditMoney(int amount)
        {
            GameData.SetCash(GameData.GetCash() + amount);
        }

        public void DebitMoney(int amount)
        {
            GameData.SetCash(GameData.GetCash() - amount);
        }

        public bool CheckSceneOpen(string sceneName)
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.name == sceneName && scene.isLoaded)
                    return true;
            }
            return false;
        }

        public void UnloadScene(SceneName scene)
        {
            if (scene == SceneName.Initialization)
                return;
            if (CheckSceneOpen(scene.ToString()))
                SceneManager.UnloadSceneAsync(scene.ToString());
        }

        /// <summary>
        /// Unloads every scene but Initialization, then loads the given scene additively.
        /// </summary>
        public void UnloadAndGo(SceneName scene)
        {
            UnloadAndGo(scene.ToString());
        }

        public void UnloadAndGo(string sceneName)
        {
            List<string> open = new List<string>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
                open.Add(SceneManager.GetSceneAt(i).name);

            foreach (string name in open.Where(name => name != SceneName.Initialization.ToString()))
                SceneManager.UnloadSceneAsync(name);

            if (sceneName != SceneName.Initialization.ToString())
                SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }

        public void GoToTitleNow()
        {
            PauseGame.Instance?.Resume();
            FindObjectOfType<TutorialUI>()?.gameObject.SetActive(false);
            App.TutorialManager?.SetStatus(false);
            Time.timeScale = 1;
            IsComingBackFromFight = false;
            IsAnotherBoxerBooked = false;
            App.AudioManager?.PlayMusic(MusicType.Title, 1f, 1f);
            UnloadAndGo(SceneName.Title);
        }
    }
}
