/*
 * A Staff subtype with no members of its own, marked [Serializable].
 */
using System;

namespace jalnenia
{
    [Serializable]
    public class Therapist : Staff
    {
    }
}
