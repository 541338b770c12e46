/*
 * Contract for building a chart view model from a column-series factory, a dispatcher scheduler
 * source, a series processor, a series view model factory and a signal queue. It lets callers
 * obtain chart view models without depending on the concrete HistogramChartViewModel class.
 */
using ZenteRix.Api;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.HistogramDisplay.Services;
using ZenteRix.Plugins.HistogramDisplay.ViewModels;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;

namespace ZenteRix.Plugins.HistogramDisplay.Factories
{
    internal interface IHistogramChartViewModelFactory
    {
        IHistogramChartViewModel Create(IStackedColumnRenderableSeriesViewModelFactory renderableSeriesFactory, 
                                        IDispatcherSchedulerProvider dispatcherSchedulerProvider,
                                        IHistogramSeriesProcessor seriesProcessor, 
                                        ISeriesViewModelFactory seriesViewModelFactory,
                                        ISignalQueue signalQueue);
    }
}
