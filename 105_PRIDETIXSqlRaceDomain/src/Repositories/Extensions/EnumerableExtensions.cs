/*
 * Splits a sequence lazily into consecutive lists of at most max items each, with the remainder in
 * the last list; for example, 7 items with max 3 give lists of 3, 3 and 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Repositories.Extensions
{
    internal static class EnumerableExtensions
    {
        #region Methods

        public static IEnumerable<List<T>> InSetsOf<T>(this IEnumerable<T> source, int max)
        {
            var toReturn = new List<T>(max);
            foreach (var item in source)
            {
                toReturn.Add(item);
                if (toReturn.Count == max)
                {
                    yield return toReturn;
                    // Starts a new list after each yield, because the yielded list now belongs to
                    // the caller.
                    toReturn = new List<T>(max);
                }
            }
            // Only yields a remainder that is not empty, so an empty source yields no lists at
            // all.
            if (toReturn.Any())
            {
                yield return toReturn;
            }
        }

        #endregion
    }
}
