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

        /// <summary>
        /// Inserts the item at the index, or adds it at the end when the index is past the end.
        /// </summary>
        public static void InsertOrAdd<T>(this IList<T> list, int index, T item)
        {
            if (index >= 0 && index < list.Count)
            {
                list.Insert(index, item);
            }
            else
            {
                list.Add(item);
            }
        }
    }
}
