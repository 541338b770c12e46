using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Plot
{
    /// <summary>
    /// Compares two values in descending order. 
    /// </summary>
    /// <typeparam name="T">The type of value being compared.</typeparam>
    public class DescendingComparer<T> : IComparer<T> where T : IComparable<T>
    {
        public int Compare(T x, T y)
        {
            // Negating CompareTo reverses the order, so larger values sort first; for example,
            // comparing 5 with 3 gives a negative result.
            return -x.CompareTo(y);
        }
    }
}
