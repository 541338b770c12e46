// Stand-in for SciChart.Charting.Visuals.RenderableSeries.HeatmapColorPalette (SciChart WPF charts): the colours of a heatmap: gradient stops spread between a minimum and a maximum value.
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public class HeatmapColorPalette
    {
        public ObservableCollection<GradientStop> GradientStops { get; set; } = new ObservableCollection<GradientStop>();

        public double Minimum { get; set; }

        public double Maximum { get; set; } = 1;
    }
}
