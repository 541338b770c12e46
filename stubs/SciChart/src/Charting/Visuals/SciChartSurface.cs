// Stand-in for SciChart.Charting.Visuals.SciChartSurface (SciChart WPF charts): the chart surface holding its series, axes and modifiers (a renderer: nothing is drawn here); the host registers its runtime licence key here.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.ViewportManagers;

namespace SciChart.Charting.Visuals
{
    public class SciChartSurface : Control, ISciChartSurface, ISciChartController
    {
        private static string runtimeLicenseKey;
        private ChartModifierBase chartModifier;
        private int suspendCount;

        public static readonly DependencyProperty ViewportManagerProperty = DependencyProperty.Register(nameof(ViewportManager), typeof(IViewportManager), typeof(SciChartSurface));

        private ObservableCollection<IRenderableSeries> renderableSeries;

        public SciChartSurface()
        {
            RenderableSeries = new ObservableCollection<IRenderableSeries>();
        }

        /// <summary>
        /// Keeps the key the application registers at start-up. Nothing is checked or unlocked by it.
        /// </summary>
        public static void SetRuntimeLicenseKey(string key)
        {
            runtimeLicenseKey = key;
        }

        /// <summary>
        /// The series shown; a series added knows the surface through its data series. XAML may hand in the
        /// collection that <see cref="SeriesBinding"/> keeps in step with a view model's series.
        /// </summary>
        public ObservableCollection<IRenderableSeries> RenderableSeries
        {
            get => renderableSeries;
            set
            {
                if (renderableSeries != null)
                {
                    renderableSeries.CollectionChanged -= HandleRenderableSeriesChanged;
                }

                renderableSeries = value;
                renderableSeries.CollectionChanged += HandleRenderableSeriesChanged;
            }
        }

        public IViewportManager ViewportManager
        {
            get => (IViewportManager)GetValue(ViewportManagerProperty);
            set => SetValue(ViewportManagerProperty, value);
        }

        public IAxis XAxis { get; set; }

        public IAxis YAxis { get; set; }

        /// <summary>
        /// The modifier is attached to the surface when it is set, as its logical child (it takes the surface's data context).
        /// </summary>
        public ChartModifierBase ChartModifier
        {
            get => chartModifier;
            set
            {
                chartModifier = value;
                AddLogicalChild(value);
                chartModifier?.AttachTo(this);
            }
        }

        public AnnotationCollection Annotations { get; set; } = new AnnotationCollection();

        /// <summary>
        /// True while some caller holds the updates back.
        /// </summary>
        public bool IsSuspended => suspendCount > 0;

        /// <summary>
        /// Holds the surface's updates back until the returned object is disposed; suspensions nest.
        /// </summary>
        public IDisposable SuspendUpdates()
        {
            suspendCount++;
            return new UpdateSuspender(this);
        }

        private void HandleRenderableSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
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
        }

        private sealed class UpdateSuspender : IDisposable
        {
            private SciChartSurface surface;

            public UpdateSuspender(SciChartSurface surface)
            {
                this.surface = surface;
            }

            public void Dispose()
            {
                if (surface != null)
                {
                    surface.suspendCount--;
                    surface = null;
                }
            }
        }

        /// <summary>
        /// The panel the grid lines are drawn on: the surface itself here.
        /// </summary>
        public object GridLinesPanel => this;
    }
}
