using UnityEngine;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// The game's button, with a switch for its hover sound.
    /// </summary>
    public class CustomButton : Button
    {
        [SerializeField] private bool disableHoverSound;

        public bool DisableHoverSound => disableHoverSound;

        public void SetDisableHoverSound(bool value)
        {
            disableHoverSound = value;
        }
    }
}
