namespace jalnenia
{
    /// <summary>
    /// Halves the price of the next skill training booked within the week (SkillTrainingLayout
    /// uses it up when the training is accepted).
    /// </summary>
    public class SkillTrainingDiscount : DailyEvent
    {
        public SkillTrainingDiscount()
            : base("SkillTrainingDiscount", "Skill Training Discount",
                  "A visiting coach offers half price on the next skill training booked this week.", 7)
        {
        }
    }
}
