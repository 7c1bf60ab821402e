using System.Linq;
using jalnenia;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.SceneParts;

namespace Host
{
    /// <summary>
    /// The Story scene: the story's dialogue box (background, speaker portrait, speaker name, the
    /// line, a continue button), hidden until StoryManager plays a scene in it. StoryManager loads
    /// it additively over the office, the gym or the fight. Opened on its own (no office, gym or
    /// fight open), a starter loads the story career (or starts one) and plays its next scene.
    /// </summary>
    public static class StoryScene
    {
        private static readonly string[] gameplayScenes = { "Office", "Gym", "Fight" };

        public static void Build()
        {
            GameObject root = new GameObject("Story");
            BuildDialogueUI(root.transform);

            if (!gameplayScenes.Any(name => SceneManager.GetSceneByName(name).isLoaded))
                root.AddComponent<StoryStarter>();
        }

        private static StoryDialogueUI BuildDialogueUI(Transform parent)
        {
            GameObject box = Child(parent, "StoryDialogue");
            box.SetActive(false);
            StoryDialogueUI ui = box.AddComponent<StoryDialogueUI>();

            Serialized.Set(ui, "backgroundImage", Child(box.transform, "StoryBackground").AddComponent<Image>());
            GameObject portrait = Child(box.transform, "StoryPortrait");
            Serialized.Set(ui, "portraitImage", portrait.AddComponent<Image>());
            Serialized.Set(ui, "portraitAnimator", portrait.AddComponent<Animator>());
            Serialized.Set(ui, "speakerText", Text(box.transform, "StorySpeaker", ""));
            Serialized.Set(ui, "dialogueText", Text(box.transform, "StoryText", ""));

            Button next = Child(box.transform, "Story_Continue").AddComponent<Button>();
            Text(next.transform, "Story_Continue_Label", "Continue");
            Serialized.Set(ui, "continueButton", next);
            return ui;
        }

        /// <summary>
        /// Stands in for starting a story from the title screen, which the game here has no
        /// screen for: loads the story save, or starts a story career, gives it its boxer when it
        /// has none (as OfficeScene's starter does for a new career) and plays the next scene when
        /// the story lets it.
        /// </summary>
        private class StoryStarter : MonoBehaviour
        {
            private async void Start()
            {
                if (GameData.Current == null || GameData.GetGameMode() != GameMode.StoryMode)
                {
                    // The game's first load is the career's, which MuxyManager answers by loading
                    // the career again; the story is loaded after it, so it stays.
                    try
                    {
                        await DataManager.LoadAllAsync(GameMode.CareerMode);
                    }
                    catch (System.Exception)
                    {
                        DataManager.NewGame(GameMode.CareerMode);
                        await DataManager.LoadAllAsync(GameMode.CareerMode);
                    }

                    try
                    {
                        await DataManager.LoadAllAsync(GameMode.StoryMode);
                    }
                    catch (System.Exception)
                    {
                        DataManager.NewGame(GameMode.StoryMode);
                    }
                }

                if (!GameData.GetOwnedBoxers().Any())
                {
                    Boxer boxer = App.BoxersManager.GenerateBoxer(BoxerTier.Amateur, "", "", false, false, true, false);
                    boxer.SetLastFightDate(GameData.GetCurrentDate());
                    GameData.AddBoxer(boxer);
                    GameData.Save();
                }

                if (StoryManager.CheckNextSceneConditions())
                    StoryManager.PlayNextScene();
                else
                    Debug.Log($"Story: the current scene ({StoryManager.ActionIdentifier}) has not ended yet.");
            }
        }
    }
}
