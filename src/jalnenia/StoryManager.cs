using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace jalnenia
{
    /// <summary>
    /// Runs the story of the career's StoryScenario. Its scenes (StoryDialogueSO assets in
    /// Data/Story/&lt;scenario&gt;/, in file-name order) play one after another in the Story scene's
    /// StoryDialogueUI. The current scene is the last one played: its action identifier tells the
    /// office, the gym and the fight what the story wants until the next scene plays. The progress
    /// is kept in the career's scenario data, so it is saved with the career.
    /// </summary>
    public static class StoryManager
    {
        // Scenes played so far: 0 before the story begins, past the last scene once it has ended.
        private const string SCENE_KEY = "Story_Scene";
        private const string SCENE_DAY_KEY = "Story_Scene_Day";
        private const string SCENE_FINISHED_KEY = "Story_Scene_Finished";
        private const string FIGHT_BOOKED_KEY = "Story_Fight_Booked";
        private const string POPUP_PENDING_KEY = "Story_Popup_Pending";

        private static StoryScenario loadedScenario;
        private static StoryDialogueSO[] scenes;

        // The Story scene loads on a later frame; a dialogue waiting for it counts as playing.
        private const int STORY_SCENE_LOAD_FRAMES = 300;

        private static StoryDialogueUI playingUI;
        private static int storySceneLoadFrame = -1;
        private static bool dialoguePlaying;
        private static bool fightConditionCompleted;
        private static bool returningToOffice;
        private static Action customCallback;

        public static string ActionIdentifier => GetCurrentScene()?.ActionIdentifier ?? "";

        /// <summary>
        /// False once a scene has booked a fight, until the office has shown its "Get Prepared" alert.
        /// </summary>
        public static bool PopupPlayed => !IsStoryMode() || GameData.GetScenarioData(POPUP_PENDING_KEY) == 0;

        public static bool IsActive() => GetCurrentScene() != null;

        public static bool IsDialoguePlaying() => dialoguePlaying && (playingUI != null || IsLoadingStoryScene());

        public static void SetDialoguePlaying(bool value) => dialoguePlaying = value;

        public static bool GetActionIdentifier(string id) => GetCurrentScene()?.ActionIdentifier == id;

        public static bool GetActionIdentifier_FightEvent() => GetActionIdentifier("Fight_Event");
        public static bool GetActionIdentifier_MatchHalfway() => GetActionIdentifier("Match_Halfway");
        public static bool GetActionIdentifier_MatchHalfwayKO() => GetActionIdentifier("Match_Halfway_KO");
        public static bool GetActionIdentifier_MatchThreeQuarters() => GetActionIdentifier("Match_Three_Quarters");
        public static bool GetActionIdentifier_Disqualification() => GetActionIdentifier("Disqualification");
        public static bool GetActionIdentifier_PlayerLose() => GetActionIdentifier("Player_Lose");
        public static bool GetActionIdentifier_PlayerLoseResults() => GetActionIdentifier("Player_Lose_Results");
        public static bool GetActionIdentifier_PlayerWin() => GetActionIdentifier("Player_Win");
        public static bool GetActionIdentifier_WinByKO() => GetActionIdentifier("Win_By_KO");
        public static bool GetActionIdentifier_TournamentUnwinnableLastMatch() => GetActionIdentifier("Tournament_Unwinnable_Last_Match");

        public static bool GetMustWinFight() => GetCurrentScene()?.MustWin ?? false;
        public static bool GetMustLoseFight() => GetCurrentScene()?.MustLose ?? false;
        public static bool GetMustWin4RoundsFight() => GetCurrentScene()?.MustWin4Rounds ?? false;
        public static bool GetFightEventComemoration() => GetCurrentScene()?.Commemoration ?? false;

        /// <summary>
        /// The first name and surname of the current scene's opponent; null when the scene books no
        /// fight (or outside the story).
        /// </summary>
        public static string[] GetFightEventOpponent()
        {
            StoryDialogueSO scene = GetCurrentScene();
            return scene != null && scene.HasFight ? scene.Opponent : null;
        }

        public static int GetBoxerCustomPart(string name) => FindOpponentScene(name)?.HeadPart ?? 0;
        public static int GetBoxerHairIndex(string name) => FindOpponentScene(name)?.HairIndex ?? 0;
        public static int GetBoxerSkinColorIndex(string name) => FindOpponentScene(name)?.SkinColorIndex ?? 0;
        public static int GetBoxerGloveColorIndex(string name) => FindOpponentScene(name)?.GloveColorIndex ?? 0;
        public static int GetBoxerTrunksColorIndex(string name) => FindOpponentScene(name)?.TrunksColorIndex ?? 0;
        public static int GetBoxerBootsColorIndex(string name) => FindOpponentScene(name)?.BootsColorIndex ?? 0;

        /// <summary>
        /// Runs once, when the next dialogue that plays has ended (or the one playing now), instead of
        /// closing the dialogue UI. A callback whose component has been destroyed since is dropped.
        /// </summary>
        public static void SetCustomCallback(Action callback) => customCallback = callback;

        public static void DisableStoryDialogueUI()
        {
            StoryDialogueUI ui = FindStoryDialogueUI();
            if (ui != null)
                ui.gameObject.SetActive(false);
        }

        /// <summary>
        /// Makes the next scene current and plays its dialogue in the Story scene (loaded additively
        /// when it is not open). Past the last scene the story ends and a custom callback runs at once.
        /// </summary>
        public static void PlayNextScene()
        {
            if (!IsStoryMode())
                return;

            StoryDialogueSO[] list = GetScenes();
            int next = GameData.GetScenarioData(SCENE_KEY);

            if (next >= list.Length)
            {
                Debug.Log($"Story: {GameData.GetCurrentStoryScenario()} has no more scenes.");
                GameData.SetScenarioData(SCENE_KEY, list.Length + 1);
                EndDialogue();
                return;
            }

            StoryDialogueSO scene = list[next];
            GameData.SetScenarioData(SCENE_KEY, next + 1);
            GameData.SetScenarioData(SCENE_DAY_KEY, GameData.GetCurrentDate().GetElapsedDays);
            GameData.SetScenarioData(SCENE_FINISHED_KEY, 0);
            GameData.SetScenarioData(FIGHT_BOOKED_KEY, 0);
            Debug.Log($"Story: scene {next + 1}/{list.Length} ({scene.name}) - {scene.ActionIdentifier}");

            dialoguePlaying = true;
            playingUI = null;
            StoryDialogueUI ui = FindStoryDialogueUI();
            if (ui != null)
            {
                Play(ui, scene);
                return;
            }

            if (!IsLoadingStoryScene())
            {
                storySceneLoadFrame = Time.frameCount;
                SceneManager.LoadScene(SceneName.Story.ToString(), LoadSceneMode.Additive);
            }
            PlayWhenStorySceneLoads(scene);
        }

        /// <summary>
        /// Marks the current scene's task as done (the gym's story training), so the office plays the
        /// next scene.
        /// </summary>
        public static void FinishScene()
        {
            if (IsActive())
                GameData.SetScenarioData(SCENE_FINISHED_KEY, 1);
        }

        /// <summary>
        /// A story fight that starts over goes back to the scene that booked it, undoing the scenes
        /// played during the fight.
        /// </summary>
        public static void RevertSceneBeforeFight()
        {
            if (!IsStoryMode())
                return;

            StoryDialogueSO[] list = GetScenes();
            int played = Math.Min(GameData.GetScenarioData(SCENE_KEY), list.Length);

            for (int i = played - 1; i >= 0; i--)
            {
                if (list[i].HasFight)
                {
                    GameData.SetScenarioData(SCENE_KEY, i + 1);
                    GameData.SetScenarioData(SCENE_FINISHED_KEY, 0);
                    GameData.SetScenarioData(FIGHT_BOOKED_KEY, 1);
                    break;
                }
            }

            fightConditionCompleted = false;
            dialoguePlaying = false;
            customCallback = null;
            DisableStoryDialogueUI();
        }

        /// <summary>
        /// Whether the office may play the next scene: at the start of the story; or, for the current
        /// scene, once its task is finished, its booked fight is off the calendar, its days have passed
        /// or its scenario data key has reached the value.
        /// </summary>
        public static bool CheckNextSceneConditions()
        {
            if (!IsStoryMode())
                return false;

            StoryDialogueSO[] list = GetScenes();
            int played = GameData.GetScenarioData(SCENE_KEY);

            if (played == 0)
                return list.Length > 0;
            if (played >= list.Length)
                return false;

            StoryDialogueSO scene = list[played - 1];

            if (GameData.GetScenarioData(SCENE_FINISHED_KEY) != 0)
                return true;

            if (scene.HasFight && GameData.GetScenarioData(FIGHT_BOOKED_KEY) != 0 &&
                !GameData.GetCalendar().Any(cal => cal.fight != null && cal.fight.isStoryMode))
                return true;

            if (scene.DaysToNextScene > 0 &&
                GameData.GetCurrentDate().GetElapsedDays >= GameData.GetScenarioData(SCENE_DAY_KEY) + scene.DaysToNextScene)
                return true;

            return !string.IsNullOrEmpty(scene.ConditionKey) &&
                   GameData.GetScenarioData(scene.ConditionKey) >= scene.ConditionValue;
        }

        public static void SetFightConditionCompleted(bool value) => fightConditionCompleted = value;

        public static bool IsFightConditionCompleted() => fightConditionCompleted;

        public static void SetPopupPlayed(bool value)
        {
            if (IsStoryMode())
                GameData.SetScenarioData(POPUP_PENDING_KEY, value ? 0 : 1);
        }

        public static void SetReturningToOffice(bool value) => returningToOffice = value;

        private static bool IsStoryMode() => GameData.Current != null && GameData.GetGameMode() == GameMode.StoryMode;

        private static StoryDialogueSO GetCurrentScene()
        {
            if (!IsStoryMode())
                return null;

            StoryDialogueSO[] list = GetScenes();
            int played = GameData.GetScenarioData(SCENE_KEY);
            return played >= 1 && played <= list.Length ? list[played - 1] : null;
        }

        private static StoryDialogueSO[] GetScenes()
        {
            StoryScenario scenario = GameData.GetCurrentStoryScenario();

            if (scenes == null || loadedScenario != scenario || (scenes.Length > 0 && scenes[0] == null))
            {
                scenes = Assets.LoadAll<StoryDialogueSO>("Story/" + scenario).OrderBy(scene => scene.name, StringComparer.Ordinal).ToArray();
                loadedScenario = scenario;
            }

            return scenes;
        }

        private static StoryDialogueSO FindOpponentScene(string name)
        {
            if (!IsStoryMode())
                return null;

            return GetScenes().FirstOrDefault(scene => scene.HasFight && scene.Opponent[0] == name);
        }

        private static StoryDialogueUI FindStoryDialogueUI()
        {
            Scene story = SceneManager.GetSceneByName(SceneName.Story.ToString());
            if (!story.isLoaded)
                return null;

            foreach (GameObject root in story.GetRootGameObjects())
            {
                StoryDialogueUI ui = root.GetComponentInChildren<StoryDialogueUI>(true);
                if (ui != null)
                    return ui;
            }

            return null;
        }

        private static bool IsLoadingStoryScene()
        {
            return storySceneLoadFrame >= 0 && Time.frameCount >= storySceneLoadFrame &&
                   Time.frameCount - storySceneLoadFrame < STORY_SCENE_LOAD_FRAMES;
        }

        private static void Play(StoryDialogueUI ui, StoryDialogueSO scene)
        {
            storySceneLoadFrame = -1;
            playingUI = ui;
            ui.PlayDialogue(scene, () => OnSceneDialogueEnded(scene), false);
        }

        private static async void PlayWhenStorySceneLoads(StoryDialogueSO scene)
        {
            // What follows an await runs in the next frame.
            while (IsLoadingStoryScene())
            {
                await Task.Yield();

                StoryDialogueUI ui = FindStoryDialogueUI();
                if (ui != null)
                {
                    Play(ui, scene);
                    return;
                }
            }

            // Gone past the wait (or the game was reset meanwhile): the scene counts as seen.
            storySceneLoadFrame = -1;
            Debug.LogError("Story: the Story scene has no StoryDialogueUI.");
            OnSceneDialogueEnded(scene);
        }

        private static void OnSceneDialogueEnded(StoryDialogueSO scene)
        {
            dialoguePlaying = false;

            if (scene.HasFight)
                BookFight(scene);

            EndDialogue();
        }

        private static void EndDialogue()
        {
            Action callback = customCallback;
            customCallback = null;

            if (callback != null && !(callback.Target is UnityEngine.Object owner && owner == null))
                callback();
            else
                DisableStoryDialogueUI();
        }

        /// <summary>
        /// Puts the scene's fight on the calendar for the first owned boxer, fightInDays from today,
        /// and has the office announce it.
        /// </summary>
        private static void BookFight(StoryDialogueSO scene)
        {
            Boxer boxer = GameData.GetOwnedBoxers().FirstOrDefault();
            if (boxer == null)
            {
                Debug.LogWarning($"Story: no boxer to fight {string.Join(" ", scene.Opponent)}.");
                return;
            }

            LocalDate date = GameData.GetCurrentDate() + scene.FightInDays;
            GameData.AddCalendarEvent(new CalendarEvent(date, CalendarEventType.FightEvent, new Fight(scene.FightType, boxer.GetId(), true)));
            GameData.SetScenarioData(FIGHT_BOOKED_KEY, 1);
            GameData.StoryScheduledFights++;
            SetPopupPlayed(false);
            SetReturningToOffice(true);
        }
    }
}
