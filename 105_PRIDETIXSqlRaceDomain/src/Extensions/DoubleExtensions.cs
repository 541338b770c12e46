/*
 * Comparison helpers for doubles, plus a clamp that turns a double into a usable window length.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions
{
    internal static class DoubleExtensions
    {
        public static bool IsApproximately(this double lhs, double rhs, double tolerance)
        {
            return Math.Abs(lhs - rhs) < tolerance;
        }

        public static bool IsExactly(this double lhs, double rhs)
        {
            // double.Epsilon is the smallest positive double, so this is true only when the
            // difference is exactly zero. It is false whenever either side is NaN.
            return lhs.IsApproximately(rhs, double.Epsilon);
        }

        public static bool IsNaN(this double value)
        {
            // NaN is the only double that is not equal to itself.
            return !(value == value);
        }

        /// <summary>
        /// Clamps to the range 1 to Array.MaxLength and then truncates: 0.4 gives 1, 12.9 gives 12,
        /// and huge values give Array.MaxLength.
        /// </summary>
        public static int SafeConvertToWindowSize(double value)
        {
            if (value > Array.MaxLength)
            {
                return Array.MaxLength;
            }

            if (value < 1D)
            {
                return 1;
            }

            return (int)value;
        }
    }
}
