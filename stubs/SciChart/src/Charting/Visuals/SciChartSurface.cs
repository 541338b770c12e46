// Stand-in for SciChart.Charting.Visuals.SciChartSurface (SciChart WPF charts): the chart surface holding its series, axes and modifiers (a renderer: nothing is drawn here); the host registers its runtime licence key here.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;

namespace SciChart.Charting.Visuals
{
    public class SciChartSurface : Control, ISciChartSurface
    {
        private static string runtimeLicenseKey;

        public SciChartSurface()
        {
            // A series shown on the surface knows the surface through its data series.
            RenderableSeries.CollectionChanged += (_, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (IRenderableSeries series in e.NewItems)
                    {
                        if (series.DataSeries != null)
                        {
                            series.DataSeries.ParentSurface = this;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Keeps the key the application registers at start-up. Nothing is checked or unlocked by it.
        /// </summary>
        public static void SetRuntimeLicenseKey(string key)
        {
            runtimeLicenseKey = key;
        }

        public ObservableCollection<IRenderableSeries> RenderableSeries { get; } = new ObservableCollection<IRenderableSeries>();

        public IAxis XAxis { get; set; }

        public IAxis YAxis { get; set; }

        public ChartModifierBase ChartModifier { get; set; }

        /// <summary>
        /// The panel the grid lines are drawn on: the surface itself here.
        /// </summary>
        public object GridLinesPanel => this;
    }
}
