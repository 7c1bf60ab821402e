/*
 * A 28-day event, announcing higher trainer fees, that can occur only when the base checks pass
 * and a trainer is hired.
 */
namespace jalnenia
{
    /// <summary>
    /// For a month, extending a trainer's contract costs 5% more.
    /// </summary>
    public class SkillTrainingPriceHike : DailyEvent
    {
        public SkillTrainingPriceHike()
            : base("SkillTrainingPriceHike", "Price Hike",
                  "Trainers across the city raised their fees. Trainer contracts cost 5% more this month.", 28)
        {
        }

        public override bool Qualifies()
        {
            Trainer trainer = GameData.GetTrainer();
            // A null trainer fails the check instead of throwing, so a career with no trainer
            // record never gets this event.
            return base.Qualifies() && trainer != null && trainer.isHired;
        }
    }
}
