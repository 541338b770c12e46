/*
 * Combines several comparers into one ordering: each pair goes through them in the order given,
 * and the first non-zero result decides, so later comparers only break ties.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Sort
{
    internal class ComparerProxy<T> : IComparer<T>
    {
        private readonly IComparer<T>[] comparers;

        public ComparerProxy(params IComparer<T>[] comparers)
        {
            this.comparers = comparers;
        }

        public ComparerProxy(List<IComparer<T>> comparers)
        {
            this.comparers = comparers.ToArray();
        }


        public int Compare(T x, T y)
        {
            var result = 0;

            // With no comparers the loop never runs, so every pair compares as equal (0).
            for (var i = 0; result == 0 && i < comparers.Length; i++)
            {
                result = comparers[i].Compare(x, y);
            }

            return result;
        }
    }
}
