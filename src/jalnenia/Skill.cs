using System;

namespace jalnenia
{
    /// <summary>
    /// A skill is named by a prefix and a suffix, each from its own skill asset.
    /// </summary>
    [Serializable]
    public class Skill
    {
        public string prefix;
        public string suffix;
        /// <summary>
        /// The boxer's rank when the skill was trained: one skill a tier.
        /// </summary>
        public BoxerTier tier;
    }
}
