using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The first half of a skill's name, trainable once the boxer has the required stat.
    /// </summary>
    [CreateAssetMenu(fileName = "SkillPrefix", menuName = "ScriptableObjects/Skill Prefix")]
    public class BoxerSkillPrefixSO : ScriptableObject
    {
        public string prefix;
        public BoxerAttributes statRequirement;
        public int requirementAmount;
    }
}
