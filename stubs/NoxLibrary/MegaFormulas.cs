using System;

// Stands in for NoxLibrary's MegaFormulas (the maker's utility library): the progression curve.
namespace NoxLibrary
{
    public static class MegaFormulas
    {
        /// <summary>
        /// Progression curve from the input range [inMin, inMax] to the output range
        /// [outMin, outMax], bent so that it passes through (midIn, midOut): the relative input t
        /// is raised to the power p with midT^p = midOut's relative value. Inputs outside the range
        /// are clamped to it. OverallProgression(x, 0, 1, 0, 100, 50, 0.5f) is x / 100.
        /// </summary>
        public static float OverallProgression(float x, float outMin, float outMax, float inMin, float inMax, float midIn, float midOut)
        {
            float t = Mathn.Clamp((x - inMin) / (inMax - inMin), 0f, 1f);
            float midT = (midIn - inMin) / (inMax - inMin);
            float midRel = (midOut - outMin) / (outMax - outMin);
            double p = Math.Log(midRel) / Math.Log(midT);
            return outMin + (float)Math.Pow(t, p) * (outMax - outMin);
        }
    }
}
