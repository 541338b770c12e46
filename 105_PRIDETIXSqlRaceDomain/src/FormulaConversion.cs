using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Converts with an FDL formula in which the raw value is named
    /// FdlExpressionAdapter.FdlExpressionParameterName.
    /// </summary>
    public class FormulaConversion : ConversionBase
    {
        /// <summary>
        /// The adapter's parameters are shared state. Setting the input and evaluating happen under
        /// one lock so that concurrent Calculate calls cannot overwrite each other's input.
        /// </summary>
        private readonly object evaluateLock = new object();

        public FormulaConversion(string name, string units, string formatString, string formula)
            : this(name, units, formatString, formula, null)
        {
        }

        public FormulaConversion(string name, string units, string formatString, string formula, IExpressionAdapter expressionAdapter)
            : base(name, units, formatString)
        {
            Formula = formula;
            ExpressionAdapter = expressionAdapter;
        }

        public string Formula { get; }

        public IExpressionAdapter ExpressionAdapter { get; }

        internal override double Calculate(double data)
        {
            // Instances built with the four-argument constructor have no adapter and always throw
            // here.
            if (ExpressionAdapter == null)
            {
                throw new InvalidOperationException($"Formula conversion {Name} has no expression to evaluate");
            }

            lock (evaluateLock)
            {
                ExpressionAdapter.Parameters[FdlExpressionAdapter.FdlExpressionParameterName] = data;
                return System.Convert.ToDouble(ExpressionAdapter.Evaluate());
            }
        }

        /// <summary>
        /// A formula has no inverse in general, so the value is returned as it is.
        /// </summary>
        internal override double CalculateRaw(double data)
        {
            return data;
        }

        internal override ConversionBase CreateCopy()
        {
            // The copy gets its own adapter copy and its own lock. A null adapter stays null.
            return new FormulaConversion(Name, Units, FormatString, Formula, ExpressionAdapter?.CreateCopy());
        }
    }
}
