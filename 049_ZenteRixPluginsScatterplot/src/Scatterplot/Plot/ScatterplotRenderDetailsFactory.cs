/*
 * Builds scatterplot render details by passing every argument unchanged and in the same order to
 * the ScatterplotRenderDetails constructor. Callers therefore depend only on the factory
 * interface. The factory keeps no state and is excluded from coverage.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Plot
{
    [ExcludeFromCodeCoverage]
    internal sealed class ScatterplotRenderDetailsFactory: IScatterplotRenderDetailsFactory
    {
        /// <summary>
        /// The renderer fills drawWithSymbols with whether the scene renders with DirectX.
        /// </summary>
        public IScatterplotRenderDetails Create(ILogger logger, IDisplayBorder border, IScatterplotDisplaySet displaySetController,
            IScatterplotDisplayModel displayModel, IGraphicsFactory graphicsFactory, GraphicsSize crossSize, 
            GraphicsSize largePointCrossSize, bool isInPrintMode, bool drawWithSymbols)
        {
            return new ScatterplotRenderDetails(logger, border, displaySetController, displayModel, graphicsFactory, 
                crossSize, largePointCrossSize, isInPrintMode, drawWithSymbols);
        }
    }
}
