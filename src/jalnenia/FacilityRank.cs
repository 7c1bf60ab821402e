using System;

namespace jalnenia
{
    /// <summary>
    /// Price of reaching a facility rank and what the rank gives.
    /// </summary>
    [Serializable]
    public class FacilityRank
    {
        public int cost;
        public int pointGain;
    }
}
