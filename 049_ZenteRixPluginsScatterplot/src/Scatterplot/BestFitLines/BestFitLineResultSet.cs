/*
 * Holds the fitted polynomial coefficients and display settings for one best-fit or reference
 * line, and builds a readable formula string from them. Coefficients are indexed by power, so
 * index 0 is the constant term. GetFormula walks them from the highest power down and asks
 * TryFormatCoefficient to render each significant term. UseXParameterName decides whether the x
 * parameter's name can appear inside the terms or must be introduced up front as "x". Both use the
 * significance limit set in the constructor, so a term left out of the formula also does not count
 * toward that naming decision.
 */
using System;
using System.Text;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines
{
    public class BestFitLineResultSet : IBestFitLineResultSet
    {
        public BestFitLineResultSet(Guid bestFitLineParameterSetIdentifier, Guid displaySetIdentifier, string xParameterName, string yParameterName, double[] coefficients, double correlationCoefficient, ColorDetails color, bool isReference, int decimalPlaces, string formulaSuffix, bool showFormula)
        {
            BestFitLineParameterSetIdentifier = bestFitLineParameterSetIdentifier;
            DisplaySetIdentifier = displaySetIdentifier;

            this.xParameterName = xParameterName;
            this.yParameterName = yParameterName;

            Coefficients = coefficients;
            CorrelationCoefficient = correlationCoefficient;
            ColorDetail = color;
            IsReference = isReference;

            formulaCoefficientDecimalPlaces = decimalPlaces;
            this.formulaSuffix = formulaSuffix;
            this.showFormula = showFormula;
            // A coefficient below half a unit of the last shown decimal is treated as zero, e.g.
            // with 2 decimal places the limit is 5 / 10^3 = 0.005.
            formulaCoefficientSignificanceLimit = 5 / Math.Pow(10, formulaCoefficientDecimalPlaces + 1);
        }

        public Guid BestFitLineParameterSetIdentifier { get; private set; }

        public double[] Coefficients { get; internal set; }

        public ColorDetails ColorDetail { get; private set; }

        public double CorrelationCoefficient { get; private set; }

        public Guid DisplaySetIdentifier { get; private set; }

        public bool IsLocked { get; set; } = false;

        public bool IsReference { get; }

        public string GetFormula()
        {
            // An empty coefficient array or a hidden formula yields an empty string, and the
            // renderer gives that line no formula slot.
            if (Coefficients.Length == 0 || !showFormula)
                return string.Empty;
            
            bool canUseXParameterName = UseXParameterName();

            // With the parameter name inline, the leading space separates it from the coefficient
            // ("2.5 Temp"), while the plain "x" is joined directly ("2.5x").
            string xName = canUseXParameterName ? " " + xParameterName : "x";

            //prepend with x parameter name designator if needed. Eg. "x = Round: "
            StringBuilder sb = new StringBuilder();
            if (!canUseXParameterName)
                sb.Append($"x={xParameterName}: ");

            //append y param name
            sb.Append($"{yParameterName} = ");

            bool processedFirstTerm = false;
            string term = string.Empty;
            
            // Highest power first: coefficients [1, -2, 3] with names Temp and Y give "x=Temp: Y =
            // 3x² - 2x + 1", since two non-constant terms force the "x" form.
            for (int i = Coefficients.Length - 1; i >= 0; i--)
            {
                if (TryFormatCoefficient(i, !processedFirstTerm, xName, out term))
                {
                    processedFirstTerm = true;
                    sb.Append(term);
                }
            }

            //if entire equation is zero, append 0
            if (!processedFirstTerm)
                sb.Append("0");

            // The suffix is appended even when the whole polynomial printed as "0".
            if (formulaSuffix != string.Empty)
            {
                sb.Append(" ");
                sb.Append(formulaSuffix);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Power 1 and any power outside 2 to 5 get no superscript.
        /// </summary>
        private string GetSuperscript(int power)
        {
            switch (power)
            {
                case 2:
                    return "²";
                case 3:
                    return "³";
                case 4:
                    return "⁴";
                case 5:
                    return "⁵";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns false and a null string for a coefficient under the significance limit, so the
        /// caller only marks a term as first once one is actually written.
        /// </summary>
        private bool TryFormatCoefficient(int coefficientIndex, bool isFirstElement, string xName, out string formattedCoefficient)
        {
            double coefficient = Coefficients[coefficientIndex];
            if (Math.Abs(coefficient) < formulaCoefficientSignificanceLimit)
            {
                formattedCoefficient = null;
                return false;
            }

            // If coefficient is negative
            //prepend with negate operator, account for space skip on first term
            string sign;
            if (coefficient < 0)
            {
                // The first term carries no leading space, giving "- 3x" rather than " - 3x".
                sign = isFirstElement ? "- " : " - ";
                //remove sign from coefficient
                coefficient = Math.Abs(coefficient);
            }
            else
            {
                sign = isFirstElement ? string.Empty : " + ";
            }

            //round coefficient
            double roundedCoefficient = Math.Round(coefficient, formulaCoefficientDecimalPlaces);

            //create formatted string
            if (coefficientIndex > 0)
            {
                string superscript = GetSuperscript(coefficientIndex);
                // If rounded coefficient is one, drop that to simplify formula representation on screen
                if (roundedCoefficient == 1)
                {
                    // Dropping a coefficient of 1 also drops the separating space, giving " +
                    // Temp" instead of " +  Temp".
                    if (xName.StartsWith(" ", StringComparison.Ordinal))
                        xName = xName.Substring(1);
                    formattedCoefficient = $"{sign}{xName}{superscript}";
                }
                else
                {
                    formattedCoefficient = $"{sign}{roundedCoefficient}{xName}{superscript}";
                }
            }
            else
            {
                // The constant term keeps its value even when it rounds to 1.
                formattedCoefficient = $"{sign}{roundedCoefficient}";
            }

            return true;
        }

        /// <summary>
        /// Returns true when at most one non-constant term is significant, and always for fits with
        /// two or fewer coefficients. For example, [4, 0.001, 2] with 2 decimal places is true,
        /// because the x term is under 0.005 and only x² counts.
        /// </summary>
        private bool UseXParameterName()
        {
            if (Coefficients.Length <= 2)
                return true;

            var usedCoefficient = false;
            for (int i = Coefficients.Length - 1; i > 0; i--)
            {
                if (Math.Abs(Coefficients[i]) >= formulaCoefficientSignificanceLimit)
                {
                    if (!usedCoefficient)
                    {
                        usedCoefficient = true;
                        continue;
                    }
                    return false;
                }
            }
            return true;
        }

        private readonly string xParameterName, yParameterName;

        private readonly int formulaCoefficientDecimalPlaces;
        private readonly double formulaCoefficientSignificanceLimit;
        private readonly string formulaSuffix;
        private readonly bool showFormula;
    }
}
