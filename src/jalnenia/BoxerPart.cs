using System;

namespace jalnenia
{
    /// <summary>
    /// One customizable part of a boxer's look: which sprite and which colour.
    /// </summary>
    [Serializable]
    public class BoxerPart
    {
        public int partIndex;
        public int colorIndex;
    }
}
