// Stand-in for SciChart.Charting.Visuals.ISciChartSurface (SciChart WPF charts): a chart surface as its series see it.
using System.Collections.ObjectModel;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.RenderableSeries;

namespace SciChart.Charting.Visuals
{
    public interface ISciChartSurface
    {
        ObservableCollection<IRenderableSeries> RenderableSeries { get; }

        AnnotationCollection Annotations { get; }
    }
}
