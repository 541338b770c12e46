using System.Collections.Generic;

namespace ZenteRix.Plugins.Controls.Helpers
{
    /// <summary>
    /// Extremes of a collection of values.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// The largest and smallest of the values that are numbers (NaN is skipped); NaN for both when there is none.
        /// </summary>
        public static void GetMaxMinFromCollection(this IEnumerable<double> values, out double max, out double min)
        {
            max = double.NaN;
            min = double.NaN;
            foreach (var value in values)
            {
                if (double.IsNaN(value))
                {
                    continue;
                }

                if (double.IsNaN(max) || value > max)
                {
                    max = value;
                }

                if (double.IsNaN(min) || value < min)
                {
                    min = value;
                }
            }
        }
    }
}
