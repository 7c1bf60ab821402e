/*
 * A serializable record of a boxer's name and a learned skill with its description.
 */
using System;

namespace jalnenia
{
    [Serializable]
    public class LearnedSkillNotification
    {
        public string firstName;
        public string lastName;
        public string skillName;
        public string skillDescription;
    }
}
