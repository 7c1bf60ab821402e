using UnityEngine;

namespace Host
{
    /// <summary>
    /// The title scene: blank here, a place to go back to (LoadingScreenPanel.GoToTitleNow).
    /// </summary>
    public static class TitleScene
    {
        public static void Build()
        {
            new GameObject("Title");
        }
    }
}
