/*
 * Contract for wrapping a uniform data series as a colored stacked column series in a given group.
 */
using System.Windows.Media;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;

using ZenteRix.Plugins.HistogramDisplay.Enums;

namespace ZenteRix.Plugins.HistogramDisplay.Factories
{
    internal interface IStackedColumnRenderableSeriesViewModelFactory
    {
        StackedColumnRenderableSeriesViewModel CreateDataSeriesViewModel(int groupIndex, IUniformXyDataSeries<double> dataSeries, Color color);
    }
}
