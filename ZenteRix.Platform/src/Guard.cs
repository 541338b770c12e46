using System;
using System.Globalization;

namespace ZenteRix.Platform
{
    /// <summary>
    /// Checks of arguments that throw when a value breaks the rule.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// Throws <see cref="ArgumentOutOfRangeException"/> (for the parameter, with the reason) when the value is below the minimum.
        /// </summary>
        public static void GreaterThanOrEqualTo<T>(T value, T minimum, string parameterName, string reason)
            where T : IComparable<T>
        {
            if (value.CompareTo(minimum) < 0)
            {
                throw new ArgumentOutOfRangeException(parameterName, value,
                    string.Format(CultureInfo.InvariantCulture, "{0} is less than {1}. {2}", value, minimum, reason));
            }
        }
    }
}
