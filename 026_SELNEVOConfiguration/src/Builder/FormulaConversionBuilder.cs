using System;

namespace SELNEVO.Configuration.Builder
{
    /// <summary>
    /// Allows for configuration of some attributes of a <see cref="FormulaConversion"/>.
    /// </summary>
    public sealed class FormulaConversionBuilder : ConversionBuilder
    {
        // The function to calculate the conversion value.
        private string formula;

        /// <summary>
        /// Constructs a new <see cref="FormulaConversionBuilder"/> instance with all possible attributes.
        /// </summary>
        /// <param name="formula">
        /// The function to calculate the conversion value.
        /// </param>
        /// <param name="name">
        /// The name that can be used to reference this conversion.
        /// </param>
        public FormulaConversionBuilder(string name, string formula) : this(name, "", DefaultFormat, formula)
        { }

        /// <summary>
        /// Constructs a new <see cref="FormulaConversionBuilder"/> instance with all possible attributes.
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
        /// <param name="formula">
        /// The function to calculate the conversion value.
        /// </param>
        public FormulaConversionBuilder(string name, string unit, string format, string formula) : base(name, unit, format)
        {
            // Only null is rejected; an empty formula string is accepted here and by the setter.
            if (formula == null)
            {
                throw new ArgumentNullException(nameof(formula));
            }
            this.formula = formula;
        }

        /// <summary>
        /// The function to calculate the conversion value.
        /// </summary>
        public string Formula
        {
            get => formula;
            set
            {
                // Same rule as the constructor: null throws, any other string including empty is
                // stored unchanged.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Formula));
                }
                formula = value;
            }
        }
    }
}
