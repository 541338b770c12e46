namespace PRIDETIX.SqlRace.Domain
{
    using System.Collections.Generic;

    /// <summary>
    /// Set of extension methods used by SessionBase to reduce duplication when
    /// handling lists of different types.
    /// </summary>
    internal static class ListExtensions
    {
        /// <summary>Adds an item to a list is it does not exist already.</summary>
        /// <returns>Index of an item in a list.</returns>
        /// <param name="list">List.</param>
        /// <param name="item">Item.</param>
        /// <typeparam name="T">Item type.</typeparam>
        public static int AddWithoutDuplication<T>(this IList<T> list, T item)
        {
            // IndexOf uses the list's equality comparison and scans linearly. If equal items
            // already exist, the first index is returned.
            var index = list.IndexOf(item);

            if (index == -1)
            {
                // The count before adding is the new item's index when Add appends at the end.
                index = list.Count;
                list.Add(item);
            }

            return index;
        }
    }
}
