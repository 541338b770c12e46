// Stand-in for SciChart's IComparable conversions in SciChart.Core.Extensions (SciChart WPF charts): a data value as a double.
using System;
using System.Globalization;

namespace SciChart.Core.Extensions
{
    public static class ComparableExtensions
    {
        public static double ToDouble(this IComparable value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
