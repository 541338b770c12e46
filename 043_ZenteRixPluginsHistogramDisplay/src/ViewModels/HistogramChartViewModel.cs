/*
 * Drives a stacked-column histogram chart. It keeps a HistogramSet model of per-parameter
 * histograms, turns their bins into SciChart series view models and overlay labels, and manages
 * the X and Y axis ranges and the tick and label providers. Model changes happen on the calling
 * thread, while changes to the chart collections are scheduled onto the dispatcher.
 * RenderHistograms sets the Y range, rebuilds or updates the series, then updates the X axis and
 * title, and enqueues RenderHistogramsCompleted. Each added parameter controller is watched for
 * availability changes, which re-apply its display range. Display range and X axis mapping changes
 * are only enqueued as signals on the shared queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Media;
using ActiproSoftware.Windows.Extensions;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Factories;
using ZenteRix.Plugins.HistogramDisplay.Helpers;
using ZenteRix.Plugins.HistogramDisplay.Model;
using ZenteRix.Plugins.HistogramDisplay.Model.Interfaces;
using ZenteRix.Plugins.HistogramDisplay.Services;
using ZenteRix.Plugins.HistogramDisplay.Signals;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;
using ZenteRix.Plugins.HistogramDisplay.Views;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals;
using SciChart.Core.Extensions;
using SciChart.Core.Framework;
using SciChart.Data.Model;
using StackedColumnRenderableSeriesViewModel = SciChart.Charting.Model.ChartSeries.StackedColumnRenderableSeriesViewModel;

namespace ZenteRix.Plugins.HistogramDisplay.ViewModels
{
    internal sealed class HistogramChartViewModel : DisposableWrapperViewModel<HistogramSet>, IHistogramChartViewModel, ISciChartConsumer, IKeyHandlingSupported, IDroppable
    {
        /// <summary>
        /// Matches the value List.FindIndex returns when no series has the requested identifier.
        /// </summary>
        private const int NotFound = -1;
        /// <summary>
        /// Returned through DataTypes as the only payload type this view model advertises for drag
        /// and drop.
        /// </summary>
        private static readonly Type[] SupportedDragDropTypes = { typeof(Platform.Presentation.Wpf.DraggedParameters) };
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly IHistogramSeriesProcessor histogramSeriesProcessor;
        private readonly ISeriesViewModelFactory seriesViewModelFactory;
        /// <summary>
        /// Kept parallel to RenderableSeriesViewModels: entry N here and entry N there belong to
        /// the same histogram, because RenderNewSeries appends to both together and the remove and
        /// clear paths change both together.
        /// </summary>
        private readonly IList<SeriesViewModel> seriesViewModels;
        private readonly ISignalQueue signalQueue;
        /// <summary>
        /// Readonly and mutated in place by SetXAxisDisplayRange; UpdateXAxis compares it against
        /// the model's display range to decide whether the X axis needs rebuilding.
        /// </summary>
        private readonly DoubleRange xAxisDisplayRange;
        private readonly IStackedColumnRenderableSeriesViewModelFactory viewModelFactory;
        private bool autoSetYAxisMaximum;
        private int axisFontSize;
        private INotifyingCollection<IHistogramLabelViewModel> chartLabels;
        private Color displayBackgroundColor;
        /// <summary>
        /// Used as the text colour for labels outside a bin, both for existing labels when the
        /// background changes and for every series rendered afterwards.
        /// </summary>
        private Color displayBackgroundColorContrast;
        private LabelFormat labelFormat;
        private bool showXAxisValues;
        private bool showYAxisAsPercentage;
        private bool showYAxisLabel;
        private Color textColor;
        private string yAxisLabel;
        private int yAxisMaximum;
        private DoubleRange yAxisRange;

        /// <summary>
        /// The model starts from a fixed HistogramSet, and the X axis range, display range and tick
        /// provider are seeded from it. yAxisMaximum is still 0 when YAxisRange is built, so the Y
        /// range starts as 0 to 0 until YAxisMaximum or a render sets its Max.
        /// </summary>
        public HistogramChartViewModel(
            IStackedColumnRenderableSeriesViewModelFactory viewModelFactory,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IHistogramSeriesProcessor histogramSeriesProcessor,
            ISeriesViewModelFactory seriesViewModelFactory,
            ISignalQueue signalQueue)
            : base(new HistogramSet(0d, 100d, 10))
        {
            this.InstanceIdentifier = Guid.NewGuid();
            this.viewModelFactory = viewModelFactory;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.histogramSeriesProcessor = histogramSeriesProcessor;
            this.seriesViewModelFactory = seriesViewModelFactory;

            this.InGenericXAxisMode = false;
            this.TextColor = Colors.White;
            this.ChartLabels = new NotifyingCollection<IHistogramLabelViewModel>();
            this.seriesViewModels = new List<SeriesViewModel>();
            this.RenderableSeriesViewModels = new NotifyingCollection<StackedColumnRenderableSeriesViewModel>();

            this.YAxisRange = new DoubleRange(0, this.YAxisMaximum);
            this.XAxisRange = new DoubleRange(HistogramSet.BinMinX, this.Model.BinMaxX);
            this.xAxisDisplayRange = new DoubleRange(this.Model.DisplayMinX, this.Model.DisplayMaxX);

            this.BinCountTickProvider = new BinCountTickProvider(
                HistogramSet.BinMinX,
                this.Model.BinMaxX,
                this.Model.NumberOfBins);

            this.TickCoordinatesProvider = new TickCoordinatesProvider();
            this.XAxisLabelProvider = new XAxisLabelProvider();

            // Computed from the field's default value, because no background colour has been
            // assigned yet; the DisplayBackgroundColor setter replaces it later.
            this.displayBackgroundColorContrast = this.DisplayBackgroundColor.ToComplementaryTextColor();
            this.signalQueue = signalQueue;
        }

        /// <summary>
        /// Changing the mode only refreshes existing labels; the Y range itself is recomputed on
        /// the next RenderHistograms through RenderYAxis.
        /// </summary>
        public bool AutoSetYAxisMaximum
        {
            get => this.autoSetYAxisMaximum;
            set
            {
                this.autoSetYAxisMaximum = value;
                this.RefreshLabels();
            }
        }

        public int AxisFontSize
        {
            get => this.axisFontSize;
            set => this.SetProperty(ref this.axisFontSize, value);
        }

        public BinCountTickProvider BinCountTickProvider { get; set; }

        public TickCoordinatesProvider TickCoordinatesProvider { get; set; }

        public int BinsCount { get; set; }

        /// <summary>
        /// Write-only pass-through to the X axis label provider; nothing is stored here.
        /// </summary>
        public int BinsToLabelsRatio
        {
            set => this.XAxisLabelProvider.SetBinsToLabelsRatio = value;
        }

        public INotifyingCollection<IHistogramLabelViewModel> ChartLabels
        {
            get => this.chartLabels;
            // Raises PropertyChanged by hand, so replacing the whole collection (as
            // RenderHistogramBins does) notifies bindings even though the reference type has no
            // SetProperty call.
            set
            {
                this.chartLabels = value;
                this.OnPropertyChanged(nameof(this.ChartLabels));
            }
        }

        public Type[] DataTypes => SupportedDragDropTypes;

        public Color DisplayBackgroundColor
        {
            get
            {
                return this.displayBackgroundColor;
            }

            // No PropertyChanged is raised. The complementary colour is pushed to every existing
            // label's outside-bin colour and stored for series rendered later.
            set
            {
                this.displayBackgroundColor = value;

                var contrastingColor = value.ToComplementaryTextColor();

                this.displayBackgroundColorContrast = contrastingColor;
                this.ChartLabels.ForEachDo(cl => cl.TextColorOutsideBin = contrastingColor);
            }
        }

        HistogramSet IHistogramChartViewModel.Model => this.Model;

        /// <summary>
        /// Write-only from outside. It is read when refreshing histograms, computing the Y maximum,
        /// building the axis title, processing series and sending mapping signals.
        /// </summary>
        public bool InGenericXAxisMode { private get; set; }

        public Guid InstanceIdentifier { get; }

        public LabelFormat LabelFormat
        {
            get => this.labelFormat;
            // Passes the new format to each label explicitly, whereas RefreshLabels calls the
            // parameterless UpdateLabel. Setting it to None does not clear existing labels.
            set
            {
                this.labelFormat = value;
                this.ChartLabels.ForEachDo(a => a.UpdateLabel(this.labelFormat));
            }
        }

        public HistogramDisplayMode Mode { get; set; }

        public INotifyingCollection<StackedColumnRenderableSeriesViewModel> RenderableSeriesViewModels { get; set; }

        public ISciChartController SciChartController { get; set; }

        public bool ShowFirstAndLastXAxisValues
        {
            set => this.XAxisLabelProvider.SetShowFirstAndLastXAxisValues = value;
        }

        public bool ShowXAxisValues
        {
            get => this.showXAxisValues;
            set => this.SetProperty(ref this.showXAxisValues, value);
        }

        public bool ShowYAxisAsPercentage
        {
            get => this.showYAxisAsPercentage;
            set
            {
                this.showYAxisAsPercentage = value;
                this.RefreshLabels();
            }
        }

        public bool ShowYAxisLabel
        {
            get => this.showYAxisLabel;
            // UpdateAxisTitle reads the field just assigned by SetProperty, so the order of these
            // two calls matters.
            set
            {
                this.SetProperty(ref this.showYAxisLabel, value);
                this.UpdateAxisTitle();
            }
        }

        public Color TextColor
        {
            get => this.textColor;
            set => this.SetProperty(ref this.textColor, value);
        }

        public XAxisLabelProvider XAxisLabelProvider { get; set; }

        public string YAxisLabel
        {
            get => this.yAxisLabel;
            set => this.SetProperty(ref this.yAxisLabel, value);
        }

        public int YAxisMaximum
        {
            get => this.yAxisMaximum;
            // Writes the new maximum into the existing YAxisRange object, so no PropertyChanged is
            // raised for YAxisRange. When AutoSetYAxisMaximum is on, the next render overwrites
            // this Max with the computed value.
            set
            {
                this.yAxisMaximum = value;
                this.YAxisRange.Max = value;
                this.RefreshLabels();
            }
        }

        public DoubleRange YAxisRange { get => this.yAxisRange; set => this.SetProperty(ref this.yAxisRange, value); }

        /// <summary>
        /// Only assigned in the constructor; later changes go through SetXAxisRange, which mutates
        /// Min and Max and raises PropertyChanged itself because the reference never changes.
        /// </summary>
        public DoubleRange XAxisRange { get; private init; }

        public bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false)
        {
            return true;
        }

        public void ClearDisplay()
        {
            // Handlers are removed before ClearHistograms, because afterwards the controllers can
            // no longer be reached through Model.Histograms.
            foreach (var histogram in this.Model.Histograms)
            {
                histogram.Value.ParameterController.IsAvailableChanged -= this.HandleParameterControllerIsAvailableChanged;
            }

            this.Model.ClearHistograms();

            Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
            {
                // SuspendUpdates is called with ?., and a using on null is legal C#, so the
                // collections are still cleared when no chart controller is attached.
                using (this.SciChartController?.SuspendUpdates())
                {
                    this.RenderableSeriesViewModels.Clear();
                    this.seriesViewModels.Clear();
                    this.ChartLabels.ForEachDo(a => a.Clear());
                }
            });
        }

        /// <summary>
        /// Subscribes before the availability check, so a controller that is not yet available gets
        /// its display range applied once it becomes available. The handler is removed by
        /// RemoveHistogram and ClearDisplay, or in OnDisposeManagedResources for histograms still in the model.
        /// </summary>
        public void CreateHistogram(IParameterController parameterController, IXAxisMappingInstance xAxisMappingInstance, Color color)
        {
            parameterController.IsAvailableChanged += this.HandleParameterControllerIsAvailableChanged;
            if (parameterController.IsAvailable)
            {
                this.UpdateDisplayRange(parameterController);
            }
            // The model's bin count is taken from BinsCount on every add, and the new histogram is
            // built with that count and the current display range.
            this.Model.NumberOfBins = this.BinsCount;

            var data = new Histogram(parameterController, this.Model.DisplayMinX, this.Model.DisplayMaxX, this.Model.NumberOfBins, color, xAxisMappingInstance);
            this.Model.AddHistogram(parameterController.InstanceIdentifier, data);
        }

        /// <summary>
        /// The model flag is updated at once. The visible series is hidden or shown on the
        /// dispatcher by finding its position in seriesViewModels and then the renderable series
        /// whose StackedGroupId is that position as text, for example position 1 gives "1".
        /// </summary>
        public void EnableHistogram(Guid identifier, bool enabled)
        {
            this.Model.EnableHistogram(identifier, enabled);

            Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
            {
                var seriesIndex = this.seriesViewModels.FindIndex(a => a.Identifier == identifier);
                if (seriesIndex != NotFound)
                {
                    var series = this.RenderableSeriesViewModels.FirstOrDefault(a => a.StackedGroupId == seriesIndex.ToString());
                    if (series != null)
                    {
                        series.IsVisible = enabled;
                        this.OnPropertyChanged(nameof(this.RenderableSeriesViewModels));
                    }
                }
            });
        }

        /// <summary>
        /// Only updates model data. Null results are ignored, and nothing is drawn until
        /// RenderHistograms runs.
        /// </summary>
        public void RefreshHistogram(IParameterController parameterController, ISampleDataResult data, ICompositeSessionController compositeSession)
        {
            if (data == null)
            {
                return;
            }

            this.Model.RefreshHistogram(parameterController.InstanceIdentifier, data, compositeSession, this.InGenericXAxisMode, this.signalQueue);
        }

        /// <summary>
        /// Does nothing when labels are turned off or no chart controller is attached. Otherwise
        /// every label recomputes its text in one suspended-update block.
        /// </summary>
        public void RefreshLabels()
        {
            if (this.LabelFormat == LabelFormat.None)
            {
                return;
            }

            if (this.SciChartController == null)
            {
                return;
            }

            using (this.SciChartController.SuspendUpdates())
            {
                this.ChartLabels.ForEachDo(x => x.UpdateLabel());
            }
        }

        /// <summary>
        /// The index is looked up before the entry is removed, because the renderable series is
        /// found by its old position. Later series move up one place and take their new position
        /// as StackedGroupId, so position and group id still line up.
        /// </summary>
        public void RemoveHistogram(Guid identifier)
        {
            // TryGetValue runs before Model.RemoveHistogram, because after removal the controller
            // whose handler must be detached is no longer reachable.
            if (this.Model.Histograms.TryGetValue(identifier, out var removedHistogram))
            {
                removedHistogram.ParameterController.IsAvailableChanged -= this.HandleParameterControllerIsAvailableChanged;
            }

            this.Model.RemoveHistogram(identifier);

            Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
            {
                var seriesIndex = this.seriesViewModels.FindIndex(a => a.Identifier == identifier);

                if (seriesIndex != NotFound)
                {
                    this.seriesViewModels.RemoveAll(a => a.Identifier == identifier);
                    this.RenderableSeriesViewModels.RemoveAll(a => a.StackedGroupId == seriesIndex.ToString());
                    this.ChartLabels.RemoveAll(a => a.ParentIdentifier == identifier);
                    for (var index = seriesIndex; index < this.RenderableSeriesViewModels.Count; index++)
                    {
                        this.RenderableSeriesViewModels[index].StackedGroupId = index.ToString();
                    }

                    this.OnPropertyChanged(nameof(this.RenderableSeriesViewModels));
                }
            });
        }

        /// <summary>
        /// Every call enqueues exactly one RenderHistogramsCompleted: directly on the two early
        /// returns, or from the finally block after the scheduled work, even if a render step
        /// throws.
        /// </summary>
        public void RenderHistograms(bool binWidthChanged)
        {
            if (!this.Model.Histograms.Any())
            {
                this.signalQueue.Enqueue(new RenderHistogramsCompleted());
                return;
            }

            if (this.SciChartController == null)
            {
                this.signalQueue.Enqueue(new RenderHistogramsCompleted());
                return;
            }

            Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
            {
                using (this.SciChartController.SuspendUpdates())
                {
                    try
                    {
                        // The Y axis is rendered first because both series paths read
                        // YAxisRange.Max when processing bins. The X axis and title follow once
                        // the bins are drawn.
                        this.RenderYAxis();
                        this.RenderHistogramBins(binWidthChanged);
                        this.UpdateXAxis();
                        this.UpdateAxisTitle();
                    }
                    finally
                    {
                        this.signalQueue.Enqueue(new RenderHistogramsCompleted());
                    }
                }
            });
        }

        /// <summary>
        /// Label colours and the model's stored colour change on the calling thread. The renderable
        /// series fill is changed on the dispatcher, indexed by its position in seriesViewModels,
        /// which relies on the two lists staying parallel.
        /// </summary>
        public void RenderSeriesColor(Guid identifier, Brush colorBrush)
        {
            var color = colorBrush.ExtractColor();
            var contrastingColor = color.ToComplementaryTextColor();

            // Update text overlays color
            this.ChartLabels
                .Where(x => x.ParentIdentifier == identifier)
                .ForEachDo(x => x.TextColorInsideBin = contrastingColor);

            // Update stored color
            this.Model.Histograms
                .Where(x => x.Key == identifier)
                .ForEachDo(x => x.Value.Color = color);

            Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
            {
                var index = this.seriesViewModels.FindIndex(a => a.Identifier == identifier);

                if (index != NotFound)
                {
                    this.RenderableSeriesViewModels[index].Fill = colorBrush;
                    this.OnPropertyChanged(nameof(this.RenderableSeriesViewModels));
                }
            });
        }

        /// <summary>
        /// Unlike UpdateDisplayRange, this does not touch the model; it only enqueues the
        /// controller's current display bounds as a signal.
        /// </summary>
        public void SetDisplayRange(IParameterController parameterController)
        {
            this.signalQueue.Enqueue(new UpdateDisplayRange(parameterController.DisplayMinimum, parameterController.DisplayMaximum));
        }

        public void SetPrimaryParameterController(IParameterController parameterController)
        {
            this.XAxisLabelProvider.ConfigureParameterController(parameterController);
        }

        public void SetXAxisMappingInstance(IXAxisMappingInstance xAxisMappingInstance)
        {
            this.signalQueue.Enqueue(new UpdateXAxisMappingInstance(xAxisMappingInstance, this.InGenericXAxisMode));
        }

        /// <summary>
        /// Detaches the availability handler from every controller still held by the model, then
        /// disposes the series processor passed in at construction.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            foreach (var histogram in this.Model.Histograms)
            {
                histogram.Value.ParameterController.IsAvailableChanged -= this.HandleParameterControllerIsAvailableChanged;
            }

            this.histogramSeriesProcessor.Dispose();
        }

        /// <summary>
        /// Takes the largest CalculateYMax over all histograms in the model, including disabled
        /// ones. For example, maxima of 4 and 7.5 give 7.5. If there are no histograms or every
        /// maximum is 0 or less, the current Max is left unchanged.
        /// </summary>
        private void AutoSetYRange()
        {
            var yMax = 0d;
            foreach (var histogram in this.Model.Histograms)
            {
                var max = HistogramHelper.CalculateYMax(histogram.Value.Bins, this.Mode, this.InGenericXAxisMode, this.ShowYAxisAsPercentage);
                if (max > yMax)
                {
                    yMax = max;
                }
            }

            if (yMax == 10)
            {
                yMax = 11;
            }

            if (yMax > 0)
            {
                this.YAxisRange.Max = yMax;
            }
        }

        /// <summary>
        /// Fires whenever availability changes, not only when it becomes true, so the display range
        /// is re-read from the controller in either direction.
        /// </summary>
        private void HandleParameterControllerIsAvailableChanged(object sender, IsAvailableChangedEventArgs e)
        {
            this.UpdateDisplayRange((IParameterController)sender);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads: no renderable series, or no series view
        /// models, or (no labels and labels are enabled). Missing labels force a rebuild only while
        /// LabelFormat is not None.
        /// </summary>
        private bool NewSeriesRenderingRequired()
        {
            return !this.RenderableSeriesViewModels.Any()
                   || !this.seriesViewModels.Any()
                   || !this.ChartLabels.Any()
                   && this.LabelFormat != LabelFormat.None;
        }

        /// <summary>
        /// Reprocesses bins into an existing series view model in place. It differs from
        /// RenderNewSeries only in passing true as the boolean argument to Process and in taking
        /// the Y maximum from the caller.
        /// </summary>
        private void RenderExistingSeries(
            SeriesViewModel seriesViewModel,
            int seriesCount,
            IReadOnlyList<HistogramBin> bins,
            Color textColorInsideBin,
            Color textColorOutsideBin,
            double yMax)
        {
            this.histogramSeriesProcessor.Process(
                seriesViewModel,
                bins,
                this.Mode,
                this.LabelFormat,
                this.InGenericXAxisMode,
                this.ShowYAxisAsPercentage,
                seriesCount,
                textColorInsideBin,
                textColorOutsideBin,
                true,
                yMax);
        }

        private void RenderHistogramBins(bool binWidthChanged)
        {
            var index = 0;
            // A changed bin width always forces every series to be rebuilt from scratch, because
            // existing series view models were created for the old bin count.
            var newSeriesRenderingRequired = binWidthChanged || this.NewSeriesRenderingRequired();

            if (newSeriesRenderingRequired)
            {
                this.RenderableSeriesViewModels.Clear();
                this.seriesViewModels.Clear();
                this.ChartLabels.Clear();
            }

            // Only enabled histograms are drawn. Their count is passed as seriesCount, and index
            // numbers them 0, 1, 2… in model order, which becomes the stacked group position of
            // new series.
            var enabledHistograms = this.Model.Histograms.Where(h => h.Value.Enabled).ToList();
            var seriesCount = enabledHistograms.Count();

            foreach (var histogram in enabledHistograms)
            {
                var identifier = histogram.Key;
                var bins = histogram.Value.Bins;
                var color = histogram.Value.Color;
                var textColorInsideBin = color.ToComplementaryTextColor();
                var seriesViewModelIndex = this.seriesViewModels.FindIndex(a => a.Identifier == identifier);

                // Even on an incremental render, a histogram that has no series view model yet
                // (FindIndex returned -1) gets a new series appended.
                if (newSeriesRenderingRequired || seriesViewModelIndex == -1)
                {
                    this.RenderNewSeries(identifier, index, seriesCount, bins, color, textColorInsideBin, this.displayBackgroundColorContrast);
                }
                else
                {
                    this.RenderExistingSeries(this.seriesViewModels[seriesViewModelIndex], seriesCount, bins, textColorInsideBin, this.displayBackgroundColorContrast, this.YAxisRange.Max);
                }

                index++;
            }

            if (newSeriesRenderingRequired)
            {
                // After a rebuild, the labels are copied into a new collection in the same order
                // and assigned through the ChartLabels setter, so bindings get one change
                // notification after all labels are in place.
                var sorted = new NotifyingCollection<IHistogramLabelViewModel>();
                sorted.AddRange(this.ChartLabels.ToList());
                this.ChartLabels = sorted;
            }
        }

        private void RenderNewSeries(
            Guid histogramIdentifier,
            int seriesIndex,
            int seriesCount,
            IReadOnlyList<HistogramBin> bins,
            Color color,
            Color textColorInsideBin,
            Color textColorOutsideBin)
        {
            // The series view model is sized to the bin count. The renderable series wraps its
            // Data with the series position and colour, and both are appended at the same moment
            // so the two lists keep matching positions.
            var seriesViewModel = this.seriesViewModelFactory.Create(histogramIdentifier, seriesIndex, bins.Count);
            this.histogramSeriesProcessor.Process(
                seriesViewModel,
                bins,
                this.Mode,
                this.LabelFormat,
                this.InGenericXAxisMode,
                this.ShowYAxisAsPercentage,
                seriesCount,
                textColorInsideBin,
                textColorOutsideBin,
                false,
                this.YAxisRange.Max);

            var seriesViewModel1 = this.viewModelFactory.CreateDataSeriesViewModel(seriesIndex, seriesViewModel.Data, color);
            this.seriesViewModels.Add(seriesViewModel);
            this.RenderableSeriesViewModels.Add(seriesViewModel1);
            this.ChartLabels.AddRange(seriesViewModel.Labels);
        }

        private void RenderYAxis()
        {
            // The two checks are exclusive: either the fixed YAxisMaximum is applied or the
            // maximum is computed from the histograms.
            if (!this.AutoSetYAxisMaximum)
            {
                this.YAxisRange.Max = this.YAxisMaximum;
            }

            if (this.AutoSetYAxisMaximum)
            {
                this.AutoSetYRange();
            }
        }

        /// <summary>
        /// With the label hidden the title is an empty string. Otherwise it is "%" in percentage
        /// mode, or the helper's title for the current X axis mode.
        /// </summary>
        private void UpdateAxisTitle()
        {
            if (!this.showYAxisLabel)
            {
                this.YAxisLabel = string.Empty;
                return;
            }

            var primaryLabel = "%";
            if (!this.ShowYAxisAsPercentage)
            {
                primaryLabel = HistogramHelper.CreateAxisTitle(this.InGenericXAxisMode);
            }

            this.YAxisLabel = primaryLabel;
        }

        /// <summary>
        /// Copies the controller's display bounds into the model, reconfigures the X axis labels
        /// with the model's bin count, and rebuilds that controller's histogram bins with its own
        /// bin count and mapping unchanged. Controllers with no histogram in the model only affect
        /// the shared range.
        /// </summary>
        private void UpdateDisplayRange(IParameterController parameterController)
        {
            this.Model.DisplayMinX = parameterController.DisplayMinimum;
            this.Model.DisplayMaxX = parameterController.DisplayMaximum;

            this.XAxisLabelProvider.ConfigureBins(this.Model.NumberOfBins, this.Model.DisplayMinX, this.Model.DisplayMaxX);

            if (this.Model.Histograms.TryGetValue(parameterController.InstanceIdentifier, out var histogram))
            {
                histogram.UpdateBinConfiguration(histogram.NumberOfBins, parameterController.DisplayMinimum, parameterController.DisplayMaximum, histogram.XAxisMappingInstance);
            }
        }

        private void SetXAxisRange(double min, double max)
        {
            this.XAxisRange.Min = min;
            this.XAxisRange.Max = max;
            this.OnPropertyChanged(nameof(this.XAxisRange));
        }

        private void SetXAxisDisplayRange(double min, double max)
        {
            this.xAxisDisplayRange.Min = min;
            this.xAxisDisplayRange.Max = max;
        }

        private void UpdateXAxis()
        {
            // Nothing changes when the bin count and all four range bounds already match within
            // 0.0001. For example, BinsCount 20 against a model with 10 bins goes on to rebuild
            // the axis.
            if (this.BinsCount == this.Model.NumberOfBins
                && Math.Abs(this.XAxisRange.Min - HistogramSet.BinMinX) < 0.0001
                && Math.Abs(this.XAxisRange.Max - this.Model.BinMaxX) < 0.0001
                && Math.Abs(this.xAxisDisplayRange.Min - this.Model.DisplayMinX) < 0.0001
                && Math.Abs(this.xAxisDisplayRange.Max - this.Model.DisplayMaxX) < 0.0001)
            {
                return;
            }

            // The bin range, display range, tick provider and label provider are all updated
            // together, so ticks and labels describe the same bins.
            this.SetXAxisRange(HistogramSet.BinMinX, this.Model.BinMaxX);
            this.SetXAxisDisplayRange(this.Model.DisplayMinX, this.Model.DisplayMaxX);

            this.BinCountTickProvider.Update(
                HistogramSet.BinMinX,
                this.Model.BinMaxX,
                this.Model.NumberOfBins);

            this.XAxisLabelProvider.ConfigureBins(
                this.Model.NumberOfBins,
                this.Model.DisplayMinX,
                this.Model.DisplayMaxX);
        }
    }
}
