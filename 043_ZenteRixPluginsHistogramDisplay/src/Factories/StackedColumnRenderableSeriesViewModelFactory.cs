/*
 * Wraps a histogram data series in a SciChart stacked column series with a solid fill in the given
 * color.
 */
using System.Windows.Media;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;

using ZenteRix.Plugins.HistogramDisplay.Enums;

namespace ZenteRix.Plugins.HistogramDisplay.Factories
{
    internal sealed class StackedColumnRenderableSeriesViewModelFactory : IStackedColumnRenderableSeriesViewModelFactory
    {
        public StackedColumnRenderableSeriesViewModel CreateDataSeriesViewModel(int groupIndex, IUniformXyDataSeries<double> dataSeries, Color color)
        {
            // Series whose group indexes turn into the same StackedGroupId string stack in one
            // column. The look comes from the style resource under the key HistStyle.
            return new StackedColumnRenderableSeriesViewModel() { StyleKey = "HistStyle", DataSeries = dataSeries, Fill = new SolidColorBrush(color), StackedGroupId = groupIndex.ToString() };
        }
    }
}
