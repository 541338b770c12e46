using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// Comparison of doubles that treats values closer than a small tolerance as equal.
    /// </summary>
    public static class ExtendedMath
    {
        /// <summary>
        /// The tolerance, relative to the larger magnitude (absolute below 1).
        /// </summary>
        public const double Tolerance = 1e-10;

        public static bool Is(this double value, double other)
        {
            if (value.Equals(other))
            {
                return true;
            }

            var scale = Math.Max(1.0, Math.Max(Math.Abs(value), Math.Abs(other)));
            return Math.Abs(value - other) <= Tolerance * scale;
        }

        public static bool IsNot(this double value, double other) => !value.Is(other);

        /// <summary>
        /// The value the fraction of the way from start to end (0 gives start, 1 gives end).
        /// </summary>
        public static double Lerp(double start, double end, double fraction) => start + (end - start) * fraction;

        /// <summary>
        /// The remainder of the division, with the sign of the divisor (so -1 mod 360 is 359).
        /// </summary>
        public static double Mod(this double value, double divisor) => ((value % divisor) + divisor) % divisor;
    }
}
