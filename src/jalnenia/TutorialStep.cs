using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// One tutorial pop-up: its type, and the English title and description (localized when shown).
    /// </summary>
    [CreateAssetMenu(fileName = "TutorialStep", menuName = "ScriptableObjects/TutorialStep")]
    public class TutorialStep : ScriptableObject
    {
        public TutorialType TutorialType;
        public string TutorialTitle;
        [TextArea(3, 10)] public string TutorialDescription;
    }
}
