/*
 * A serializable Staff kind that adds no members of its own.
 */
using System;

namespace jalnenia
{
    [Serializable]
    public class Doctor : Staff
    {
    }
}
