using System;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    public static class ArrayExtension
    {
        /// <summary>
        /// Creates a new array and copies a sub-section of an existing array
        /// </summary>
        /// <typeparam name="T">The type of the original array</typeparam>
        /// <param name="data">The original array to be copied from</param>
        /// <param name="index">The starting index of the subsection in the original array</param>
        /// <param name="length">The length of the desired array (which will be the length of the subsection in the original array, if
        /// it exists)</param>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            // Throws if index or length is negative, or if index + length goes past the end of
            // data. For example, data of length 5 with index 3 and length 2 gives elements 3 and
            // 4.
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
