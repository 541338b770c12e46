// Stand-in for SciChart's IComparable conversions used by label providers (SciChart WPF charts): an axis value as a whole number.
using System;
using System.Globalization;

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    public static class ComparableExtensions
    {
        /// <summary>
        /// The value rounded to the nearest whole number.
        /// </summary>
        public static int ToInt(this IComparable value)
        {
            return (int)Math.Round(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }
    }
}
