// Stand-in for SciChart's SeriesBinding markup extension (SciChart WPF charts): a surface's series follow a view model's series view models, one series a view model.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;

namespace SciChart.Charting.Visuals
{
    public class SeriesBinding : MarkupExtension
    {
        private static readonly ConditionalWeakTable<SciChartSurface, NotifyCollectionChangedEventHandler> Refills =
            new ConditionalWeakTable<SciChartSurface, NotifyCollectionChangedEventHandler>();

        private static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached(
            "Source", typeof(IEnumerable), typeof(SeriesBinding), new PropertyMetadata(null, HandleSourceChanged));

        public SeriesBinding(string path)
        {
            Path = path;
        }

        public string Path { get; set; }

        /// <summary>
        /// Binds the surface to the view models under <see cref="Path"/> and gives back the surface's own series collection,
        /// which is refilled whenever the view models change.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (target?.TargetObject is not SciChartSurface surface)
            {
                return this;
            }

            BindingOperations.SetBinding(surface, SourceProperty, new Binding(Path));
            return surface.RenderableSeries;
        }

        private static void HandleSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var surface = (SciChartSurface)d;
            var refill = Refills.GetValue(surface, s => (_, _) => Refill(s, (IEnumerable)s.GetValue(SourceProperty)));
            if (e.OldValue is INotifyCollectionChanged oldSource)
            {
                oldSource.CollectionChanged -= refill;
            }

            if (e.NewValue is INotifyCollectionChanged newSource)
            {
                newSource.CollectionChanged += refill;
            }

            Refill(surface, (IEnumerable)e.NewValue);
        }

        private static void Refill(SciChartSurface surface, IEnumerable viewModels)
        {
            // Every change clears and rebuilds all series, so no series object survives a change.
            surface.RenderableSeries.Clear();
            foreach (IRenderableSeriesViewModel viewModel in viewModels ?? Array.Empty<IRenderableSeriesViewModel>())
            {
                // Only DataSeries and IsVisible reach the series here; StyleKey, Stroke,
                // PointMarker and YAxisId, which SciChart applies, are ignored.
                surface.RenderableSeries.Add(new ViewModelSeries(viewModel));
            }
        }

        /// <summary>
        /// A series drawn as its view model describes it.
        /// </summary>
        private sealed class ViewModelSeries : IRenderableSeries
        {
            private readonly IRenderableSeriesViewModel viewModel;

            public ViewModelSeries(IRenderableSeriesViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

            public IDataSeries DataSeries
            {
                get => viewModel.DataSeries;
                set => viewModel.DataSeries = value;
            }

            public bool IsVisible
            {
                get => viewModel.IsVisible;
                set => viewModel.IsVisible = value;
            }

            public IHitTestProvider HitTestProvider => new HitTestProvider();
        }
    }
}
