// Stand-in for SciChart.Charting3D.SciChart3DSurface (SciChart WPF 3D charts): the 3D chart surface holding its series and axes (a renderer: nothing is drawn here).
using System.Collections.ObjectModel;
using System.Windows.Controls;
using SciChart.Charting3D.Axis;
using SciChart.Charting3D.RenderableSeries;

namespace SciChart.Charting3D
{
    public class SciChart3DSurface : Control
    {
        public ObservableCollection<BaseRenderableSeries3D> RenderableSeries { get; } = new ObservableCollection<BaseRenderableSeries3D>();

        public NumericAxis3D XAxis { get; set; }

        public NumericAxis3D YAxis { get; set; }

        public NumericAxis3D ZAxis { get; set; }
    }
}
