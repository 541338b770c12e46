// Stand-in for SciChart.Charting.Visuals.RenderableSeries.BaseRenderableSeries (SciChart WPF charts): base of the series controls (a renderer: nothing is drawn here).
using System.Windows;
using System.Windows.Controls;
using SciChart.Charting.Model.DataSeries;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public abstract class BaseRenderableSeries : Control, IRenderableSeries
    {
        public IDataSeries DataSeries { get; set; }

        public IHitTestProvider HitTestProvider => new HitTestProvider();

        public new bool IsVisible
        {
            get => Visibility == Visibility.Visible;
            set => Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
