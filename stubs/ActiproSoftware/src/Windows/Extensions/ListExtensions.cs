// Stand-in for the list extension methods of ActiproSoftware.Windows.Extensions (Actipro WPF controls).
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Adds the items one by one, in order, to the end of the list.
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Removes every item that matches, from the end of the list back to its start.
        /// </summary>
        public static void RemoveAll<T>(this IList<T> list, Predicate<T> match)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (match(list[i]))
                {
                    list.RemoveAt(i);
                }
            }
        }
    }
}
