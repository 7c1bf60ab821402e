using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A gym workout: its name and picture and the stats it raises and lowers.
    /// </summary>
    [CreateAssetMenu(fileName = "StatsTraining", menuName = "ScriptableObjects/Stats Training")]
    public class StatsTrainingSO : ScriptableObject
    {
        public WorkoutType workout;
        public string trainingName;
        public Sprite trainingImage;
        public TrainingAttribute majorIncrease;
        public TrainingAttribute minorIncrease;
        public TrainingAttribute minorDecrease;
        /// <summary>
        /// The rank from which a boxer may schedule this workout.
        /// </summary>
        public BoxerTier unlockTier;
    }
}
