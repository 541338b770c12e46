using System;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;

using ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Provides calculated best fit line data that should be associated with
    /// a scatterplot viewport.
    /// </summary>
    public interface IBestFitLineResultSet
    {
        #region Properties

        /// <summary>
        /// Gets the <see cref="IBestFitLineParameterSet.InstanceIdentifier" />
        /// that this details is associated with.
        /// </summary>
        Guid BestFitLineParameterSetIdentifier { get; }

        /// <summary>
        /// Gets the calculated coefficients.
        /// </summary>
        double[] Coefficients { get; }
        
        /// <summary>
        /// Gets the line color.
        /// </summary>
        ColorDetails ColorDetail { get; }

        /// <summary>
        /// Gets the calculated correlation coefficient.
        /// </summary>
        double CorrelationCoefficient { get; }

        /// <summary>
        /// Gets the display set identifier <see cref="IScatterplotDisplaySet.Identifier" />
        /// that the coefficients are relating to.
        /// </summary>
        Guid DisplaySetIdentifier { get; }

        /// <summary>
        /// Gets or sets whether the item is locked from editing.
        /// </summary>
        bool IsLocked { get; set; }

        /// <summary>
        /// Determines whether the best fit line is a manually created reference line.
        /// </summary>
        bool IsReference { get; }
        #endregion


        #region Methods

        /// <summary>
        /// Formats the best fit line coefficients into a formula string
        /// and takes in the decimal places into account if necessary.
        /// </summary>
        /// <returns>The formatted formula string as used for display.</returns>
        string GetFormula();
        #endregion
    }
}
