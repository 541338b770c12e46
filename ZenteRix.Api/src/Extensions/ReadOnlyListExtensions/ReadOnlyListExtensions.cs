using System.Collections.Generic;

namespace ZenteRix.Api.Extensions.ReadOnlyListExtensions
{
    public static class ReadOnlyListExtensions
    {
        /// <summary>
        /// The index of the first item equal to the value; -1 when the list holds none.
        /// </summary>
        public static int IndexOf<T>(this IReadOnlyList<T> list, T value)
        {
            var comparer = EqualityComparer<T>.Default;
            for (var i = 0; i < list.Count; i++)
            {
                if (comparer.Equals(list[i], value))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
