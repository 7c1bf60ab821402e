using System;
using System.Collections.Generic;
using UnityEngine;

// Stands in for NoxLibrary's extension methods (the maker's utility library).
namespace NoxLibrary
{
    public static class NoxExtensions
    {
        public static float AtLeast(this float value, float min) => Mathn.AtLeast(value, min);

        /// <summary>
        /// Index of the first element matching the predicate, or -1.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            int i = 0;
            foreach (T item in source)
            {
                if (predicate(item))
                    return i;
                i++;
            }
            return -1;
        }

        public static void SetActive(this Component component, bool value) => component.gameObject.SetActive(value);
    }
}
