/*
 * Names the two game modes, career and story, as enum values.
 */
namespace jalnenia
{
    public enum GameMode
    {
        CareerMode,
        StoryMode
    }
}
