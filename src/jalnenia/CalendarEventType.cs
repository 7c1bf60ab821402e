/*
 * Kinds of calendar entries: fights, skill training, stat training.
 */
namespace jalnenia
{
    public enum CalendarEventType
    {
        FightEvent,
        SkillTrainingEvent,
        StatTrainingEvent
    }
}
