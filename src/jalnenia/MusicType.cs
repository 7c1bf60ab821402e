/*
 * Music categories: title screen, office and fight.
 */
namespace jalnenia
{
    public enum MusicType
    {
        Title,
        Office,
        Fight
    }
}
