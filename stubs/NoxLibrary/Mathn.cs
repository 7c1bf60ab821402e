// Stands in for NoxLibrary's Mathn (the maker's utility library): clamping and range helpers.
namespace NoxLibrary
{
    public static class Mathn
    {
        public static float AtLeast(float value, float min) => value < min ? min : value;

        public static int AtLeast(int value, int min) => value < min ? min : value;

        public static float AtMost(float value, float max) => value > max ? max : value;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        /// <summary>
        /// Maps a relative value (0 = min, 1 = max) onto the range; min may be above max.
        /// </summary>
        public static float ToAbsolute(float relative, float min, float max) => min + relative * (max - min);
    }
}
