/*
 * Fight moments that can trigger commentator lines: hits, criticals, dodges, combos, low health,
 * knockouts.
 */
namespace jalnenia
{
    public enum FightCommentatorDialogueCondition
    {
        DealAHit,
        DealACriticalHit,
        BoxerDodgesSuccessfully,
        Reach3ComboHits,
        Reach5ComboHits,
        BoxerHitsAfterTaking2ComboHits,
        BoxerIsAt25PercentHealth,
        OnBoxerKOed
    }
}
