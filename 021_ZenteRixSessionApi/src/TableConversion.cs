/*
 * Holds a lookup table of raw values and their calibrated counterparts, plus a flag choosing
 * interpolation or exact matching, on top of the identifier, units and format kept by Conversion.
 * The constructor rejects a missing identifier, null units, format or arrays, and arrays of
 * different length. Equality and hashing cover the base fields, both arrays element by element in
 * order, and the flag, while ToString appends the arrays as comma lists to the base text.
 */
using System;
using System.Globalization;
using System.Linq;

namespace ZenteRixSessionApi
{
    /// <summary>
    ///     The table conversion provides a lookup table that linearly interpolates raw values into calibrated values.
    /// </summary>
    public class TableConversion : Conversion
    {
        public TableConversion(string identifier, string units, string format, double[] rawValues,
            double[] calibratedValues, bool interpolated)
            : base(identifier, units, format)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException("identifier", "Table conversion identifier can not be null or empty.");
            }
            if (units == null)
            {
                throw new ArgumentNullException(identifier, "Table conversion unit can not be null.");
            }
            if (format == null)
            {
                throw new ArgumentNullException(identifier, "Table conversion format can not be null.");
            }
            if (rawValues == null)
            {
                throw new ArgumentNullException(identifier, "Table conversion raw values can not be null.");
            }
            if (calibratedValues == null)
            {
                throw new ArgumentNullException(identifier, "Table conversion calibrated values can not be null.");
            }
            // Pairs are matched by index, so raw[i] maps to calibrated[i]; arrays of lengths 3 and
            // 4 are rejected, while two empty arrays pass.
            if (rawValues.Length != calibratedValues.Length)
            {
                throw new ArgumentNullException(identifier,
                    "Table conversion raw and calibrated values array length mismatch.");
            }
            // Arrays are kept as passed, not copied, so a caller that later edits them changes
            // this conversion's values, equality and hash.
            RawValues = rawValues;
            CalibratedValues = calibratedValues;
            Interpolated = interpolated;
        }

        /// <summary>
        ///     List of raw values
        /// </summary>
        public double[] RawValues { get; }

        /// <summary>
        ///     List of calibrated values
        /// </summary>
        public double[] CalibratedValues { get; }

        /// <summary>
        ///     Interpolation flag (true if raw values should be linearly interpolated; false results in conversions based on
        ///     equality)
        /// </summary>
        public bool Interpolated { get; }

        private bool Equals(TableConversion other)
        {
            // SequenceEqual uses double.Equals, so NaN entries at the same position match; order
            // matters, so {1, 2} and {2, 1} differ.
            return base.Equals(other)
                   && RawValues.Length == other.RawValues.Length && RawValues.SequenceEqual(other.RawValues)
                   && CalibratedValues.Length == other.CalibratedValues.Length &&
                   CalibratedValues.SequenceEqual(other.CalibratedValues) && Interpolated == other.Interpolated;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Also true for an instance of a derived class, since this class is not sealed and the
            // is test accepts derived types.
            return obj is TableConversion && Equals((TableConversion) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = base.GetHashCode();
                // Folds each array in order with the same multiply-and-xor step, which keeps the
                // hash order-sensitive like the equality check.
                hashCode = (hashCode*397) ^ (RawValues != null ? RawValues.Aggregate(0, (aggr, v) => (aggr*397) ^ v.GetHashCode()) : 0);
                hashCode = (hashCode*397) ^ (CalibratedValues != null ? CalibratedValues.Aggregate(0, (aggr, v) => (aggr*397) ^ v.GetHashCode()) : 0);
                hashCode = (hashCode*397) ^ Interpolated.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(TableConversion left, TableConversion right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TableConversion left, TableConversion right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // Each value is followed by ", " in the current culture, so {1.5, 2} gives "1.5, 2, ";
            // an empty array leaves null, which string.Format prints as empty.
            string rawCommas = RawValues.Aggregate((string) null,
                (current, data) =>
                    current + string.Format("{0}, ", data.ToString(CultureInfo.CurrentCulture)));
            string calibratedCommas = CalibratedValues.Aggregate((string) null,
                (current, data) =>
                    current + string.Format("{0}, ", data.ToString(CultureInfo.CurrentCulture)));
            return string.Format("{0}, Interpolated: {1}, Raw: {2}, Calibrated: {3}", base.ToString(), Interpolated, rawCommas,
                calibratedCommas);
        }
    }
}
