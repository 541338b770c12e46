using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Api.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when the sequence holds no item.
        /// </summary>
        public static bool Empty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }
    }
}
