using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The knockdown minigame's feedback object (its flash and shake are art only).
    /// </summary>
    public class KOFeedback : MonoBehaviour
    {
    }
}
