using System.Collections.Generic;

namespace jalnenia
{
    public static class Utils
    {
        /// <summary>
        /// Whether the boxer's stat is at least the amount.
        /// </summary>
        public static bool CheckSkillRequirement(BoxerAttributes stat, int amount, Boxer boxer)
        {
            return boxer.GetStatValueByBoxerAttributes(stat) >= amount;
        }

        /// <summary>
        /// Appends the skill to the list when the boxer meets its stat requirement; entries already
        /// in the list are added again.
        /// </summary>
        public static void AddSkills<T>(List<T> list, T skill, BoxerAttributes stat, int amount, Boxer boxer)
        {
            if (CheckSkillRequirement(stat, amount, boxer))
                list.Add(skill);
        }
    }
}
