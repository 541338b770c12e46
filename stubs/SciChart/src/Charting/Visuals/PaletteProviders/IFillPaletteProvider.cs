// Stand-in for SciChart.Charting.Visuals.PaletteProviders.IFillPaletteProvider (SciChart WPF charts): chooses the fill of each point of a series as it is drawn.
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;

namespace SciChart.Charting.Visuals.PaletteProviders
{
    public interface IFillPaletteProvider
    {
        void OnBeginSeriesDraw(IRenderableSeries rSeries);

        Brush OverrideFillBrush(IRenderableSeries rSeries, int index, IPointMetadata metadata);
    }
}
