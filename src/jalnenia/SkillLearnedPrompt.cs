using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The skill-training page's panel for a learned skill. Nothing opens it yet: learned skills
    /// are told as the office's new-day messages.
    /// </summary>
    public class SkillLearnedPrompt : MonoBehaviour
    {
    }
}
