/*
 * Declares a factory that builds a scatterplot data set controller from the display border,
 * display model, zoom controller and best fit factory.
 */
using ZenteRix.Api.Data.BestFit;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    public interface IScatterplotDataSetControllerFactory
    {
        /// <summary>
        /// Create a Scatterplot Data Set Controller
        /// </summary>
        IScatterplotDataSetController Create(IDisplayBorder border, IScatterplotDisplayModel displayModel, 
            IZoomController zoomController, IBestFitFactory bestFitFactory);
    }
}
