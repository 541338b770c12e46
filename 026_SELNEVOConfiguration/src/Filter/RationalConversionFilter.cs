/*
 * Decorates a rational conversion, forwarding its name, unit, format and all six coefficients C1
 * through C6 to a wrapped instance, so a subclass overrides only what it changes.
 */
namespace SELNEVO.Configuration.Filter
{
    using System;

    public abstract class RationalConversionFilter : RationalConversion
    {
        private readonly RationalConversion rationalConversion;

        /// <summary>
        /// Throws ArgumentNullException for a null conversion, so the coefficient getters never
        /// work on a null wrapped instance.
        /// </summary>
        protected RationalConversionFilter(RationalConversion rationalConversion)
        {
            this.rationalConversion = rationalConversion ?? throw new ArgumentNullException(nameof(rationalConversion));
        }

        public override string Name => rationalConversion.Name;

        public override string Unit => rationalConversion.Unit;

        public override string Format => rationalConversion.Format;

        public override double C1 => rationalConversion.C1;

        public override double C2 => rationalConversion.C2;

        public override double C3 => rationalConversion.C3;

        public override double C4 => rationalConversion.C4;

        public override double C5 => rationalConversion.C5;

        public override double C6 => rationalConversion.C6;
    }
}
