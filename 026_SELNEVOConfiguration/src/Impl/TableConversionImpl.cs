/*
 * Holds one immutable table conversion: matching arrays of raw and calibrated values plus an
 * interpolation flag. Both arrays are copied on the way in and again on every read, so neither the
 * caller who built the table nor any reader can change the stored values.
 */
using System;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class TableConversionImpl : TableConversion
    {
        private readonly string name;
        private readonly string applicationName;
        private readonly string unit;
        private readonly string format;
        private readonly double[] rawValues;
        private readonly double[] calibratedValues;
        /// <summary>
        /// Only stored and reported; this class does not perform any lookup or interpolation
        /// itself.
        /// </summary>
        private readonly bool interpolated;

        public TableConversionImpl(string name, string applicationName, string unit, string format, double[] rawValues, double[] calibratedValues, bool interpolated)
        {
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.applicationName = applicationName ?? throw new ArgumentNullException(nameof(applicationName));
            this.unit = unit ?? throw new ArgumentNullException(nameof(unit));
            this.format = format ?? throw new ArgumentNullException(nameof(format));
            if (rawValues == null)
            {
                throw new ArgumentNullException(nameof(rawValues));
            }
            if (calibratedValues == null)
            {
                throw new ArgumentNullException(nameof(calibratedValues));
            }
            // The two arrays must pair up one to one: lengths 3 and 3 pass, lengths 3 and 2 throw.
            // Two empty arrays also pass, giving an empty table. Sort order and duplicate raw
            // values are not checked.
            if (rawValues.Length != calibratedValues.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(calibratedValues), $"{nameof(rawValues)}.Length != {nameof(calibratedValues)}.Length");
            }
            // Cloned so later writes to the caller's arrays cannot change this conversion.
            this.rawValues = (double[])rawValues.Clone();
            this.calibratedValues = (double[])calibratedValues.Clone();
            this.interpolated = interpolated;
        }

        public override string Name => name;

        public override string ApplicationName => applicationName;

        public override string Unit => unit;

        public override string Format => format;

        /// <summary>
        /// Each read returns a fresh clone, so writing into the returned array has no effect on
        /// this conversion, at the cost of one allocation per access.
        /// </summary>
        public override double[] RawValues => (double[])rawValues.Clone();

        public override double[] CalibratedValues => (double[])calibratedValues.Clone();

        public override bool Interpolated => interpolated;
    }
}
