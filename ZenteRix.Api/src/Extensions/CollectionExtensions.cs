using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Api.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Removes the items that match (each with its own change notification on observable collections); returns how many.
        /// </summary>
        public static int RemoveAll<T>(this ICollection<T> collection, Func<T, bool> match)
        {
            var toRemove = collection.Where(match).ToList();
            foreach (var item in toRemove)
            {
                collection.Remove(item);
            }

            return toRemove.Count;
        }
    }
}
