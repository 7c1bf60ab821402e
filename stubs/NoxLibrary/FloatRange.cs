using System;

// Stands in for NoxLibrary's FloatRange (the maker's utility library): a serializable min-max pair.
namespace NoxLibrary
{
    [Serializable]
    public struct FloatRange
    {
        public float Min;
        public float Max;

        public FloatRange(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
