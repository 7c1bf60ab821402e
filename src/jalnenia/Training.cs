using System;

namespace jalnenia
{
    /// <summary>
    /// One day of a boxer's week: the workout and the stats it raises and lowers.
    /// </summary>
    [Serializable]
    public class Training
    {
        public WorkoutType workout;
        public TrainingAttribute majorIncrease;
        public TrainingAttribute minorIncrease;
        public TrainingAttribute minorDecrease;

        public Training(WorkoutType workout)
        {
            this.workout = workout;
        }
    }
}
