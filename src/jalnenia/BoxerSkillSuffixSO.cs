using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The second half of a skill's name, trainable once the boxer has the required stat.
    /// </summary>
    [CreateAssetMenu(fileName = "SkillSuffix", menuName = "ScriptableObjects/Skill Suffix")]
    public class BoxerSkillSuffixSO : ScriptableObject
    {
        public string suffix;
        public BoxerAttributes statRequirement;
        public int requirementAmount;
    }
}
