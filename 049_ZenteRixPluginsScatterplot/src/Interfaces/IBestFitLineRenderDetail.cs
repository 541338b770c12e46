using System.Collections.Generic;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Provides supplemental information associated with an <see cref="IBestFitLineResultSet" />
    /// that should be used when rendering all Y points onto the flipbook.
    /// </summary>
    internal interface IBestFitLineRenderDetail
    {
        #region Properties

        /// <summary>
        /// Gets or sets the best fit line result that this render detail is associated with.
        /// </summary>
        IBestFitLineResultSet BestFitLineResultSet { get; set; }
        
        /// <summary>
        /// Gets or sets the last calculated formula drawing detail that contains how 
        /// the formula should be displayed on the screen.
        /// </summary>
        FormulaDrawingDetail FormulaDrawingDetail { get; set; }
        
        /// <summary>
        /// Gets or sets the calculated Y pixels that match the x-range of the axes
        /// </summary>
        IReadOnlyList<GraphicsPoint> Pixels { get; set; }
        #endregion
    }
}
