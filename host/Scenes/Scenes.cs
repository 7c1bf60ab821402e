/*
 * Lists the scene names and registers each one with the static Build method of its scene class.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Registers each scene's builder under its scene name.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// These strings must match the names registered below exactly. Nothing ties the two lists
        /// together, so a new scene has to be added to both by hand.
        /// </summary>
        public static readonly List<string> Names = new List<string>
        {
            "Initialization", "Title", "Office", "Gym", "Fight", "Story", "Sandbox"
        };

        public static void RegisterAll()
        {
            SceneManager.Register("Initialization", InitializationScene.Build);
            SceneManager.Register("Title", TitleScene.Build);
            SceneManager.Register("Office", OfficeScene.Build);
            SceneManager.Register("Gym", GymScene.Build);
            SceneManager.Register("Fight", FightScene.Build);
            SceneManager.Register("Story", StoryScene.Build);
            SceneManager.Register("Sandbox", SandboxScene.Build);
        }
    }
}
