/*
 * Creates histogram chart view models by passing its five collaborators straight to the
 * HistogramChartViewModel constructor. Callers that depend on IHistogramChartViewModelFactory can
 * swap in another chart view model without changing how the dependencies are gathered.
 */
using ZenteRix.Api;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.HistogramDisplay.Services;
using ZenteRix.Plugins.HistogramDisplay.ViewModels;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;

namespace ZenteRix.Plugins.HistogramDisplay.Factories
{
    internal class HistogramChartViewModelFactory : IHistogramChartViewModelFactory
    {
        public IHistogramChartViewModel Create(IStackedColumnRenderableSeriesViewModelFactory renderableSeriesFactory, 
                                               IDispatcherSchedulerProvider dispatcherSchedulerProvider, 
                                               IHistogramSeriesProcessor seriesProcessor, 
                                               ISeriesViewModelFactory seriesViewModelFactory,
                                               ISignalQueue signalQueue)
        {
            // Each call builds a new instance; nothing is cached or shared between charts apart
            // from the arguments passed in.
            return new HistogramChartViewModel(renderableSeriesFactory, dispatcherSchedulerProvider, seriesProcessor, seriesViewModelFactory, signalQueue);
        }
    }
}
