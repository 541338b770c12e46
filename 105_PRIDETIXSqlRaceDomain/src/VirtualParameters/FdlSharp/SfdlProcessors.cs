/*
 * Static double-valued helpers that generated function code calls as SfdlProcessors.name once
 * MathFunctionsTokenTransformer has prefixed known function names. Most forward to Math. div,
 * fmod, not and BitOfWord convert or round their inputs as noted below, so their results can
 * differ from the usual meaning of those names.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters.FdlSharp
{
    public class SfdlProcessors : IFdlProcessors
    {
        private const double EpsValue = 2.2204E-16;

        #region rpn

        public static double pi => Math.PI;

        public static double abs(double number)
        {
            return Math.Abs(number);
        }

        /// <summary>
        /// Both inputs are rounded to Int64 by Convert.ToInt64, and the quotient is truncated
        /// toward zero; the remainder is discarded. For example, div(7.6, 2.4) computes 8 / 2 = 4,
        /// and a denominator that rounds to zero throws.
        /// </summary>
        public static double div(double number, double denominator)
        {
            return Math.DivRem(Convert.ToInt64(number), Convert.ToInt64(denominator), out var divResult);
        }

        public static double exp(double number)
        {
            return Math.Exp(number);
        }

        public static double floor(double number)
        {
            return Math.Floor(number);
        }

        public static double ln(double number)
        {
            return Math.Log(number);
        }

        public static double log(double number)
        {
            return Math.Log10(number);
        }

        /// <summary>
        /// Math.IEEERemainder rounds the quotient to the nearest integer, so fmod(5, 3) is 5 - 3*2
        /// = -1, unlike mod(5, 3), which is 2.
        /// </summary>
        public static double fmod(double number, double denominator)
        {
            return Math.IEEERemainder(number, denominator);
        }

        public static double max(double x, double y)
        {
            return Math.Max(x, y);
        }

        public static double min(double x, double y)
        {
            return Math.Min(x, y);
        }

        /// <summary>
        /// The C# remainder takes the sign of the dividend, so mod(-5, 3) is -2.
        /// </summary>
        public static double mod(double number, double denominator)
        {
            return number % denominator;
        }

        public static double pow(double number, double power)
        {
            return Math.Pow(number, power);
        }

        public static double sqrt(double number)
        {
            return Math.Sqrt(number);
        }

        #endregion

        #region trig

        public static double eps()
        {
            return EpsValue;
        }

        public static double acos(double number)
        {
            return Math.Acos(number);
        }

        public static double asin(double number)
        {
            return Math.Asin(number);
        }

        public static double atan(double number)
        {
            return Math.Atan(number);
        }

        /// <summary>
        /// The first argument fills Math.Atan2's y position, so atan2(1, 0) is π/2.
        /// </summary>
        public static double atan2(double x, double y)
        {
            return Math.Atan2(x, y);
        }

        public static double cos(double number)
        {
            return Math.Cos(number);
        }

        public static double cosh(double number)
        {
            return Math.Cosh(number);
        }

        public static double sin(double number)
        {
            return Math.Sin(number);
        }

        public static double sinh(double number)
        {
            return Math.Sinh(number);
        }

        public static double tan(double number)
        {
            return Math.Tan(number);
        }

        public static double tanh(double number)
        {
            return Math.Tanh(number);
        }

        #endregion

        #region sfdl

        public static double not(bool expression)
        {
            return Convert.ToDouble(!expression);
        }

        /// <summary>
        /// Any non-zero value counts as true, so not(0) is 1 and not(-2.5) is 0.
        /// </summary>
        public static double not(double expression)
        {
            return not(Convert.ToBoolean(expression));
        }

        // bitwise
        public static double BitOfWord(double pdaValue, int bit)
        {
            // Zero, negative, NaN and too-large inputs give 0. Otherwise Convert.ToUInt64 rounds
            // the value before shifting: BitOfWord(6, 1) reads 110b and returns 1, while an input
            // of 5.6 is first rounded to 6.
            if (pdaValue > 0 && pdaValue < ulong.MaxValue)
            {
                var value = Convert.ToUInt64(pdaValue);
                return (value >> bit) & 1U;
            }
            return 0;
        }

        public static double BitOfWord(double pdaValue, double bit)
        {
            // The bit index is truncated, so 2.9 selects bit 2.
            return BitOfWord(pdaValue, (int)bit);
        }

        public static double NoLog(double value)
        {
            return value;
        }

        #endregion
    }
}
