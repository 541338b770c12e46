using System;

namespace SELNEVO.Configuration.Builder
{
    /// <summary>
    /// Allows for configuration of some attributes of a <see cref="TableConversion"/>.
    /// </summary>
    public sealed class TableConversionBuilder : ConversionBuilder
    {
        // Stored table of values.
        private double[] rawValues;
        /// <summary>
        /// Kept parallel to rawValues: index i of each array forms one raw-to-calibrated pair, so
        /// both always have the same length.
        /// </summary>
        private double[] calibratedValues;

        // Whether or not to interpolate between table values.
        private bool interpolated;

        /// <summary>
        /// Constructs a new <see cref=" TableConversionBuilder "/> instance with a conversion
        /// name and empty table values.
        /// </summary>
        /// <param name="name">
        /// The name that can be used to reference this conversion.
        /// </param>
        public TableConversionBuilder(string name) :
            this(name, "", DefaultFormat, new double[0], new double[0], false)
        { }

        /// <summary>
        /// Constructs a new <see cref=" TableConversionBuilder "/> instance using the provided table and interpolation.
        /// </summary>
        /// <param name="name">
        /// The name that can be used to reference this conversion.
        /// </param>
        /// <param name="unit">
        /// The unit that this conversion represents.
        /// </param>
        /// <param name="format">
        /// The format string used to format this conversion.
        /// </param>
        /// <param name="rawValues">
        /// The array of raw conversion values.
        /// </param>
        /// <param name="calibratedValues">
        /// The array of calibrated conversion values.
        /// </param>
        /// <param name="interpolated">
        /// True if the table is interpolated; false if not.
        /// </param>
        public TableConversionBuilder(string name, string unit, string format, double[] rawValues,
            double[] calibratedValues, bool interpolated) : base(name, unit, format)
        {
            // Goes through SetTable so the constructor applies the same null and length checks as
            // the Table setter; mismatched arrays never reach the fields.
            SetTable(rawValues, calibratedValues);
            this.interpolated = interpolated;
        }

        /// <summary>
        /// Validates both arrays before assigning either, so a failed call leaves the previous
        /// table untouched rather than half replaced.
        /// </summary>
        private void SetTable(double[] rawValues, double[] calibratedValues)
        {
            if (rawValues == null)
            {
                throw new ArgumentNullException(nameof(rawValues));
            }
            if (calibratedValues == null)
            {
                throw new ArgumentNullException(nameof(calibratedValues));
            }
            // Empty arrays pass this check, which is how the name-only constructor builds an empty
            // table.
            if (rawValues.Length != calibratedValues.Length)
            {
                throw new ArgumentException("calibratedValues.Length != rawValues.Length", nameof(calibratedValues));
            }
            // Copies are stored so the caller can keep changing its own arrays without altering
            // this builder's table.
            this.rawValues = (double[])rawValues.Clone();
            this.calibratedValues = (double[])calibratedValues.Clone();
        }

        /// <summary>
        /// The raw lookup table values.
        /// </summary>
        public double[] RawValues => (double[])rawValues.Clone();

        /// <summary>
        /// The calibrated lookup table values.
        /// </summary>
        public double[] CalibratedValues => (double[])calibratedValues.Clone();

        /// <summary>
        /// The lookup table with raw and calibrated table value pairs.
        /// </summary>
        public Tuple<double[], double[]> Table
        {
            // Each read returns fresh copies, so editing the returned arrays has no effect; to
            // change the table, assign a new tuple.
            get => new Tuple<double[], double[]>(RawValues, CalibratedValues);
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Table));
                }
                // Item1 is the raw array and Item2 the calibrated array; a null item throws
                // ArgumentNullException from SetTable.
                SetTable(value.Item1, value.Item2);
            }
        }

        /// <summary>
        /// Indicates whether the lookup table results will be interpolated.
        /// </summary>
        public bool Interpolated
        {
            get => interpolated;
            set => interpolated = value;
        }
    }
}
