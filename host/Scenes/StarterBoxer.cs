using System.Linq;
using jalnenia;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Stands in for the new career's first recruit, which the game here has no screen for: a
    /// career without boxers gets its rivals and its first boxer as Sandbox.TestNewGame makes them,
    /// and is saved. The Office and Gym scenes carry it.
    /// </summary>
    internal class StarterBoxer : MonoBehaviour
    {
        private void Awake()
        {
            if (GameData.Current == null || GameData.GetGameMode() != GameMode.CareerMode || GameData.GetOwnedBoxers().Any())
                return;

            for (int i = 0; i < 5; i++)
                GameData.AddRival(App.BoxersManager.GenerateBoxer(BoxerTier.Amateur, "", "", true, false, false, false));

            GameData.AddBoxer(App.BoxersManager.GenerateBoxer(BoxerTier.Amateur, "", "", false, false, false, false));
            GameData.Save();
        }
    }
}
