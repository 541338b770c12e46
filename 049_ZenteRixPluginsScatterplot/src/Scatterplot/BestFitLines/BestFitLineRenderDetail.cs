using System.Collections.Generic;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;
using ZenteRix.Plugins.Scatterplot.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines
{
    internal sealed class BestFitLineRenderDetail : IBestFitLineRenderDetail
    {
        #region Constructors

        /// <summary>
        /// The FormulaDrawingDetail is not set here, so it stays null until a caller assigns it.
        /// </summary>
        public BestFitLineRenderDetail(IBestFitLineResultSet resultSet, IReadOnlyList<GraphicsPoint> pixels)
        {
            this.BestFitLineResultSet = resultSet;
            this.Pixels = pixels;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the result set for the best fit line calculation performed for the specific parameter set
        /// </summary>
        /// <value>
        /// The result set.
        /// </value>
        public IBestFitLineResultSet BestFitLineResultSet { get; set; }

        /// <summary>
        /// Set of points to be drawn on the debug scatterplot.  These are sufficiently denser than the points used for
        /// the actual minimization calculation so that the line is drawn smoothly, but are also contained within the 
        /// pixel space of the debug scatterplot so it is clear what data extent the line extends over.
        /// </summary>
        public IReadOnlyList<GraphicsPoint> Pixels { get; set; }

        /// <summary>
        /// Gets or sets the formula drawing detail.
        /// </summary>
        /// <value>
        /// The formula drawing detail.
        /// </value>
        public FormulaDrawingDetail FormulaDrawingDetail { get; set; }

        #endregion
    }
}
