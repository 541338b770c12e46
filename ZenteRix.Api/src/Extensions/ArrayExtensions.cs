using System;
using System.Collections.Generic;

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

        /// <summary>
        /// The index of the first item of the list that matches; -1 when none does.
        /// </summary>
        public static int FindIndex<T>(this IList<T> list, Predicate<T> match)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Puts the new item in the old item's place, or adds it at the end when the list does not hold the old item.
        /// </summary>
        public static void ReplaceOrAddItem<T>(this IList<T> list, T oldItem, T newItem)
        {
            var index = list.IndexOf(oldItem);
            if (index >= 0)
            {
                list[index] = newItem;
            }
            else
            {
                list.Add(newItem);
            }
        }
    }
}
