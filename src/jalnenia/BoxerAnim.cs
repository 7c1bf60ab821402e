/*
 * The animation states a fighting boxer can be in, from idle through punches, hits and dodges to
 * the final verdict.
 */
namespace jalnenia
{
    public enum BoxerAnim
    {
        Idle,
        Tired,
        JabLeft,
        JabRight,
        Jab,
        LeftHook,
        RightHook,
        BlockHit,
        HitLeft,
        HitRight,
        CleanHit,
        KO,
        DodgeHook,
        DodgeLeft,
        DodgeRight,
        WeaveLeft,
        WeaveRight,
        Step,
        Duck,
        DeclaredWinner,
        DeclaredLoser
    }
}
