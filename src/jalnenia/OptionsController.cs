using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The options screen. While blockOptionControls is set, a panel opened over it (the streaming
    /// panel) has the navigation; the panel clears it when it closes.
    /// </summary>
    public class OptionsController : MonoBehaviour
    {
        public bool blockOptionControls;
    }
}
