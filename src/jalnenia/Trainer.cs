using System;

namespace jalnenia
{
    [Serializable]
    public class Trainer : Staff
    {
        /// <summary>
        /// Paid double for a stronger effect on the boxer's fights.
        /// </summary>
        public bool paidDouble;
    }
}
