/*
 * The referee outcomes to animate: player win, opponent win or draw.
 */
namespace jalnenia
{
    public enum RefereeAnim
    {
        PlayerWin,
        OpponentWin,
        Draw
    }
}
