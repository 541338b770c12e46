/*
 * Decorates a formula conversion by reading its name, unit, format and formula from a wrapped
 * instance on every access, leaving subclasses to override only what they change.
 */
namespace SELNEVO.Configuration.Filter
{
    using System;
    using FormulaEntities = SELNEVO.Configuration;

    public abstract class FormulaConversionFilter : FormulaEntities.FormulaConversion
    {
        private readonly FormulaEntities.FormulaConversion formulaConversion;

        /// <summary>
        /// A null conversion fails here at construction rather than at the first property read.
        /// </summary>
        protected FormulaConversionFilter(FormulaEntities.FormulaConversion formulaConversion)
        {
            this.formulaConversion = formulaConversion ?? throw new ArgumentNullException(nameof(formulaConversion));
        }

        public override string Name => formulaConversion.Name;

        public override string Unit => formulaConversion.Unit;

        public override string Format => formulaConversion.Format;

        public override string Formula => formulaConversion.Formula;
    }
}
