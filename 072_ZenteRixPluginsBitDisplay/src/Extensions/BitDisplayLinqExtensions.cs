/*
 * Returns the largest value produced by selector, or defaultValue only when the sequence is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Plugins.BitDisplay.Extensions
{
    public static class BitDisplayLinqExtensions
    {
        public static int MaxOrDefault<TSource>(this IEnumerable<TSource> source,
            Func<TSource, int> selector, int defaultValue = 0)
        {
            var max = defaultValue;
            // Because the first value replaces the default, values -3 and -7 with default 0 yield
            // -3, not 0.
            var gotFirst = false;
            foreach (var each in source.Select(selector))
            {
                if (!gotFirst)
                {
                    max = each;
                    gotFirst = true;
                }
                else if (each > max)
                {
                    max = each;
                }
            }
            return max;
        }
    }
}
