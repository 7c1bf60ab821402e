/*
 * Gives TrainingAttribute's Null value the alias None as a compile-time constant.
 */
namespace jalnenia
{
    public static class TrainingAttributes
    {
        public const TrainingAttribute None = TrainingAttribute.Null;
    }
}
