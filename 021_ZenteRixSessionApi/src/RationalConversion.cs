/*
 * Pairs the identifier, units and format kept by Conversion with a set of rational coefficients,
 * rejecting a missing identifier, coefficients, units or format at construction. Equality and
 * hashing extend the base ones with the coefficients, so two conversions match only if the base
 * fields and all six coefficient values agree. ToString prints the same fields followed by the
 * coefficients' own text.
 */
using System;

namespace ZenteRixSessionApi
{
    /// <summary>
    ///     The rational conversion is the conventional polynomial fit to transform raw ('engineering') data into calibrated
    ///     data.
    /// </summary>
    public sealed class RationalConversion : Conversion
    {
        private readonly RationalCoefficients coefficients;

        public RationalConversion(string identifier, string units, string format, RationalCoefficients coefficients)
            : base(identifier, units, format)
        {
            // These checks run only after the base constructor has already received the same
            // arguments.
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException("identifier", "Rational conversion identifier can not be null or empty.");
            }
            if (coefficients == null)
            {
                throw new ArgumentNullException(identifier,
                    "Rational conversion coefficients can not be null or empty.");
            }
            if (units == null)
            {
                throw new ArgumentNullException(identifier, "Rational conversion unit can not be null.");
            }
            if (format == null)
            {
                throw new ArgumentNullException(identifier, "Rational conversion format can not be null.");
            }
            this.coefficients = coefficients;
        }

        /// <summary>
        ///     Coefficients for the conversion
        /// </summary>
        public RationalCoefficients Coefficients
        {
            get { return coefficients; }
        }

        private bool Equals(RationalConversion other)
        {
            // Coefficients compare by value, so separately built sets holding equal numbers still
            // match.
            return base.Equals(other) && coefficients.Equals(other.coefficients);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is RationalConversion && Equals((RationalConversion) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiply by 397 wrap on overflow instead of throwing; the
                // base hash is mixed in first, then the coefficients' hash.
                return (base.GetHashCode()*397) ^ coefficients.GetHashCode();
            }
        }

        /// <summary>
        /// Goes through static object.Equals, so null on both sides gives true and null on only one
        /// side gives false.
        /// </summary>
        public static bool operator ==(RationalConversion left, RationalConversion right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(RationalConversion left, RationalConversion right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return string.Format("Identifier: {0}, Units: {1}, Format: {2}, Coefficients: {3}", identifier, units,
                format, coefficients);
        }
    }
}
