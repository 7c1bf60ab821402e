using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The options screen. While blockOptionControls is set, a panel opened over it (the streaming
    /// panel) has the navigation; the panel clears it when it closes, and the options screen then
    /// hands the input back to the scene it was opened over.
    /// </summary>
    public class OptionsController : MonoBehaviour
    {
        public bool blockOptionControls;
        private bool panelWasOpen;

        private void Update()
        {
            SceneController scene = App.GameManager != null ? App.GameManager.CurrentSceneController : null;
            if (panelWasOpen && !blockOptionControls && scene != null)
            {
                scene.BlockInput = false;
                if (scene.CurrentLayout != null)
                    scene.CurrentLayout.HighlightSelectable();
            }
            panelWasOpen = blockOptionControls;
        }
    }
}
