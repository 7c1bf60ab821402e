/*
 * Names the tutorials; values are numbered from 0 in declared order, so inserting one in the
 * middle renumbers every value after it.
 */
namespace jalnenia
{
    public enum TutorialType
    {
        OfficeHub,
        StatTrainingUI,
        StatTraining,
        SkillTraining,
        ClockingOut,
        RecruitmentAnother,
        Roster,
        AccessingBooking,
        AfterBookingFriday,
        ClockOutThenParticipate,
        TacticsAndEndOfRound,
        Items,
        KnockedOutMinigame,
        FightSpeed,
        AfterFight,
        PrizeFightQuest,
        MuxyPlayAsOpponent
    }
}
