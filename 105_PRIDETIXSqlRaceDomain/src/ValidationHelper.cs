using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Argument checks shared by the entity constructors.
    /// </summary>
    internal static class ValidationHelper
    {
        /// <summary>
        /// Throws when value is longer than maximumLength characters.
        /// </summary>
        public static void ValidateArgumentLength(string value, string argumentName, int maximumLength)
        {
            // A null value passes; only length is checked here.
            if (value != null && value.Length > maximumLength)
            {
                throw new ArgumentException($"{argumentName} cannot be longer than {maximumLength} characters", argumentName);
            }
        }

        public static void ValidateForNull(object value, string message)
        {
            if (value == null)
            {
                // This single string is taken as the exception's parameter name.
                throw new ArgumentNullException(message);
            }
        }

        public static void ValidateCollectionForNullOrEmpty<T>(IEnumerable<T> collection, string message)
        {
            // Null and an empty collection both throw ArgumentException. Any() reads only up to
            // the first element.
            if (collection == null || !collection.Any())
            {
                throw new ArgumentException(message);
            }
        }
    }
}
