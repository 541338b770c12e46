/*
 * Builds ScatterplotDataSetController instances. The logger is supplied once to the factory's
 * constructor and shared by every controller it creates, while the border, display model, zoom
 * controller and best-fit factory come with each Create call.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.BestFit;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Data
{
    [ExcludeFromCodeCoverage]
    internal sealed class ScatterplotDataSetControllerFactory :
        IScatterplotDataSetControllerFactory
    {
        private readonly ILogger logger;

        public ScatterplotDataSetControllerFactory(ILogger logger)
        {
            this.logger = logger;
        }

        #region IScatterplotDataSetControllerFactory Members

        public IScatterplotDataSetController
            Create(IDisplayBorder border, IScatterplotDisplayModel displayModel, IZoomController zoomController,
                IBestFitFactory bestFitFactory)
        {
            // Each call returns a new controller; nothing is cached.
            return new ScatterplotDataSetController(logger, border, displayModel, zoomController, bestFitFactory);
        }

        #endregion
    }
}
