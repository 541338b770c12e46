// Stand-in for SciChart.Core.Extensions.EnumerableExtensions (SciChart WPF charts): running an action on every item.
using System;
using System.Collections.Generic;

namespace SciChart.Core.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEachDo<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
