/*
 * A serializable Staff subtype that adds no members of its own.
 */
using System;

namespace jalnenia
{
    [Serializable]
    public class Manager : Staff
    {
    }
}
