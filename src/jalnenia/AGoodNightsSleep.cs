namespace jalnenia
{
    using System.Linq;

    /// <summary>
    /// For the day it starts, the day's workouts drain half the usual energy.
    /// </summary>
    public class AGoodNightsSleep : DailyEvent
    {
        public AGoodNightsSleep()
            : base("AGoodNightsSleep", "A Good Night's Sleep",
                  "Your boxers slept like babies. Today's workouts take half the usual energy.", 1)
        {
        }

        /// <summary>
        /// Only worth having when some boxer has a stat workout today.
        /// </summary>
        public override bool Qualifies()
        {
            return base.Qualifies() && GameData.GetOwnedBoxers().Any(boxer =>
            {
                Training[] trainings = boxer.GetScheduledTrainings();
                return trainings != null && trainings.Length > 0 && trainings[0] != null && ClockTransition.IsWorkout(trainings[0].workout);
            });
        }
    }
}
