/*
 * One side's match outcome; None means no result.
 */
namespace jalnenia
{
    public enum FightResult
    {
        None,
        Winner,
        Loser,
        Draw
    }
}
