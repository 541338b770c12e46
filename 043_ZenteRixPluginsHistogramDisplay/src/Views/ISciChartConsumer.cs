/*
 * Implemented by view models that are given a SciChart controller.
 */
using SciChart.Charting.Visuals;

namespace ZenteRix.Plugins.HistogramDisplay.Views
{
    internal interface ISciChartConsumer
    {
        ISciChartController SciChartController { get; set; }
    }
}
