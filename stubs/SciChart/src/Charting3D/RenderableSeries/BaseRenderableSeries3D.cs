// Stand-in for SciChart.Charting3D.RenderableSeries.BaseRenderableSeries3D (SciChart WPF 3D charts): a series a 3D surface draws: its data series and stroke colour.
using System.Windows;
using System.Windows.Media;

namespace SciChart.Charting3D.RenderableSeries
{
    public abstract class BaseRenderableSeries3D : FrameworkElement
    {
        public static readonly DependencyProperty DataSeriesProperty = DependencyProperty.Register(nameof(DataSeries), typeof(object), typeof(BaseRenderableSeries3D));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(nameof(Stroke), typeof(Color), typeof(BaseRenderableSeries3D));

        public object DataSeries
        {
            get => GetValue(DataSeriesProperty);
            set => SetValue(DataSeriesProperty, value);
        }

        public Color Stroke
        {
            get => (Color)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }
    }
}
