using System;

namespace ZenteRix.Api.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// The index of the first item that matches; -1 when none does.
        /// </summary>
        public static int FindIndex<T>(this T[] array, Predicate<T> match)
        {
            return Array.FindIndex(array, match);
        }
    }
}
