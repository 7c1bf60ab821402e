namespace jalnenia
{
    /// <summary>
    /// Saved as numbers (a boxer's available workouts), so the order must not change.
    /// </summary>
    public enum WorkoutType
    {
        RestDay,
        FightDay,
        SkillTraining,
        Archery,
        BattingCage,
        Catch,
        Cycling,
        Firewalking,
        FlyCatching
    }
}
