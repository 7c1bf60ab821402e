// Stands in for NoxLibrary's RangeHelper (the maker's utility library).
namespace NoxLibrary
{
    public static class RangeHelper
    {
        public static float ToAbsolute(float relative, FloatRange range) => Mathn.ToAbsolute(relative, range.Min, range.Max);
    }
}
