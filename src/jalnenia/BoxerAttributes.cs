/*
 * The seven trainable attributes; declaration order sets listing and tie order.
 */
namespace jalnenia
{
    public enum BoxerAttributes
    {
        Strength,
        Blocking,
        Endurance,
        Footwork,
        Accuracy,
        Speed,
        Technique
    }
}
