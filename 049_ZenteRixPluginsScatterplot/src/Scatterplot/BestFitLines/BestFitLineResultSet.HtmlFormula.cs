/*
 * Holds the computed result of one best-fit line and formats its coefficients as a polynomial with
 * HTML superscripts. Coefficients[i] multiplies x to the power i, so GetFormula walks from the
 * last index down to 0.
 */
using System;
using ZenteRix.Api.Core;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines
{
    /// <summary>
    /// Calculated best fit line data that should be associated with
    /// a scatterplot viewport. This should be an immutable object.
    /// </summary>
    public class BestFitLineResultSet : IBestFitLineResultSet
    {
        #region IBestFitLineResultSet implementation

        public Guid BestFitLineParameterSetIdentifier { get; internal set; }

        public double[] Coefficients { get; internal set; }

        public ColorDetails ColorDetail { get; internal set; }

        public double CorrelationCoefficient { get; internal set; }

        public Guid DisplaySetIdentifier { get; internal set; }

        public bool IsLocked { get; set; } = default;

        public bool IsReference { get; set; } = default;
        #endregion
        
        #region Public methods

        public string GetFormula()
        {
            var order = Coefficients.Length - 1;
            var result = string.Empty;
            var first = true;
            // The first term keeps its own sign; later terms get " + " or " - " followed by the
            // absolute value, and powers above 1 get a superscript tag. E.g. [1, -2, 3] becomes 3x
            // with superscript 2, then - 2x + 1, with numbers in
            // AtlasConfiguration.GetFloatingPointFormat. An empty array gives an empty string.
            for (var i = order; i >= 0; i--)
            {
                var coefficient = Coefficients[i];
                if (first)
                {
                    // first coefficient
                    result = coefficient.ToString(AtlasConfiguration.GetFloatingPointFormat);
                    result += i > 0 ? "x" : string.Empty;
                    first = false;
                }
                else
                {
                    // add polynomial
                    result += coefficient >= 0 ? " + " : " - ";
                    result += string.Format("{0}{1}", Math.Abs(coefficient).ToString(AtlasConfiguration.GetFloatingPointFormat), i > 0 ? "x" : string.Empty);
                }
                // exponential
                if (i > 1)
                {
                    result += "<sup>" + i.ToString() + "</sup>";
                }
            }
            return result;
        }
        #endregion
    }
}
