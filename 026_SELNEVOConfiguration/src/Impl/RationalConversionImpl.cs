/*
 * Holds one immutable rational conversion: four required strings and six double coefficients, each
 * returned unchanged by its property.
 */
using System;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class RationalConversionImpl : RationalConversion
    {
        private readonly string name;
        private readonly string applicationName;
        private readonly string unit;
        private readonly string format;
        /// <summary>
        /// The six coefficients are stored exactly as passed, and C1 to C6 return them in the same
        /// order.
        /// </summary>
        private readonly double c1;
        private readonly double c2;
        private readonly double c3;
        private readonly double c4;
        private readonly double c5;
        private readonly double c6;

        /// <summary>
        /// Only the four strings are checked for null. The coefficients are not validated, so zero,
        /// negative, infinite or NaN values are all accepted.
        /// </summary>
        internal RationalConversionImpl(string name, string applicationName, string unit, string format, double c1, double c2, double c3, double c4, double c5, double c6)
        {
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.applicationName = applicationName ?? throw new ArgumentNullException(nameof(applicationName));
            this.unit = unit ?? throw new ArgumentNullException(nameof(unit));
            this.format = format ?? throw new ArgumentNullException(nameof(format));
            this.c1 = c1;
            this.c2 = c2;
            this.c3 = c3;
            this.c4 = c4;
            this.c5 = c5;
            this.c6 = c6;
        }

        public override string Name => name;

        public override string ApplicationName => applicationName;

        public override string Unit => unit;

        public override string Format => format;

        public override double C1 => c1;
        public override double C2 => c2;
        public override double C3 => c3;
        public override double C4 => c4;
        public override double C5 => c5;
        public override double C6 => c6;
    }
}
