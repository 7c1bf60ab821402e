using System;

namespace jalnenia
{
    /// <summary>
    /// A facility of the agency (gym, clinic or lounge): its rank and what that rank gives.
    /// </summary>
    [Serializable]
    public class Facilities
    {
        public BoxerTier rank = BoxerTier.Amateur;
        public int pointGain = 1;
    }
}
