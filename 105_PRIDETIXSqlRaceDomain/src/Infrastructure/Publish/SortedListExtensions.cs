/*
 * Lower-bound lookups on a SortedList: these find the index of the first key greater than or equal
 * to the given key. The result is -1 when the list is empty or the key is above every key, and
 * FindFirstElementWithIndexGreaterThanOrEqualTo then returns default(TU).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
    internal static class SortedListExtensions
    {
        public static TU FindFirstElementWithIndexGreaterThanOrEqualTo<T, TU>(
            this SortedList<T, TU> sortedList, T key)
        {
            var index = BinarySearch(sortedList.Keys, key);
            if (index == -1)
            {
                return default(TU);
            }
            return sortedList.Values[index];
        }

        public static int FindFirstIndexGreaterThanOrEqualTo<T, TU>(
            this SortedList<T, TU> sortedList, T key)
        {
            return BinarySearch(sortedList.Keys, key);
        }

        private static int BinarySearch<T>(IList<T> list, T value)
        {
            if (list == null)
            {
                throw new ArgumentNullException("Provided list is null");
            }

            if (list.Count == 0)
            {
                return -1;
            }

            var comparer = Comparer<T>.Default;
            if (comparer.Compare(value, list.Last()) > 0)
            {
                return -1;
            }

            // Halves the range, moving lower past keys smaller than the value and pulling upper
            // below the rest.
            int lower = 0;
            int upper = list.Count - 1;
            while (lower < upper)
            {
                int middle = lower + (upper - lower) / 2;
                if (comparer.Compare(list[middle], value) < 0)
                {
                    lower = middle + 1;
                }
                else
                {
                    upper = middle - 1;
                }
            }

            // Final step past a smaller key. For keys [1,2,5,6] and value 4, the loop ends at
            // lower 2 (key 5), which is returned.
            if (comparer.Compare(list[lower], value) < 0)
            {
                lower++;
            }

            return lower >= list.Count ? -1 : lower;
        }
    }
}
