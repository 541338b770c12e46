using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZenteRix.Api.Filter
{
    /// <summary>
    /// Orders filter values of mixed types: no value first, then numbers by size, times by time, text in culture
    /// order; values of different kinds by kind.
    /// </summary>
    public class TypeAwareComparer : IComparer<FilterItem>
    {
        public int Compare(FilterItem x, FilterItem y)
        {
            return CompareValues(x?.Name, y?.Name);
        }

        /// <summary>
        /// Whether two values are the same (a number read back as another numeric type is the same number).
        /// </summary>
        public static bool AreEqual(object x, object y)
        {
            return CompareValues(x, y) == 0;
        }

        private static int CompareValues(object x, object y)
        {
            if (x == null || y == null)
            {
                return x == null ? (y == null ? 0 : -1) : 1;
            }

            if (IsNumber(x) && IsNumber(y))
            {
                return Convert.ToDouble(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(y, CultureInfo.InvariantCulture));
            }

            if (x.GetType() == y.GetType() && x is IComparable comparable && !(x is string))
            {
                return comparable.CompareTo(y);
            }

            if (x is string || y is string)
            {
                return string.Compare(Convert.ToString(x, CultureInfo.InvariantCulture), Convert.ToString(y, CultureInfo.InvariantCulture), StringComparison.CurrentCultureIgnoreCase);
            }

            return string.CompareOrdinal(x.GetType().Name, y.GetType().Name);
        }

        private static bool IsNumber(object value)
        {
            return value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal
                || value is sbyte || value is ushort || value is uint || value is ulong || value is Enum;
        }
    }
}
