using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The fight scene's trinket panel; the scene only shows and hides it.
    /// </summary>
    public class TrinketReceivedUI : MonoBehaviour
    {
    }
}
