using System;

namespace ZenteRixSessionApi
{
    /// <summary>
    ///     Rational coefficients specify the usual terms in a rational conversion.  While usual in the name is silly, the
    ///     specifics of the algorithm are as follows:
    ///     {code}
    ///     float[] raw = //get raw values;
    ///     float[] scaled = new float[raw.length];
    ///     for (int i=0; i&lt;raw.length; i++) {
    ///     double y = raw[i] * raw[i] * c1 + raw[i] * c2 + c3;
    ///     double x = raw[i] * c4 + c5;
    ///     scaled[i] = (float)(y / (x * c6));
    ///     }
    /// </summary>
    public sealed class RationalCoefficients
    {
        /// <summary>
        /// Unscaled gives y = raw and x * c6 = 0, so the divide yields infinity or NaN rather than
        /// the raw value under the documented formula.
        /// </summary>
        public static readonly RationalCoefficients Unscaled = new RationalCoefficients(0, 1, 0, 0, 0, 1);
        private readonly double c1;
        private readonly double c2;
        private readonly double c3;
        private readonly double c4;
        private readonly double c5;
        private readonly double c6;

        /// <summary>
        ///     Create a RationalCoefficients object from an array of double values
        /// </summary>
        /// <param name="coefficients">6 coefficients in an array</param>
        /// <returns>RationalCoefficients object</returns>
        public static RationalCoefficients FromArray(double[] coefficients)
        {
            if (coefficients == null)
            {
                throw new ArgumentNullException("coefficients");
            }
            if (coefficients.Length != 6)
            {
                // Exactly six values are required, in C1 to C6 order, matching ToArray.
                throw new ArgumentException("coefficients.Length != 6");
            }

            return new RationalCoefficients(coefficients[0], coefficients[1], coefficients[2], coefficients[3], coefficients[4], coefficients[5]);
        }

        public RationalCoefficients(double c1, double c2, double c3, double c4, double c5, double c6)
        {
            this.c1 = c1;
            this.c2 = c2;
            this.c3 = c3;
            this.c4 = c4;
            this.c5 = c5;
            this.c6 = c6;
        }

        /// <summary>
        ///     Coefficient 1 (raw * raw)
        /// </summary>
        public double C1
        {
            get { return c1; }
        }

        /// <summary>
        ///     Coefficient 2 (raw * c2)
        /// </summary>
        public double C2
        {
            get { return c2; }
        }

        /// <summary>
        ///     Coefficient 3 (sum of raw * raw, raw * c2, and c3)
        /// </summary>
        public double C3
        {
            get { return c3; }
        }

        /// <summary>
        ///     Coefficient 4 (raw * c4)
        /// </summary>
        public double C4
        {
            get { return c4; }
        }

        /// <summary>
        ///     Coefficient 5 (sum of (raw * c4) and c5)
        /// </summary>
        public double C5
        {
            get { return c5; }
        }

        /// <summary>
        ///     Coefficient 6 (product of raw * c6)
        /// </summary>
        public double C6
        {
            get { return c6; }
        }

        /// <summary>
        ///     Create an array of coefficents from all six coefficients
        /// </summary>
        /// <returns>An array of six coefficients</returns>
        public double[] ToArray()
        {
            // A new array is returned on each call, so changing it does not affect these
            // coefficients.
            return new[] {c1, c2, c3, c4, c5, c6};
        }

        public bool Equals(RationalCoefficients other)
        {
            // double.Equals is used so NaN coefficients compare equal to each other, keeping
            // Equals consistent with GetHashCode.
            return c1.Equals(other.c1) && c2.Equals(other.c2) && c3.Equals(other.c3) && c4.Equals(other.c4) &&
                   c5.Equals(other.c5) && c6.Equals(other.c6);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is RationalCoefficients && Equals((RationalCoefficients) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = c1.GetHashCode();
                hashCode = (hashCode*397) ^ c2.GetHashCode();
                hashCode = (hashCode*397) ^ c3.GetHashCode();
                hashCode = (hashCode*397) ^ c4.GetHashCode();
                hashCode = (hashCode*397) ^ c5.GetHashCode();
                hashCode = (hashCode*397) ^ c6.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(RationalCoefficients left, RationalCoefficients right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(RationalCoefficients left, RationalCoefficients right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return string.Format("C1: {0}, C2: {1}, C3: {2}, C4: {3}, C5: {4}, C6: {5}", c1, c2, c3, c4, c5, c6);
        }
    }
}
