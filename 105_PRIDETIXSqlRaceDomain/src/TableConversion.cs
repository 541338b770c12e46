using System;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Converts by looking a raw value up in a table of raw/calibrated pairs; interpolated tables
    /// give values between the rows, others the calibrated value of the nearest row at or below.
    /// </summary>
    public class TableConversion : ConversionBase
    {
        public TableConversion(string name, string units, string formatString, bool interpolated)
            : this(name, units, formatString, Array.Empty<double>(), Array.Empty<double>(), interpolated)
        {
        }

        public TableConversion(string name, string units, string formatString, double[] rawValues, double[] calibratedValues, bool interpolated)
            : base(name, units, formatString)
        {
            if (rawValues == null)
            {
                throw new ArgumentNullException(nameof(rawValues));
            }

            if (calibratedValues == null)
            {
                throw new ArgumentNullException(nameof(calibratedValues));
            }

            if (rawValues.Length != calibratedValues.Length)
            {
                throw new ArgumentException("rawValues and calibratedValues must have the same length");
            }

            RawValues = rawValues;
            CalibratedValues = calibratedValues;
            Interpolated = interpolated;
        }

        public double[] RawValues { get; internal set; }

        public double[] CalibratedValues { get; internal set; }

        public bool Interpolated { get; internal set; }

        /// <summary>
        /// Throws when a raw value appears twice: each raw value maps to one calibrated value.
        /// </summary>
        internal void CheckRawDataForDuplicates(double[] rawValues)
        {
            var duplicate = rawValues.GroupBy(x => x).FirstOrDefault(x => x.Count() > 1);
            if (duplicate != null)
            {
                throw new ArgumentException($"Raw value {duplicate.Key} appears more than once in table conversion {Name}", nameof(rawValues));
            }
        }

        internal override double Calculate(double data)
        {
            return Lookup(RawValues, CalibratedValues, data);
        }

        internal override double CalculateRaw(double data)
        {
            // Swapping the arrays inverts the table, so calibrated-to-raw uses the same search.
            return Lookup(CalibratedValues, RawValues, data);
        }

        private double Lookup(double[] from, double[] to, double value)
        {
            // An empty table, as built by the four-argument constructor, converts every value to
            // NaN.
            if (from.Length == 0)
            {
                return double.NaN;
            }

            // Indices are sorted by source value on every call, so the tables may be stored in any
            // order and the stored arrays stay untouched.
            var order = Enumerable.Range(0, from.Length).OrderBy(i => from[i]).ToArray();

            // Values outside the table clamp to the end rows rather than extrapolating.
            if (value <= from[order[0]])
            {
                return to[order[0]];
            }

            if (value >= from[order[order.Length - 1]])
            {
                return to[order[order.Length - 1]];
            }

            for (int k = 0; k < order.Length - 1; k++)
            {
                int lower = order[k];
                int upper = order[k + 1];
                if (value >= from[lower] && value < from[upper])
                {
                    if (!Interpolated || from[upper] == from[lower])
                    {
                        return to[lower];
                    }

                    // Linear interpolation between the bracketing rows: rows 10→100 and 20→200
                    // with value 12.5 give fraction 0.25 and result 125; without interpolation the
                    // result is 100.
                    double fraction = (value - from[lower]) / (from[upper] - from[lower]);
                    return to[lower] + fraction * (to[upper] - to[lower]);
                }
            }

            // Reached only when no comparison holds, as for a NaN input, which then yields the
            // last row's value.
            return to[order[order.Length - 1]];
        }

        internal override ConversionBase CreateCopy()
        {
            return new TableConversion(Name, Units, FormatString, (double[])RawValues.Clone(), (double[])CalibratedValues.Clone(), Interpolated);
        }
    }
}
