using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The options screen. While blockOptionControls is set, a panel opened over it (the streaming
    /// panel) has the navigation; the panel clears it when it closes, and the options screen then
    /// gives the input back to the scene it was opened over, if that scene had it.
    /// </summary>
    public class OptionsController : MonoBehaviour
    {
        public bool blockOptionControls;
        private bool panelWasOpen;
        private bool sceneWasBlocked;

        public void OpenPanel(GameObject panel)
        {
            SceneController scene = App.GameManager.CurrentSceneController;
            sceneWasBlocked = scene == null || scene.BlockInput;
            blockOptionControls = true;
            panel.SetActive(true);
        }

        private void Update()
        {
            SceneController scene = App.GameManager != null ? App.GameManager.CurrentSceneController : null;
            if (panelWasOpen && !blockOptionControls && scene != null && !sceneWasBlocked)
            {
                scene.BlockInput = false;
                if (scene.CurrentLayout != null)
                    scene.CurrentLayout.HighlightSelectable();
            }
            panelWasOpen = blockOptionControls;
        }
    }
}
