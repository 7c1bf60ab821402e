/*
 * Lists the input control schemes the game distinguishes, one value per scheme.
 */
namespace jalnenia
{
    public enum JALNENIAControlScheme
    {
        Keyboard,
        Gamepad,
        XBOX,
        Playstation,
        Switch
    }
}
