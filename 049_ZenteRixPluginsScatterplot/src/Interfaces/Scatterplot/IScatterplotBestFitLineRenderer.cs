using ZenteRix.Graphics.Api.Interfaces;
using System.Collections.Generic;
using System;
namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// A graphics item that draws the lines for the "best fit" calculation for the Scatterplot.
    /// </summary>
    public interface IScatterplotBestFitLineRenderer : IGraphicsItem, IDisposable
    {
        /// <summary>
        /// Toggles the visibility of the best fit lines formulas on the specified renderer.
        /// </summary>
        void EnableBestFitLineFormulas(bool enabled);

        /// <summary>
        /// Toggles the visibility of the best fit lines on the specified renderer.
        /// </summary>
        void EnableBestFitLines(bool enabled);

        /// <summary>
        /// Gets the current sample set coefficients for the specified display set identifier.
        /// </summary>
        /// <param name="displaySetIdentifier">The display set identifier.</param>
        /// <returns>The array of coefficients</returns>
        double[] GetCurrentSampleSetCoefficients(Guid displaySetIdentifier);

        /// <summary>
        /// Redraws the reference lines.
        /// </summary>
        void RedrawReferenceLines();

        /// <summary>
        /// Removes the deleted best fit line render details. Do not delete parameters that do not apply to the existing sample sets.
        /// </summary>
        /// <param name="parameterSets">The list of best fit line parameter sets.</param>
        void RemoveDeletedBestFitLineRenderDetails(IList<IBestFitLineParameterSet> parameterSets);

        /// <summary>
        /// Removes the display set best fit render details for the specified instance identifier.
        /// </summary>
        /// <param name="instanceIdentifier">The instance identifier.</param>
        void RemoveDisplaySetBestFitRenderDetails(Guid instanceIdentifier);
    }
}
