/*
 * A serializable pair of display strings: a boxer's name and a workout's name.
 */
using System;

namespace jalnenia
{
    [Serializable]
    public class UnlockedTrainingNotification
    {
        public string boxerName;
        public string workoutName;
    }
}
