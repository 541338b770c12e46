/*
 * Forwards a table conversion's name, unit, format, interpolation flag and both value arrays to a
 * wrapped instance, so subclasses override only what they alter.
 */
namespace SELNEVO.Configuration.Filter
{
    using System;

    public abstract class TableConversionFilter : TableConversion
    {
        private readonly TableConversion tableConversion;

        /// <summary>
        /// A null conversion is rejected here, so every getter can read the wrapped instance
        /// without a check.
        /// </summary>
        protected TableConversionFilter(TableConversion tableConversion)
        {
            this.tableConversion = tableConversion ?? throw new ArgumentNullException(nameof(tableConversion));
        }

        public override string Name => tableConversion.Name;

        public override string Unit =>  tableConversion.Unit;

        public override string Format => tableConversion.Format;

        public override double[] RawValues => tableConversion.RawValues;

        public override double[] CalibratedValues => tableConversion.CalibratedValues;

        public override bool Interpolated => tableConversion.Interpolated;
    }
}
