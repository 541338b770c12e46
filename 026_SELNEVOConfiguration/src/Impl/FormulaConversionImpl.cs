/*
 * Holds one immutable formula-based conversion: five required strings, each returned unchanged by
 * its property.
 */
using System;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class FormulaConversionImpl : FormulaConversion
    {
        private readonly string name;
        private readonly string applicationName;
        private readonly string unit;
        private readonly string format;
        private readonly string formula;

        /// <summary>
        /// Every argument throws ArgumentNullException when null; empty strings are accepted. The
        /// formula text is only stored here, not parsed or checked.
        /// </summary>
        public FormulaConversionImpl(string name, string applicationName, string unit, string format, string formula)
        {
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.applicationName = applicationName ?? throw new ArgumentNullException(nameof(applicationName));
            this.unit = unit ?? throw new ArgumentNullException(nameof(unit));
            this.format = format ?? throw new ArgumentNullException(nameof(format));
            this.formula = formula ?? throw new ArgumentNullException(nameof(formula));
        }

        public override string Name => name;

        public override string ApplicationName => applicationName;

        public override string Unit => unit;

        public override string Format => format;

        public override string Formula => formula;
    }
}
