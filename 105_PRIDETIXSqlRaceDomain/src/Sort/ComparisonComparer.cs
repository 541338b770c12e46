/*
 * Adapts a Comparison<T> delegate to IComparer<T>, so a lambda can be used wherever a comparer is
 * needed, such as inside ComparerProxy's chain.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Sort
{
    internal class ComparisonComparer<T> : IComparer<T>
    {
        private readonly System.Comparison<T> comparison;

        public ComparisonComparer(System.Comparison<T> comparison)
        {
            this.comparison = comparison;
        }
        
        public int Compare(T x, T y)
        {
            return comparison.Invoke(x, y);
        }
    }
}
