namespace jalnenia
{
    /// <summary>
    /// A stat a workout changes; Null when it changes none.
    /// </summary>
    public enum TrainingAttribute
    {
        Null,
        Strength,
        Blocking,
        Endurance,
        Footwork,
        Accuracy,
        Speed,
        Technique
    }
}
