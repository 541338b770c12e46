using System;
using ZenteRix.Api.Core;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Provides best fit line data that should be associated with a scatterplot viewport.
    /// </summary>
    public interface IBestFitLineParameterSet : ICloneable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the reference coefficients.
        /// </summary>
        double[] ReferenceCoefficients { get; set; }
        
        /// <summary>
        /// Gets or sets the line color.
        /// </summary>
        ColorDetails ColorDetail { get; set; }
        
        /// <summary>
        /// Gets or sets the decimal placed used when displaying the correlation coefficients"/>.
        /// </summary>
        int DecimalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the a unique identifier used for the <see cref="DisplaySetIndex" />.
        /// </summary>
        Guid DisplaySetIdentifier { get; set; }

        /// <summary>
        /// Gets the index of the display set in the viewport. -1 for not associated with any of the axes.
        /// </summary>
        int DisplaySetIndex { get; set; }
        
        /// <summary>
        /// Gets or sets whether the best fit is to be set to a particular order.
        /// </summary>
        bool ForceOrder { get; set; }

        /// <summary>
        /// Gets or sets the formula suffix.
        /// </summary>
        string FormulaSuffix { get; set; }
        
        /// <summary>
        /// Gets or sets an identifier that is unique to this particular instance, not a general display resource, not serialized.
        /// </summary>
        Guid InstanceIdentifier { get; set; }

        /// <summary>
        /// Gets or sets whether the item is locked from editing.
        /// </summary>
        bool IsLocked { get; set; }
        
        /// <summary>
        /// Determines whether the best fit line is a manually created reference line.
        /// </summary>
        bool IsReference { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the scatterplot has the X axis limited.
        /// </summary>
        bool LimitXAxis { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the scatterplot has the Y axis limited.
        /// </summary>
        bool LimitYAxis { get; set; }

        /// <summary>
        /// Gets the maximum order.
        /// </summary>
        int MaxOrder { get; }

        /// <summary>
        /// Gets or sets the fitted order.
        /// </summary>
        int Order { get; set; }

        /// <summary>
        /// Gets or sets whether the formula should be shown in the results.
        /// </summary>
        bool ShowFormula { get; set; }

        /// <summary>
        /// Gets or sets whether the limits should be shown in the formula.
        /// </summary>
        bool ShowLimitsInFormula { get; set; }
    
        /// <summary>
        /// Gets or sets the maximum value of the x axis to bestfit a line range between
        /// </summary>
        double XAxisMax { get; set; }

        /// <summary>
        /// Gets or sets the minimum value of the x axis to bestfit a line range between
        /// </summary>
        double XAxisMin { get; set; }

        /// <summary>
        /// Gets or sets the x-Axis parameter name.
        /// </summary>
        string XParameterName { get; set; }

        /// <summary>
        /// Gets or sets the maximum value of the y axis to bestfit a line range between
        /// </summary>
        double YAxisMax { get; set; }

        /// <summary>
        /// Gets or sets the minimum value of the y axis to bestfit a line range between
        /// </summary>
        double YAxisMin { get; set; }
        
        /// <summary>
        /// Gets or sets the y-Axis parameter name.
        /// </summary>
        string YParameterName { get; set; }
        #endregion


        #region Methods

        /// <summary>
        /// Used to swap X and Y parameter names when their display sets are changing
        /// </summary>
        void OnSwitchAxisParameters();
        #endregion
    }
}
