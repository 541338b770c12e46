/*
 * Drives a one-parameter histogram chart by routing property changes, parameter events and session
 * events through a shared signal queue that is drained on an update loop. Setters and handlers
 * mostly enqueue signals, then Update runs four steps in order. It drains the queue into flags,
 * pending lists and last-of-kind fields, makes a throttled sample-data request, applies clear,
 * model or chart configuration once no request or render is in flight, and then triggers a render.
 * Sample data comes from the parameter set controller's asynchronous refresh, whose completion is
 * itself queued, and reaches the chart through RefreshHistogram. The display is registered with
 * the update loop only while it should retrieve data, and the handlers it attaches are removed on
 * parameter removal, session removal or disposal.
 */
namespace ZenteRix.Plugins.HistogramDisplay.ViewModels
{
    using ZenteRix.Api;
    using ZenteRix.Api.AxisMapping;
    using ZenteRix.Api.Core;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Core.Sessions;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Extensions;
    using ZenteRix.Api.Data;
    using ZenteRix.Api.Data.Panning;
    using ZenteRix.Api.Data.Parameters;
    using ZenteRix.Api.Data.Request;
    using ZenteRix.Api.Data.Sessions;
    using ZenteRix.Api.Data.XAxisMapping;
    using ZenteRix.Api.Diagnostics;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
    using ZenteRix.Api.Presentation.Commands;
    using ZenteRix.Api.Presentation.Displays;
    using ZenteRix.Api.Presentation.Dialogs;
    using ZenteRix.Api.Presentation.Extensions;
    using ZenteRix.Api.Presentation.Input;
    using ZenteRix.Api.Presentation.Menu;
    using ZenteRix.Api.Presentation.ParameterProperties;
    using ZenteRix.Api.Presentation.ViewModels;
    using ZenteRix.Api.Presentation.Workbooks;
    using ZenteRix.Api.Signals;
    using ZenteRix.Platform.Presentation.Wpf;
    using ZenteRix.Plugins.HistogramDisplay.Enums;
    using ZenteRix.Plugins.HistogramDisplay.Factories;
    using ZenteRix.Plugins.HistogramDisplay.Input;
    using ZenteRix.Plugins.HistogramDisplay.Model.Interfaces;
    using ZenteRix.Plugins.HistogramDisplay.Properties;
    using ZenteRix.Plugins.HistogramDisplay.Services;
    using ZenteRix.Plugins.HistogramDisplay.Signals;
    using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;
    using SciChart.Charting.Visuals.RenderableSeries;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Disposables;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    ///     Histogram display view model.
    /// </summary>
    internal sealed class HistogramDisplayViewModel : DisplayViewModelBase, IHistogramDisplayViewModel, IUpdateable, IDroppable
    {
        /// <summary>
        /// Drops are accepted only for parameter bundles dragged from another display, and Drop
        /// checks the runtime type again before using the data.
        /// </summary>
        private static readonly Type[] SupportedDragDropTypes = new[] { typeof(DraggedParameters) };

        //The maximum # of parameters constant is the maximum number of histograms which we can display. If this changes, it will
        //require changes in the view (Axis panel and axis renderable series depend on this fixed number).
        private const int MaximumNumberOfParameters = 1;

        // In theory the max should never come out of the queue in an update, but setting this is the safe option.
        private const int NewSignalsCount = 16;

        // Maximum amount of bins allowed for requested to histogram display
        private const int BinCountMax = 500;

        // Minimum amount of bins allowed for histogram display, not including RM selected bins count
        private const int BinCountMin = 1;

        private readonly IContextMenuManager contextMenuManager;

        /// <summary>
        /// Supplies the fallback mapping instance used at construction and whenever SetXAxisMapping
        /// cannot resolve the requested adapter for the current session container.
        /// </summary>
        private readonly IDefaultXAxisMappingProvider defaultXAxisMappingProvider;

        private readonly IHistogramChartViewModelFactory chartViewModelFactory;

        /// <summary>
        /// Created for this display's instance identifier in the constructor, given the three
        /// mapping hot keys there, and disposed in OnDisposeManagedResources.
        /// </summary>
        private readonly IKeyHandlingService keyHandlingService;

        private readonly IParameterPropertiesController parameterPropertiesController;

        private readonly IParameterSetProvider parameterSetProvider;

        /// <summary>
        /// Passed through unchanged to the chart view model factory in InitialiseModel, together
        /// with the series view model factory and the shared signal queue.
        /// </summary>
        private readonly IHistogramSeriesProcessor histogramSeriesProcessor;

        private readonly ISeriesViewModelFactory seriesViewModelFactory;

        /// <summary>
        /// Receives only the histograms whose parameter belongs to an enabled composite session,
        /// together with the current mode and bin count.
        /// </summary>
        private readonly IHistogramCopyToClipboardService histogramCopyToClipboardService;

        private readonly ISessionService sessionService;

        /// <summary>
        /// Shared inbox for deferred work. Setters, event handlers and the chart view model (which
        /// is given the queue at creation) enqueue into it, and only ProcessSignalQueue dequeues,
        /// so the state changes these signals carry are applied inside Update.
        /// </summary>
        private readonly SignalQueue signalQueue;

        /// <summary>
        /// Calls Update only while this display is registered, and registration follows
        /// ShouldRetrieveData in NotifyShouldRetrieveDataChanged, so signals queued while
        /// unregistered wait until it is registered again.
        /// </summary>
        private readonly IUpdateLoop updateLoop;

        private readonly IStackedColumnRenderableSeriesViewModelFactory viewModelFactory;

        /// <summary>
        /// Lists the available mappings, resolves an adapter to an instance for the current session
        /// container, and supplies the next mapping when cycling from the current adapter.
        /// </summary>
        private readonly IXAxisMappingsController xAxisMappingsController;

        /// <summary>
        /// Reused buffer that each Dequeue call fills. Only the first count entries of a call are
        /// meaningful, and later slots can still hold signals from an earlier batch.
        /// </summary>
        private readonly ISignal[] newSignals = new ISignal[NewSignalsCount];

        /// <summary>
        /// Creation requests pile up here between updates, in arrival order. Unlike the
        /// last-of-kind fields, every request is kept, and UpdateHistogramModel applies them all
        /// and then clears the list.
        /// </summary>
        private readonly IList<CreateHistogramRequested> pendingHistogramCreationRequests = new List<CreateHistogramRequested>();

        private readonly IList<RemoveHistogramRequested> pendingHistogramRemoveRequests = new List<RemoveHistogramRequested>();

        private readonly IList<EnableHistogramRequested> pendingHistogramEnableRequests = new List<EnableHistogramRequested>();

        /// <summary>
        /// One shared instance is enqueued for every refresh request, so several requests before
        /// the next update only set dataRefreshRequired repeatedly and collapse into a single data
        /// request.
        /// </summary>
        private readonly RequestDataRefresh requestDataRefreshSignal = new RequestDataRefresh();

        // Bins count for creation bin configuration
        private int binsCount;

        // Flag to indicate bin width has changed.
        private bool binWidthChanged;

        // Flag to indicate a request to refresh is required at the next update loop.
        private bool dataRefreshRequired;

        // TaskId guid for the current refresh sample data request, Guid.Empty if no data request is in progress.
        private Guid dataRequestInProgressTaskId;

        // The histogram chart view model
        private IHistogramChartViewModel histogramChartViewModel;

        // Flag to determine whether the X axis mapping is the generic adapter or in Time
        private bool inGenericXAxisMode;

        /// <summary>
        /// Only the newest signal of each of these kinds is kept, because ProcessSignal overwrites
        /// the field. Two Y-axis changes between updates therefore apply only the second one, and
        /// the consuming method resets the field to null after applying it.
        /// </summary>
        private AutoSetYAxisMaximum lastAutoSetYAxisMaximum;

        /// <summary>
        /// A non-null value makes the next UpdateConfiguration clear the chart and reset the flags
        /// instead of applying any other configuration in that update.
        /// </summary>
        private ClearRequests lastClearRequests;

        private HistogramDisplayModeChanged lastHistogramDisplayModeChanged;

        private LabelFormatChanged lastLabelFormatChanged;

        // Histogram Chart property signals
        private ShowFirstAndLastXAxisValues lastShowFirstAndLastXAxisValuesId;

        private ShowYAxisAsPercentage lastShowYAxisAsPercentage;

        /// <summary>
        /// Bin and display-range signals are consumed by UpdateHistogramModel rather than
        /// UpdateChartViewModel because they change the bin configuration and force a fresh data
        /// request.
        /// </summary>
        private UpdateBinsCount lastUpdateBinsCountSignal;

        private UpdateBinsToLabelsRatio lastUpdateBinsToLabelsRatio;

        private UpdateDisplayRange lastUpdateDisplayRangeSignal;

        /// <summary>
        /// Filled from signals of the UpdateGenericXAxisAdapterId kind. When it is null,
        /// UpdateHistogramModel passes a null mapping instance into the bin configuration.
        /// </summary>
        private UpdateXAxisMappingInstance lastUpdateXAxisMappingInstanceSignal;

        private YAxisMaximumChanged lastYAxisMaximumChanged;

        // PTS Atlas parameter set controller
        private IParameterSetController parameterSetController;

        // Flag to indicate rendering in progress to prevent concurrent draws.
        private bool renderingInProgress;

        // Flag to indicate the rendering of the chart is required at the next update loop.
        private bool renderingRequired;

        /// <summary>
        /// Backing field for Show. It is set true when a parameter is added and false when
        /// RequestClearRequests runs with no primary parameter controllers left.
        /// </summary>
        private bool show;

        /// <summary>
        /// Interval between data-request attempts, taken from AutoDataRefreshRateHz by way of an
        /// UpdateFrequencyHertzChanged signal handled in ProcessSignal.
        /// </summary>
        private TimeSpan targetElapsedTime;

        /// <summary>
        /// Accumulates update time. UpdateDataRequests subtracts one targetElapsedTime per
        /// data-request attempt and keeps any remainder, and SetUpdateFrequencyHertz resets it to
        /// zero whenever the interval changes.
        /// </summary>
        private TimeSpan timeSinceLastUpdate;

        // Flag to indicate colors should be updated
        private bool updateColors;

        // the name to show in the X-Axis for parameter name and units
        private string xAxisLabel;

        // Atlas display X axis mapping adapter
        private IXAxisMappingAdapter xAxisMappingAdapter;

        // Atlas display X axis mapping instance
        private IXAxisMappingInstance xAxisMappingInstance;

        /// <summary>
        ///     Histogram display view model constructor.
        /// </summary>
        public HistogramDisplayViewModel(
            ILogger logger,
            ISignalBus signalBus,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IContextMenuManager contextMenuManager,
            IActiveDisplayManager activeDisplayManager,
            IParameterSetProviderCacheService parameterSetProviderCacheService,
            IParameterSetProvider parameterSetProvider,
            IDisplayPropertiesController displayPropertiesController,
            IParameterPropertiesController parameterPropertiesController,
            IShutdownProcessRegistry shutdownProcessRegistry,
            IDialogProvider dialogProvider,
            IWorkbookService workbookService,
            ISessionService sessionService,
            IWindowLoader windowLoader,
            IAtlasMetrics metrics,
            IKeyHandlingServiceFactory keyHandlingServiceFactory,
            IStackedColumnRenderableSeriesViewModelFactory viewModelFactory,
            IUpdateLoop updateLoop,
            IXAxisMappingsController xAxisMappingsController,
            IDefaultXAxisMappingProvider defaultXAxisMappingProvider,
            IHistogramChartViewModelFactory chartViewModelFactory,
            IHistogramSeriesProcessor histogramSeriesProcessor,
            ISeriesViewModelFactory seriesViewModelFactory,
            IHistogramCopyToClipboardService histogramCopyToClipboardService
        ) : base(
            logger,
            signalBus,
            metrics,
            atlasEnvironmentInfoProvider,
            dialogProvider,
            contextMenuManager,
            shutdownProcessRegistry,
            activeDisplayManager,
            dispatcherSchedulerProvider,
            sessionService,
            workbookService,
            displayPropertiesController,
            parameterSetProvider,
            parameterSetProviderCacheService,
            parameterPropertiesController,
            windowLoader
        )
        {
            this.sessionService = sessionService;
            this.viewModelFactory = viewModelFactory;
            this.parameterPropertiesController = parameterPropertiesController;
            this.parameterSetProvider = parameterSetProvider;
            // One key handling service per display instance, so the hot keys registered below are
            // tied to this display and go away with it on disposal.
            this.keyHandlingService = keyHandlingServiceFactory.Create(this.InstanceIdentifier);

            // Hands the one-parameter cap to the base class, matching the single histogram the
            // view is laid out for.
            this.SetMaximumNumberOfParameters(MaximumNumberOfParameters);

            this.chartViewModelFactory = chartViewModelFactory;
            this.xAxisMappingsController = xAxisMappingsController;
            // The display starts on the default adapter and default instance, and the provider is
            // told the same instance, so both agree before any other mapping is chosen.
            this.xAxisMappingAdapter = this.xAxisMappingsController.DefaultXAxisMapping;
            this.defaultXAxisMappingProvider = defaultXAxisMappingProvider;
            this.xAxisMappingInstance = defaultXAxisMappingProvider.DefaultXAxisMappingInstance;
            this.parameterSetProvider.SetXAxisMappingInstance(this.xAxisMappingInstance);

            this.histogramSeriesProcessor = histogramSeriesProcessor;
            this.seriesViewModelFactory = seriesViewModelFactory;

            this.contextMenuManager = contextMenuManager;
            this.histogramCopyToClipboardService = histogramCopyToClipboardService;

            this.updateLoop = updateLoop;

            // Created before the subscriptions below, whose handlers and the later chart view
            // model enqueue into it.
            signalQueue = new SignalQueue();

            // Starts with no render or request in flight and nothing pending, so the first Update
            // can request data once a refresh is queued.
            ResetFlags();
            // UpdatePropertyRelatedItems reacts only to BackgroundColor, forwarding the new colour
            // to the chart view model.
            this.PropertyChanged += this.UpdatePropertyRelatedItems;
            // Listens on the signal bus for SetXAxisMapping broadcasts sent by this or other
            // displays, and the subscription is held in Disposables.
            this.SubscribeToSignals();
            // Registers three cycle-mapping hot keys: one for this display only, one for every
            // display on the page and one for every display in the workbook.
            this.RegisterApplicationHotKeys();
        }

        /// <summary>
        ///     Gets or sets the auto data refresh rate.
        /// </summary>
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            // Falls back to 30 Hz when no value has been stored.
            get => GetPropertyValue(AutoDataRefreshRatesHz.Hz30);
            set
            {
                if (SetPropertyValue(this.AutoDataRefreshRateHz, value))
                {
                    // Only a real change re-sends the throttle rate, and that rate reaches
                    // targetElapsedTime through the queue on the next update.
                    this.UpdateUiThrottleRate();
                }
            }
        }

        /// <summary>
        /// The auto scale Y Axis maximum property
        /// </summary>
        public bool AutoSetYAxisMaximum
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(this.AutoSetYAxisMaximum, value))
                {
                    // Deferred through the queue, so the chart changes inside Update once no data
                    // request or render is in flight, and a render is then requested.
                    this.signalQueue.Enqueue(new AutoSetYAxisMaximum(value));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the font size of the font used for the X and Y axis
        /// </summary>
        public int AxisFontSize
        {
            get => GetPropertyValue(12);
            set
            {
                if (SetPropertyValue(this.AxisFontSize, value))
                {
                    // Unlike most chart settings, this value goes to the chart view model at once
                    // rather than through the queue, so the chart must already exist from
                    // InitialiseModel.
                    this.HistogramChartViewModel.AxisFontSize = value;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the histogram background color.
        /// </summary>
        public override AtlasColor BackgroundColor
        {
            get
            {
                // A stored media-colour background from the older DisplayBackgroundColor value
                // takes precedence. It is removed from the model and rewritten through the
                // BackgroundColor setter, which also recomputes the foreground, so the conversion
                // happens only once.
                var temp = this.DisplayBackgroundColor;
                if (temp != default)
                {
                    this.Model.RemoveValue(nameof(this.DisplayBackgroundColor));
                    return this.BackgroundColor = temp.ToAtlasColor();
                }

                // Defaults to black when neither value has been stored.
                return GetPropertyValue(AtlasColors.Black);
            }

            set
            {
                if (SetPropertyValue(this.BackgroundColor, value))
                {
                    // The text colour follows the background: each change derives the
                    // complementary text colour, and the DisplayForegroundColor setter pushes it
                    // to the chart.
                    this.DisplayForegroundColor = value.ToMediaColor().ToComplementaryTextColor();
                }
            }
        }

        /// <summary>
        ///     Gets or sets the bins count.
        /// </summary>
        public int BinsCount
        {
            get
            {
                // The getter refreshes the binsCount field from the stored value (default 10) on
                // every read, so the field mirrors the last value read.
                this.binsCount = GetPropertyValue(10);
                return this.binsCount;
            }

            set
            {
                // Values outside 1..500 are rejected with a status-bar error and leave both the
                // stored value and the chart untouched. For example, 0 and 501 show the message,
                // while 500 passes.
                if (!this.IsValidBinCount(value))
                {
                    return;
                }

                SetPropertyValue(this.binsCount, value);
                // The update signal is enqueued on every valid set, even when the value has not
                // changed, so UpdateHistogramModel rebuilds the bin configuration and queues a
                // data refresh each time.
                this.signalQueue.Enqueue(new UpdateBinsCount(value));
            }
        }

        /// <summary>
        /// The bins to labels ratio property
        /// </summary>
        public int BinsToLabelsRatio
        {
            get => GetPropertyValue(1);
            set
            {
                if (SetPropertyValue(this.BinsToLabelsRatio, value))
                {
                    // Deferred through the queue and applied by UpdateChartViewModel, which then
                    // marks the chart for re-render.
                    this.signalQueue.Enqueue(new UpdateBinsToLabelsRatio(value));
                }
            }
        }

        /// <summary>
        ///     Gets the context menu copy to clipboard command.
        /// </summary>
        public ICommand ContextMenuCopyToClipboardCommand { get; private set; }

        /// <summary>
        ///     Gets the context menu change to cumulative mode command.
        /// </summary>
        public ICommand ContextMenuChangeToCumulativeModeCommand { get; private set; }

        /// <summary>
        ///     Gets the context menu change to spectral mode command.
        /// </summary>
        public ICommand ContextMenuChangeToSpectralModeCommand { get; private set; }

        /// <summary>
        ///     Gets the context menu cycle x axis mappings command.
        /// </summary>
        public ICommand ContextMenuCycleXAxisModesCommand { get; private set; }

        /// <summary>
        ///     Gets the context menu items for display.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> ContextMenuItems => this.GetContextMenuItemsForDisplay();

        /// <summary>
        ///     Gets the context menu set x axis mapping command.
        /// </summary>
        public ICommand ContextMenuSetXAxisMappingCommand { get; private set; }

        /// <summary>
        ///     Gets the dragdrop supported types.
        /// </summary>
        /// <value>The data types.</value>
        public Type[] DataTypes => SupportedDragDropTypes;

        /// <summary>
        ///     Gets the histogram background color.
        /// </summary>
        private Color DisplayBackgroundColor => GetPropertyValue(default(System.Windows.Media.Color));

        /// <summary>
        /// Gets the display foreground color which is the contrast shade of the BackgroundColor
        /// </summary>
        public Color DisplayForegroundColor
        {
            // Defaults to ghost white until a background has produced a contrast colour.
            get => GetPropertyColorValue(Colors.GhostWhite);

            private set
            {
                if (SetPropertyColorValue(this.DisplayForegroundColor, value))
                {
                    // The chart's text colour is updated only when the stored foreground actually
                    // changes.
                    this.HistogramChartViewModel.TextColor = value;
                }
            }
        }

        /// <summary>
        /// The histogram chart view model property
        /// </summary>
        public IHistogramChartViewModel HistogramChartViewModel
        {
            get => this.histogramChartViewModel;
            // SetProperty raises change notification, so views bound to the chart view model pick
            // up the instance created in InitialiseModel.
            private set => SetProperty(ref this.histogramChartViewModel, value);
        }

        /// <summary>
        ///     Gets or sets the type of the histogram display mode.
        /// </summary>
        public HistogramDisplayMode HistogramDisplayMode
        {
            // Spectral is the default mode, and the context menu switches between Spectral and
            // Cumulative through this property.
            get => GetPropertyValue(HistogramDisplayMode.Spectral);
            set
            {
                if (SetPropertyValue(this.HistogramDisplayMode, value))
                {
                    // The mode reaches the chart on the next update through UpdateChartViewModel.
                    this.signalQueue.Enqueue(new HistogramDisplayModeChanged(value));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the type of the histogram label formatting.
        /// </summary>
        public LabelFormat LabelFormat
        {
            get => GetPropertyValue(LabelFormat.None);
            set
            {
                if (SetPropertyValue(this.LabelFormat, value))
                {
                    // Label formatting also affects resizing, because HandleRenderSizeChanged
                    // refreshes labels only when a format other than None is set.
                    this.signalQueue.Enqueue(new LabelFormatChanged(value));
                }
            }
        }

        /// <summary>
        /// Refresh bar data on each new lap
        /// </summary>
        public bool RefreshPerLap
        {
            // Off by default. When it is on, lap rebuilds and Synced-while-Locked session states
            // queue refreshes, and ShouldReactToLapChanges may switch requests to a single lap.
            get => GetPropertyValue(false);
            set => SetPropertyValue(this.RefreshPerLap, value);
        }

        /// <summary>
        ///     Gets or sets the Show property.
        /// </summary>
        public bool Show
        {
            get => this.show;
            // Bound for visibility. It is not stored in the model, unlike most properties here.
            set => SetProperty(ref this.show, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the first and last X Axis values should be shown
        /// </summary>
        public bool ShowFirstAndLastXAxisValues
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(this.ShowFirstAndLastXAxisValues, value))
                {
                    // Deferred through the queue like the other chart-setting signals, and the
                    // last value before an update wins.
                    this.signalQueue.Enqueue(new ShowFirstAndLastXAxisValues(value));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the show parameter display properties command.
        /// </summary>
        public ICommand ShowParameterDisplayPropertiesCommand { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the percentage label on bars
        /// </summary>
        public bool ShowPercentageOnBars { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the time label.
        /// </summary>
        public bool ShowTimeOnBars { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the X Axis Label should be displayed
        /// </summary>
        public bool ShowXAxisLabel
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(this.ShowXAxisLabel, value))
                {
                    // Recomputes the label from the current primary parameter. With no parameter
                    // set controller the controller passed is null, which yields an empty label.
                    this.SetXAxisLabel(this.parameterSetController?.Primary);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the X Axis should show values
        /// </summary>
        public bool ShowXAxisValues
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(this.ShowXAxisValues, value))
                {
                    // Pushed straight to the chart, so the chart must already exist.
                    this.HistogramChartViewModel.ShowXAxisValues = value;
                }
            }
        }

        /// <summary>
        /// The show Y Axis as percentage property
        /// </summary>
        public bool ShowYAxisAsPercentage
        {
            get => GetPropertyValue(false);
            set
            {
                if (SetPropertyValue(this.ShowYAxisAsPercentage, value))
                {
                    // The percentage setting is applied to the chart on the next update, after any
                    // in-flight request or render finishes.
                    this.signalQueue.Enqueue(new ShowYAxisAsPercentage(value));
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the Y Axis label should be displayed
        /// </summary>
        public bool ShowYAxisLabel
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(this.ShowYAxisLabel, value))
                {
                    // Pushed straight to the chart, so the chart must already exist.
                    this.HistogramChartViewModel.ShowYAxisLabel = value;
                }
            }
        }

        /// <summary>
        ///     Gets the name to show in the X-Axis for parameter name and units.
        /// </summary>
        public string XAxisLabel
        {
            get => this.xAxisLabel;
            // Set by SetXAxisLabel and cleared by RequestClearRequests, and it is not stored in
            // the model.
            set => SetProperty(ref this.xAxisLabel, value);
        }

        /// <summary>
        ///     Gets or sets the x axis mapping instance name.
        /// </summary>
        public string XAxisMappingInstanceName
        {
            // Defaults to "Time". The stored name lets ReloadSavedXAxisMappingInstance restore a
            // non-time mapping once a session container is set.
            get => GetPropertyValue("Time");
            set => SetPropertyValue(value);
        }

        /// <summary>
        ///     Gets the name of the x axis mapping instance in Atlas.
        /// </summary>
        public override string XAxisMappingName => this.xAxisMappingInstance?.MappingName;

        /// <summary>
        ///     Gets or sets the Y-Axis maximum.
        /// </summary>
        public int YAxisMaximum
        {
            // Defaults to 100. The value takes effect on the chart only through a
            // dispatcher-scheduled assignment in UpdateChartViewModel.
            get => GetPropertyValue(100);
            set
            {
                if (SetPropertyValue(this.YAxisMaximum, value))
                {
                    this.signalQueue.Enqueue(new YAxisMaximumChanged(value));
                }
            }
        }

        /// <summary>
        ///     Drops the specified data.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dropTarget">The drop target.</param>
        /// <param name="removeDragSource"></param>
        /// <returns></returns>
        public bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false)
        {
            // Drops from the same display return false. Only the first dragged model is used,
            // matched by identifier against the current container's parameters, which fits the
            // one-parameter cap.
            if (data is DraggedParameters draggedParameters)
            {
                if (this.InstanceIdentifier != draggedParameters.SourceDisplayIdentifier)
                {
                    var container = draggedParameters.ParameterSetModels;
                    var parameters =
                        this.CompositeSessionContainerController.Parameters.FirstOrDefault(p => p.Identifier == container[0].Identifier);

                    this.parameterSetProvider.AddParameterSet(parameters);
                    return true;
                }
            }

            return false;
        }

        public void HandleRenderSizeChanged()
        {
            // Bar labels depend on the rendered size, so they are rebuilt on resize only when a
            // label format is shown.
            if (this.LabelFormat != LabelFormat.None)
            {
                this.HistogramChartViewModel.RefreshLabels();
            }
        }

        /// <summary>
        ///     Update function which can be enqueued to the UpdateLoop.
        /// </summary>
        /// <param name="elapsedTime">Elapsed time since last update.</param>
        public void Update(TimeSpan elapsedTime)
        {
            // Runs once per loop tick in a fixed order. Queued signals become flags and pending
            // work first, then a data request may start. While a request is in flight,
            // configuration and rendering both wait, and configuration is applied before rendering
            // so a render sees the newest bins and settings.
            this.ProcessSignalQueue();
            this.UpdateDataRequests(elapsedTime);
            this.UpdateConfiguration();
            this.RenderHistograms();
        }

        /// <summary>
        ///     Initialises the model.
        /// </summary>
        public override void InitialiseModel()
        {
            // The chart view model is built here rather than in the constructor and receives the
            // shared signal queue. Setters and handlers that touch HistogramChartViewModel
            // directly rely on this having run.
            this.HistogramChartViewModel = this.chartViewModelFactory.Create(this.viewModelFactory, this.DispatcherSchedulerProvider, this.histogramSeriesProcessor, this.seriesViewModelFactory, this.signalQueue);

            // The initial text colour is the contrast shade of the stored background.
            var textColor = this.BackgroundColor.GetContrastShade().ToMediaColor();
            this.HistogramChartViewModel.TextColor = textColor;

            // Pushes every persisted setting straight to the new chart, bypassing the queue, so
            // the chart starts in step with the stored values.
            this.SyncHistogramProperties();
            this.InitialiseCommands();
            this.SubscribeToEvents();
            // Enqueues the refresh interval, so the first Update sets targetElapsedTime before
            // data requests are throttled by it.
            this.UpdateUiThrottleRate();
            // Stores the same colour. Because the chart already has it, the setter only pushes
            // again when the stored value differs.
            this.DisplayForegroundColor = textColor;
        }

        public void SetXAxisMapping(IXAxisMappingAdapter xAxisMappingAdapter)
        {
            // Resolves the adapter into a mapping instance for the current session container.
            this.xAxisMappingAdapter = xAxisMappingAdapter;

            this.xAxisMappingInstance = this.xAxisMappingsController.GetXAxisMappingInstanceFor(this.xAxisMappingAdapter, this.CompositeSessionContainerController);

            // If the mapping instance doesn't exist, or names don't match, revert default time mapping
            if (this.xAxisMappingInstance == null || this.xAxisMappingInstance.MappingName != xAxisMappingAdapter.Name)
            {
                // The fallback only resets these two fields. The generic-mode flag, the saved
                // name, the provider and the chart keep their previous values.
                this.xAxisMappingInstance = this.defaultXAxisMappingProvider.DefaultXAxisMappingInstance;
                this.xAxisMappingAdapter = this.xAxisMappingsController.DefaultXAxisMapping;

                return;
            }

            // Any mapping whose name is not "Time" counts as generic. For example, a mapping named
            // "Time" gives false, and any other name gives true.
            this.inGenericXAxisMode = !this.xAxisMappingInstance.MappingName.Equals("Time");
            this.HistogramChartViewModel.InGenericXAxisMode = this.inGenericXAxisMode;

            // Storing the name lets ReloadSavedXAxisMappingInstance restore the mapping later.
            this.XAxisMappingInstanceName = this.xAxisMappingInstance.MappingName;
            
            // The provider learns the new instance even when the chart update below is skipped.
            this.ParameterSetProvider.SetXAxisMappingInstance(this.xAxisMappingInstance);
            var compositeSessionsController = this.CompositeSessionContainerController;
            // The chart itself is told only when the display is active, has a primary session and
            // primary parameter controllers, and owns a parameter set controller. Otherwise it
            // keeps its previous instance.
            if (!this.ShouldDisplayProcessingExecute(compositeSessionsController))
            {
                return;
            }

            var parameterController = this.ParameterSetProvider.ParameterSetControllers.FirstOrDefault();
            if (parameterController == null)
            {
                return;
            }

            this.HistogramChartViewModel.SetXAxisMappingInstance(this.xAxisMappingInstance);
        }

        public void ShowParameterProperties(bool forceShow = false)
        {
            // Nothing is selected or shown unless the display can currently process its sessions
            // and parameters.
            var compositeSessionsController = this.CompositeSessionContainerController;
            if (!this.ShouldDisplayProcessingExecute(compositeSessionsController))
            {
                return;
            }

            // Selects each non-empty parameter set and its first parameter, so the properties view
            // has a selection to show.
            foreach (var parameterSetController in this.parameterSetProvider.ParameterSetControllers)
            {
                if (parameterSetController != null && parameterSetController.ParameterControllers != null && parameterSetController.ParameterControllers.Count > 0)
                {
                    var parameterController = parameterSetController.ParameterControllers[0];
                    parameterSetController.IsSelected = true;
                    parameterController.IsSelected = true;
                }
            }

            // The view is opened at display level only on explicit request, as from
            // ShowParameterDisplayPropertiesCommand.
            if (forceShow)
            {
                this.parameterPropertiesController.ShowParameterProperties(PropertyLevel.Display, ParameterPropertiesViewName);
            }
        }
        /// <inheritdoc />
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            // Menu order: keyboard shortcut items, a separator, spectral and cumulative mode, a
            // separator, the cycle item, one checkable item per mapping, the base items, and
            // finally copy to clipboard.
            var menuItems = new List<IContextMenuItemViewModel>();
            
            menuItems.AddRange(this.GetContextMenuKeyboardShortcutsItemsForDisplay(false));
            menuItems.Add(this.contextMenuManager.CreateMenuSeparator());
            menuItems.Add(this.contextMenuManager.CreateMenuItem(
                Resources.SpectralModeName,
                string.Empty,
                false,
                this.ContextMenuChangeToSpectralModeCommand));

            menuItems.Add(this.contextMenuManager.CreateMenuItem(
                Resources.CumulativeModeName,
                string.Empty,
                false,
                this.ContextMenuChangeToCumulativeModeCommand));

            //************** axis mapping *****************

            menuItems.Add(this.contextMenuManager.CreateMenuSeparator());

            menuItems.Add(this.contextMenuManager.CreateMenuItem(
                Resources.ContextMenuCycleXAxisModes,
                Resources.ContextMenuCycleXAxisModesShortcut,
                false,
                this.ContextMenuCycleXAxisModesCommand));

            // Each mapping item passes its adapter as the command parameter and is checked when it
            // is the same adapter object currently in use.
            if (this.xAxisMappingsController.XAxisMappings.Count() > 0)
            {
                foreach (var adapter in this.xAxisMappingsController.XAxisMappings)
                {
                    var contextMenu = this.contextMenuManager.CreateMenuItem(
                        adapter.Name,
                        true,
                        this.ContextMenuSetXAxisMappingCommand,
                        adapter);

                    contextMenu.IsChecked = adapter == this.xAxisMappingAdapter;
                    menuItems.Add(contextMenu);
                }
            }

            menuItems.AddRange(base.GetContextMenuItemsForDisplay());

            // The copy item's command is enabled only while the chart model holds at least one
            // histogram.
            menuItems.Add(this.contextMenuManager.CreateMenuItem(
                Resources.ContextMenuItemCopyToClipboardTitle,
                null,
                false,
                this.ContextMenuCopyToClipboardCommand));

            return menuItems;
        }

        /// <inheritdoc />
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            // Update-loop registration follows ShouldRetrieveData, so a display that should not
            // retrieve data gets no Update calls.
            if (this.ShouldRetrieveData)
            {
                this.updateLoop.Register(this, this.Title);
            }
            else
            {
                this.updateLoop.Unregister(this);
            }

            var compositeSessionsController = this.CompositeSessionContainerController;
            // Passing false means parameters are not required here, so session events are wired
            // and a refresh is queued even before a parameter exists.
            if (!this.ShouldDisplayProcessingExecute(compositeSessionsController, false))
            {
                return;
            }

            // Reached only while ShouldRetrieveData is true, since ShouldDisplayUpdate fails
            // otherwise.
            foreach (var session in compositeSessionsController.CompositeSessions)
            {
                this.SubscribeToSessionEvents(session);
            }

            this.RequestDataRefresh();
        }

        /// <inheritdoc />
        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();

            var compositeSessionContainerController = this.CompositeSessionContainerController;

            if (compositeSessionContainerController != null)
            {
                // Paired with OnCompositeSessionContainerChanging, which removes this handler from
                // the outgoing container before the swap.
                compositeSessionContainerController.CompositeSessionEnabledChanged += this.HandleCompositeSessionEnabledChanged;
            }

            // If the new container cannot be processed, a clear is requested. RequestClearRequests
            // itself does nothing while primary parameter controllers remain.
            if (!this.ShouldDisplayProcessingExecute(compositeSessionContainerController, false))
            {
                this.RequestClearRequests();
                return;
            }

            if (compositeSessionContainerController != null)
                foreach (var session in compositeSessionContainerController.CompositeSessions)
                {
                    this.SubscribeToSessionEvents(session);
                }

            // A refresh is queued only when there is a primary parameter to request data for.
            if (this.AreParametersSetControllersAvailable())
            {
                this.RequestDataRefresh();
            }
        }

        /// <inheritdoc />
        protected override void OnCompositeSessionContainerChanging()
        {
            base.OnCompositeSessionContainerChanging();

            var compositeSessionContainerController = this.CompositeSessionContainerController;
            if (compositeSessionContainerController != null)
            {
                // Runs before the container changes, so the handler is detached from the container
                // being replaced.
                compositeSessionContainerController.CompositeSessionEnabledChanged -= this.HandleCompositeSessionEnabledChanged;
            }
        }

        /// <inheritdoc />
        protected override void OnCompositeSessionRemoving(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            base.OnCompositeSessionRemoving(compositeSessionInstanceIdentifier);

            var compositeSessionContainerController = this.CompositeSessionContainerController;
            // Looks up the session being removed in the current container, so its lap, state and
            // colour handlers can be detached.
            var session = compositeSessionContainerController?.CompositeSessions
                .FirstOrDefault(a => a.InstanceIdentifier == compositeSessionInstanceIdentifier);

            if (session != null)
            {
                this.UnsubscribeFromSessionEvents(session);
            }
        }

        protected override void OnDisposeManagedResources()
        {
            // Detaches event handlers and disposes the key handling service before the base class
            // disposes its own resources.
            this.UnsubscribeFromEvents();
            this.keyHandlingService.Dispose();
            base.OnDisposeManagedResources();
        }

        /// <inheritdoc />
        protected override void OnParameterAdded(IParameterController parameterController, IParameterSetController parameterSetController)
        {
            base.OnParameterAdded(parameterController, parameterSetController);

            // Attaches the five handlers that OnParameterRemoving detaches again. The format and
            // primary-change handlers are attached separately, in the provider's
            // ParameterControllerAdded handler.
            parameterController.SampleDataResultChanged += this.HandleParameterControllerSampleDataResultChanged;
            parameterController.ColorChanged += this.HandleParameterControllerColorChanged;
            parameterController.DisplayMinimumChanged += this.HandleParameterControllerDisplayMinimumChanged;
            parameterController.DisplayMaximumChanged += this.HandleParameterControllerDisplayMaximumChanged;
            parameterController.UnitsChanged += this.HandleParameterControllerUnitsChanged;
            this.SetXAxisLabel(parameterController);
            this.Show = true;
            // The new parameter has no samples yet, so a refresh is queued for the next tick.
            this.RequestDataRefresh();
        }

        /// <inheritdoc />
        protected override void OnParameterRemoved(Guid instanceIdentifier)
        {
            // Clears only when no primary parameter controllers remain; otherwise this is a no-op.
            this.RequestClearRequests();
        }

        /// <inheritdoc />
        protected override void OnParameterRemoving(IParameterController parameterController)
        {
            // Detaches exactly the handlers attached in OnParameterAdded.
            parameterController.SampleDataResultChanged -= this.HandleParameterControllerSampleDataResultChanged;
            parameterController.ColorChanged -= this.HandleParameterControllerColorChanged;
            parameterController.DisplayMinimumChanged -= this.HandleParameterControllerDisplayMinimumChanged;
            parameterController.DisplayMaximumChanged -= this.HandleParameterControllerDisplayMaximumChanged;
            parameterController.UnitsChanged -= this.HandleParameterControllerUnitsChanged;
        }

        /// <inheritdoc />
        protected override void OnPrimarySessionChanged()
        {
            base.OnPrimarySessionChanged();

            // Colours are recomputed after the next render, and a refresh fetches data for the new
            // primary session.
            this.updateColors = true;
            this.RequestDataRefresh();
        }

        /// <inheritdoc />
        protected override void RefreshData()
        {
            // While ShouldReactToLapChanges is true the base refresh is skipped, leaving lap and
            // state handlers to drive requests.
            if (this.ShouldReactToLapChanges())
            {
                return;
            }

            this.RequestDataRefresh();
        }

        private bool AreParametersSetControllersAvailable()
        {
            // False when the provider is missing, when it has no primary controller list, or when
            // that list is empty.
            if (this.parameterSetProvider?.AvailablePrimaryParameterControllers == null || this.parameterSetProvider.AvailablePrimaryParameterControllers.Count == 0)
            {
                return false;
            }

            return true;
        }

        private bool CanRequestData()
        {
            // A request starts only when none is in flight (empty task id), one has been asked
            // for, and no render is running. A refresh asked for during a render waits until
            // RenderHistogramsCompleted clears renderingInProgress.
            return this.dataRequestInProgressTaskId == Guid.Empty && this.dataRefreshRequired && !this.renderingInProgress;
        }

        private bool CanExecuteCopyToClipBoardCommand()
        {
            // Enables copying only when the chart model holds at least one histogram.
            return this.HistogramChartViewModel.Model.Histograms.Any();
        }

        private void CycleXAxisMappingInstance(object sender, KeyInputInfo keyInputInfo)
        {
            // Acts only when the key event names this display's chart view model. It then cycles
            // the mapping locally and broadcasts XAxisMappingChanged.
            if (this.HistogramChartViewModel.InstanceIdentifier.Equals(keyInputInfo.ViewModelId))
            {
                var nextXAxisMapping = this.xAxisMappingsController.GetNextXAxisMapping(this.xAxisMappingAdapter);
                this.SetXAxisMapping(nextXAxisMapping);
                this.SignalBus.Send(new XAxisMappingChanged());
            }
        }

        private void CycleXAxisMappingInstanceAndUpdateAllPageDisplaysToMatch(object sender, KeyInputInfo keyInputInfo)
        {
            if (this.HistogramChartViewModel.InstanceIdentifier.Equals(keyInputInfo.ViewModelId))
            {
                var nextXAxisMapping = this.xAxisMappingsController.GetNextXAxisMapping(this.xAxisMappingAdapter);
                // Does not change this display directly. It broadcasts SetXAxisMapping with this
                // display's parent identity, and HandleSetAxisMapping applies it here and on every
                // display whose parent matches.
                this.SignalBus.Send(new SetXAxisMapping(new SetXAxisMappingArgs(nextXAxisMapping, this.Display.ParentIdentity)));
            }
        }

        private void CycleXAxisMappingInstanceAndUpdateAllWorkbookDisplaysToMatch(object sender, KeyInputInfo keyInputInfo)
        {
            if (this.HistogramChartViewModel.InstanceIdentifier.Equals(keyInputInfo.ViewModelId))
            {
                var nextXAxisMapping = this.xAxisMappingsController.GetNextXAxisMapping(this.xAxisMappingAdapter);
                // No page identifier is given, so HandleSetAxisMapping on every display accepts
                // the broadcast.
                this.SignalBus.Send(new SetXAxisMapping(new SetXAxisMappingArgs(nextXAxisMapping)));
            }
        }

        private void ExecuteChangeToCumulativeModeFromContextMenu()
        {
            // Goes through the property, so the change is stored, queued and applied on the next
            // update.
            this.HistogramDisplayMode = HistogramDisplayMode.Cumulative;
        }

        private void ExecuteChangeToSpectralModeFromContextMenu()
        {
            this.HistogramDisplayMode = HistogramDisplayMode.Spectral;
        }

        private void ExecuteCycleXAxisMappingsFromContextMenu()
        {
            // Cycles from the adapter currently in use, applies the result locally and announces
            // the change.
            var nextXAxisMapping = this.xAxisMappingsController.GetNextXAxisMapping(this.xAxisMappingAdapter);
            this.SetXAxisMapping(nextXAxisMapping);
            this.SignalBus.Send(new XAxisMappingChanged());
        }

        private void ExecuteSetXAxisMappingCommandFromContextMenu(IXAxisMappingAdapter newXAxisMapping)
        {
            // Applies the chosen adapter from the menu item, then announces the change on the
            // signal bus.
            this.SetXAxisMapping(newXAxisMapping);
            this.SignalBus.Send(new XAxisMappingChanged());
        }

        private void ExecuteShowParameterDisplayPropertiesCommand()
        {
            // Forces the properties view to open after the first parameter is selected.
            this.ShowParameterProperties(true);
        }

        private void ExecuteCopyToClipboardFromContextMenu()
        {
            // Only histograms whose parameter belongs to an enabled composite session are
            // exported. With session A enabled and session B disabled, B's histogram is left out.
            // Mode and bin count are passed along with them.
            var enabledSessionKeys = this.CompositeSessions.Where(c => c.Enabled).Select(c => c.Key);
            var histogramValuesToExport = this.HistogramChartViewModel.Model.Histograms.Values
                .Where(h => enabledSessionKeys.Contains(h.ParameterController.CompositeSessionKey))
                .ToList();
            
            this.histogramCopyToClipboardService.Copy(
                histogramValuesToExport,
                this.HistogramDisplayMode,
                this.parameterSetController?.FirstAvailableParameterController,
                this.BinsCount);
        }
        
        /// <summary>
        /// Event handler for when the Composite session changes
        /// </summary>
        private void HandleCompositeSessionContainerControllerSet(object sender, EventArgs e)
        {
            // Once a container is set, a saved non-time mapping can be resolved against it.
            if (this.CompositeSessionContainerController != null)
            {
                this.ReloadSavedXAxisMappingInstance();
            }
        }

        /// <summary>
        /// Event handler for any color change of a composite session.
        /// </summary>
        private void HandleCompositeSessionControllerColorChanged(object sender, ColorChangedEventArgs e)
        {
            // A session colour change only takes effect through a render, after which UpdateColors
            // queues the new series colours.
            this.updateColors = true;
            this.renderingRequired = true;
        }

        /// <summary>
        /// Event handler for when each lap control is rebuilt.
        /// </summary>
        private void HandleCompositeSessionControllerLapsRebuilt(object sender, EventArgs e)
        {
            var compositeSessionContainerController = this.CompositeSessionContainerController;
            // Ignored unless this display can currently process its container, sessions and
            // parameters.
            if (!this.ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }

            if (sender is not ICompositeSessionController session)
            {
                return;
            }

            // Lap rebuilds trigger a refresh only in per-lap mode.
            if (this.RefreshPerLap)
            {
                this.RequestDataRefresh();
            }
        }

        /// <summary>
        ///     Event handler for when each composite session changes state.
        /// </summary>
        private void HandleCompositeSessionControllerStateChanged(object sender, SessionStateChangedEventArgs sessionStateChangedEventArgs)
        {
            if (this.RefreshPerLap)
            {
                // In per-lap mode, a session reaching Synced while the panner is Locked queues a
                // refresh.
                var state = this.CompositeSessionContainerController.PannerState();
                if (sessionStateChangedEventArgs.NewState == SessionState.Synced && state == PanningState.Locked)
                {
                    this.RequestDataRefresh();
                }
            }
        }
        /// <summary>
        ///     Event handler for when each composite session gets dis/enabled.
        /// </summary>
        private void HandleCompositeSessionEnabledChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            // Finds the parameter that belongs to the toggled session by its key, then queues an
            // enable or disable request and a refresh. Sessions without a matching parameter are
            // ignored.
            var parameter = ParameterSetProvider.AvailableParameterControllers.FirstOrDefault(p => p.CompositeSessionKey == e.CompositeSessionController.Key);
            if (parameter is not null)
            {
                this.signalQueue.Enqueue(new EnableHistogramRequested(parameter.InstanceIdentifier, e.CompositeSessionController.Enabled));
                this.RequestDataRefresh();
            }
        }

        private void HandleParameterControllerColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
        {
            // With more than one composite session the histograms are coloured by session, so
            // parameter colour changes are ignored. With one session, or with no container, the
            // new colour is queued.
            if (this.CompositeSessionContainerController != null && this.CompositeSessionContainerController.CompositeSessions.Count > 1)
            {
                return;
            }

            this.signalQueue.Enqueue(new SeriesColorChanged(e.Identifier, e.NewValue.ToSolidColorBrush()));
        }

        private void HandleParameterControllerDisplayMaximumChanged(object sender, ValueChangedEventArgs<double> e)
        {
            // Either bound changing recomputes the chart's display range from the sending
            // controller.
            this.HistogramChartViewModel.SetDisplayRange(sender as IParameterController);
        }

        private void HandleParameterControllerDisplayMinimumChanged(object sender, ValueChangedEventArgs<double> e)
        {
            this.HistogramChartViewModel.SetDisplayRange(sender as IParameterController);
        }

        private void HandleParameterControllerFormatStringChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // Format strings affect labels only, so a render is enough and no new data is
            // requested.
            this.renderingRequired = true;
        }

        private void HandleParameterControllerIsPrimaryChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            // Only a parameter becoming primary is forwarded. Losing primary status is ignored.
            if (e.NewValue)
            {
                this.HistogramChartViewModel.SetPrimaryParameterController((IParameterController)sender);
            }
        }

        private void HandleParameterControllerSampleDataResultChanged(object sender, EventArgs e)
        {
            var parameterController = sender as IParameterController;
            ISampleDataResult sampleDataResult = null;

            try
            {
                // The result stays locked while the chart reads it and is unlocked in the finally
                // block even if RefreshHistogram throws. A null sender yields a null result and
                // nothing to unlock.
                sampleDataResult = parameterController?.GetSampleDataResultLocked();
                
                var compositeSession = this.CompositeSessions.FirstOrDefault(cs => cs.Key == parameterController?.CompositeSessionKey);
                this.HistogramChartViewModel.RefreshHistogram(parameterController, sampleDataResult, compositeSession);
            }
            finally
            {
                sampleDataResult?.Unlock();
            }
        }

        private void HandleParameterControllerUnitsChanged(object sender, ValueChangedEventArgs<string> e)
        {
            this.SetXAxisLabel((IParameterController)sender);
        }

        private void HandleParameterSetControllerRefreshSampleDataCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Completion is queued rather than handled here. ProcessSignal then clears the
            // in-flight task id and marks the chart for rendering.
            this.signalQueue.Enqueue(new DataRefreshCompleted((Guid)e.UserState));
        }

        private void HandleParameterSetProviderAllParametersSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            // Once every set has synced to the session, a render is forced on the dispatcher with
            // the bin-width flag true. This runs outside the update loop, so renderingInProgress
            // is not touched.
            Scheduler.Schedule(
                this.DispatcherSchedulerProvider.Dispatcher,
                () =>
                    {
                        this.HistogramChartViewModel.RenderHistograms(true);
                    });
        }

        private void HandleParameterSetProviderParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            // Format and primary-change handlers are attached here and detached in the matching
            // removal handler.
            e.Parameter.FormatStringChanged += this.HandleParameterControllerFormatStringChanged;
            e.Parameter.IsPrimaryChanged += this.HandleParameterControllerIsPrimaryChanged;

            if (e.Parameter.IsPrimary)
            {
                this.HistogramChartViewModel.SetPrimaryParameterController(e.Parameter);
            }

            var session = this.CompositeSessions.FirstOrDefault(s => s.Key == e.Parameter.CompositeSessionKey);
            // A disabled session's parameter gets a disable request queued before its creation
            // request. UpdateHistogramModel applies creations before enable requests, so the
            // histogram exists by the time the disable reaches it.
            if (session is not null && !session.Enabled)
            {
                this.signalQueue.Enqueue(new EnableHistogramRequested(e.Parameter.InstanceIdentifier, false));
            }

            this.signalQueue.Enqueue(new UpdateColorsRequested());
            // The creation request captures the mapping instance current at this moment.
            this.signalQueue.Enqueue(new CreateHistogramRequested(e.Parameter, this.xAxisMappingInstance));
        }

        private void HandleParameterSetProviderParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            // Detaches the handlers attached when the parameter was added, then queues a colour
            // update and the histogram's removal.
            e.Parameter.FormatStringChanged -= this.HandleParameterControllerFormatStringChanged;
            e.Parameter.IsPrimaryChanged -= this.HandleParameterControllerIsPrimaryChanged;

            this.signalQueue.Enqueue(new UpdateColorsRequested());
            this.signalQueue.Enqueue(new RemoveHistogramRequested(e.Parameter.InstanceIdentifier));
        }

        private void HandleParameterSetProviderParameterSetControllerAdded(object sender, ParameterSetControllerEventArgs e)
        {
            // Keeps the most recently added set controller for labels, colours and copying, and
            // listens for its refresh completion.
            this.parameterSetController = e.ParameterSetController;
            e.ParameterSetController.RefreshSampleDataCompleted += this.HandleParameterSetControllerRefreshSampleDataCompleted;
        }

        private void HandleParameterSetProviderParameterSetControllerRemoved(object sender, ParameterSetControllerEventArgs e)
        {
            // Clears the tracked set controller and stops listening for its refresh completion.
            this.parameterSetController = null;
            e.ParameterSetController.RefreshSampleDataCompleted -= this.HandleParameterSetControllerRefreshSampleDataCompleted;
        }

        /// <summary>
        ///     Event handler for when a composite session is loaded.
        /// </summary>
        private void HandleSessionServiceCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            // Reacts only to sessions loaded into the container this display is processing.
            if (this.ShouldDisplayUpdate(e.CompositeSessionContainerController.InstanceIdentifier))
            {
                this.SubscribeToSessionEvents(e.CompositeSessionController);
                this.RequestDataRefresh();
            }
        }

        /// <summary>
        ///     Event handler for when a composite session is unloaded.
        /// </summary>
        private void HandleSessionServiceCompositeSessionUnLoaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            // Unloads in other containers are ignored, and so are unloads while the display is
            // inactive.
            if (!this.IsCurrentlySelectedContainerInstance(e.CompositeSessionContainerInstanceIdentifier))
            {
                return;
            }

            if (!this.ShouldDisplayUpdate(e.CompositeSessionContainerInstanceIdentifier))
            {
                return;
            }

            var session = this.CompositeSessionContainerController.CompositeSessions
                .FirstOrDefault(a => a.InstanceIdentifier == e.CompositeSessionInstanceIdentifier);

            if (session != null)
            {
                this.UnsubscribeFromSessionEvents(session);
            }

            // With no primary session left the display is cleared if no parameters remain;
            // otherwise the remaining sessions are refreshed.
            if (!IsPrimaryCompositeSessionAvailable(this.CompositeSessionContainerController))
            {
                this.RequestClearRequests();
            }
            else
            {
                this.RequestDataRefresh();
            }
        }

        private void HandleSetAxisMapping(SetXAxisMapping payload)
        {
            var mapping = payload.Data.XAxisMappingAdapter;
            var pageIdentifier = payload.Data.PageIdentifier;

            // Accepts broadcasts with no page identifier, or with one equal to this display's
            // parent. An adapter already in use is ignored.
            if (pageIdentifier == null || pageIdentifier.Equals(this.Display.ParentIdentity))
            {
                if (this.xAxisMappingAdapter != mapping)
                {
                    // The change runs on the task pool scheduler and then rebroadcasts
                    // XAxisMappingChanged.
                    Scheduler.Schedule(
                        this.DispatcherSchedulerProvider.TaskPool,
                        () =>
                            {
                                this.SetXAxisMapping(mapping);
                                this.SignalBus.Send(new XAxisMappingChanged());
                            });
                }
            }
        }

        private void InitialiseCommands()
        {
            // Commands are created with the chart, so menus built before InitialiseModel have no
            // commands to bind.
            this.ContextMenuChangeToSpectralModeCommand
                = new DelegateCommand(this.ExecuteChangeToSpectralModeFromContextMenu);
            this.ContextMenuChangeToCumulativeModeCommand
                = new DelegateCommand(this.ExecuteChangeToCumulativeModeFromContextMenu);
            this.ContextMenuCycleXAxisModesCommand
                = new DelegateCommand(this.ExecuteCycleXAxisMappingsFromContextMenu);
            this.ContextMenuSetXAxisMappingCommand
                = new DelegateCommand<IXAxisMappingAdapter>(
                    this.ExecuteSetXAxisMappingCommandFromContextMenu);
            this.ShowParameterDisplayPropertiesCommand
                = new DelegateCommand(this.ExecuteShowParameterDisplayPropertiesCommand);
            // The copy command's CanExecute uses CanExecuteCopyToClipBoardCommand, which requires
            // at least one histogram.
            this.ContextMenuCopyToClipboardCommand
                = new DelegateCommand(this.ExecuteCopyToClipboardFromContextMenu, this.CanExecuteCopyToClipBoardCommand);
        }

        /// <summary>
        ///     Determines whether [is currently selected container instance] [the specified identifier].
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>
        ///     <c>true</c> if [is currently selected container instance] [the specified identifier]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCurrentlySelectedContainerInstance(CompositeSessionContainerIdentifier identifier)
        {
            // False when there is no container, or when the identifier belongs to a different
            // container.
            return this.CompositeSessionContainerController != null
                   && this.CompositeSessionContainerController.InstanceIdentifier == identifier;
        }

        private static bool IsPrimaryCompositeSessionAvailable(ICompositeSessionContainerController compositeSessionContainerController)
        {
            // True only when a container exists and has a primary composite session.
            return compositeSessionContainerController?.PrimaryCompositeSession != null;
        }

        private bool IsValidBinCount(int value)
        {
            // For example, with the bounds 1 and 500, the status message reads out both numbers
            // when a value such as 0 or 600 arrives.
            if (value < BinCountMin || value > BinCountMax)
            {
                this.SignalBus.SendStatusMessage(
                    string.Format(Resources.StatusBarMessageBinCountOutOfRange, BinCountMin, BinCountMax),
                    Api.Status.StatusMessageState.Error);

                return false;
            }

            return true;
        }

        private void ProcessSignal(ISignal signal)
        {
            // Signals fall into three groups. Some only set flags at once (refresh, completions,
            // colour updates). Others fill last-of-kind fields, where a newer signal replaces an
            // older unprocessed one. The rest go into lists that keep every create, remove and
            // enable request.
            var type = signal.SignalId;

            if (type == SignalIds.UpdateFrequencyHertzChangedId)
            {
                var s = (UpdateFrequencyHertzChanged)signal; 
                this.SetUpdateFrequencyHertz(s.Data);
            }
            else if (type == SignalIds.RequestDataRefreshId)
            {
                // Only marks the need. UpdateParameterSamples issues the actual request once
                // CanRequestData allows it.
                this.dataRefreshRequired = true;
            }
            else if (type == SignalIds.DataRefreshCompletedId)
            {
                // Completion clears the in-flight id and asks for a render of the new data.
                this.dataRequestInProgressTaskId = Guid.Empty;
                this.renderingRequired = true;
            }
            else if (type == SignalIds.ClearRequestsId)
            {
                this.lastClearRequests = (ClearRequests)signal;
            }
            else if (type == SignalIds.RenderHistogramsCompletedId)
            {
                // Render completion also clears binWidthChanged, so the next render without bin
                // changes passes false.
                this.renderingInProgress = false;
                this.binWidthChanged = false;
            }
            else if (type == SignalIds.UpdateDisplayRangeId)
            {
                this.lastUpdateDisplayRangeSignal = (UpdateDisplayRange)signal;
            }
            else if (type == SignalIds.UpdateGenericXAxisAdapterId)
            {
                this.lastUpdateXAxisMappingInstanceSignal = (UpdateXAxisMappingInstance)signal;
            }
            else if (type == SignalIds.UpdateBinsCountId)
            {
                this.lastUpdateBinsCountSignal = (UpdateBinsCount)signal;
            }
            else if (type == SignalIds.SeriesColorChangedId)
            {
                var s = (SeriesColorChanged)signal;
                // Series colour signals are the only kind applied to the chart immediately during
                // draining.
                this.HistogramChartViewModel.RenderSeriesColor(s.Identifier, s.Brush);
            }
            else if (type == SignalIds.AutoSetYAxisMaximumId)
            {
                this.lastAutoSetYAxisMaximum = (AutoSetYAxisMaximum)signal;
            }
            else if (type == SignalIds.HistogramDisplayModeChangedId)
            {
                this.lastHistogramDisplayModeChanged = (HistogramDisplayModeChanged)signal;
            }
            else if (type == SignalIds.ShowYAxisAsPercentageId)
            {
                this.lastShowYAxisAsPercentage = (ShowYAxisAsPercentage)signal;
            }
            else if (type == SignalIds.ShowFirstAndLastXAxisValuesId)
            {
                this.lastShowFirstAndLastXAxisValuesId = (ShowFirstAndLastXAxisValues)signal;
            }
            else if (type == SignalIds.UpdateBinsToLabelsRatioId)
            {
                this.lastUpdateBinsToLabelsRatio = (UpdateBinsToLabelsRatio)signal;
            }
            else if (type == SignalIds.YAxisMaximumChangedId)
            {
                this.lastYAxisMaximumChanged = (YAxisMaximumChanged)signal;
            }
            else if (type == SignalIds.LabelFormatChangedId)
            {
                this.lastLabelFormatChanged = (LabelFormatChanged)signal;
            }
            else if (type == SignalIds.CreateHistogramRequestedId)
            {
                this.pendingHistogramCreationRequests.Add((CreateHistogramRequested)signal);
            }
            else if (type == SignalIds.RemoveHistogramRequestedId)
            {
                this.pendingHistogramRemoveRequests.Add((RemoveHistogramRequested)signal);
            }
            else if (type == SignalIds.UpdateColorsRequestedId)
            {
                this.updateColors = true;
            }
            else if (type == SignalIds.EnableHistogramRequestedId)
            {
                this.pendingHistogramEnableRequests.Add((EnableHistogramRequested)signal);
            }
        }

        private void ProcessSignalQueue()
        {
            int count;
            do
            {
                // Drains in chunks of 16, and a full chunk means more may be waiting, so it loops.
                // With 20 queued signals, the first call returns 16 and loops again, and the
                // second returns 4 and stops.
                count = this.signalQueue.Dequeue(this.newSignals, NewSignalsCount);

                for (var i = 0; i < count; i++)
                {
                    this.ProcessSignal(this.newSignals[i]);
                }
            }
            while (count == NewSignalsCount);
        }

        private void RegisterApplicationHotKeys()
        {
            // All three handlers check that the key event targets this display's chart before
            // acting.
            this.keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.CycleXAxisMappingInstance,
                this.CycleXAxisMappingInstance, false);

            this.keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.SetXAxisMappingInstanceAllDisplays,
                this.CycleXAxisMappingInstanceAndUpdateAllWorkbookDisplaysToMatch, false);

            this.keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.SetXAxisMappingInstancePageDisplays,
                this.CycleXAxisMappingInstanceAndUpdateAllPageDisplaysToMatch, false);
        }

        /// <summary>
        ///     Reloads the saved X axis mapping instance.
        /// </summary>
        private void ReloadSavedXAxisMappingInstance()
        {
            // "Time" is the default and needs no restore. Otherwise the first mapping with the
            // saved name is applied, and a name with no match leaves the current mapping in place.
            var xAxisMappingInstanceName = this.XAxisMappingInstanceName;
            if (xAxisMappingInstanceName == "Time")
            {
                return;
            }

            foreach (var mapping in this.xAxisMappingsController.XAxisMappings)
            {
                if (mapping.Name == xAxisMappingInstanceName)
                {
                    this.SetXAxisMapping(mapping);
                    return;
                }
            }
        }

        private void RenderHistograms()
        {
            // Renders only when asked to and when neither a render nor a data request is running.
            // The flags flip before the call, so no second render starts before
            // RenderHistogramsCompleted arrives.
            if (!this.renderingRequired || this.renderingInProgress || this.dataRequestInProgressTaskId != Guid.Empty)
            {
                return;
            }

            this.renderingRequired = false;
            this.renderingInProgress = true;
            this.HistogramChartViewModel.RenderHistograms(this.binWidthChanged);

            // Colours are recomputed after the render call. The resulting SeriesColorChanged
            // signals are applied on the next tick.
            if (this.updateColors)
            {
                this.updateColors = false;
                this.UpdateColors();
            }
        }

        private void RequestClearRequests()
        {
            // Clearing happens only when no primary parameter controllers remain; otherwise this
            // is a no-op.
            if (this.AreParametersSetControllersAvailable())
            {
                return;
            }

            // Visibility and label change now, while the chart itself is cleared later in
            // UpdateConfiguration.
            this.Show = false;
            this.XAxisLabel = string.Empty;
            this.signalQueue.Enqueue(new ClearRequests());
        }

        private void RequestDataRefresh()
        {
            // Reuses the shared signal instance, because the handler only sets a flag.
            this.signalQueue.Enqueue(this.requestDataRefreshSignal);
        }

        private void ResetFlags()
        {
            // Leaves the last-of-kind fields and pending lists alone, so configuration queued
            // before a clear survives it.
            this.renderingInProgress = false;
            this.renderingRequired = false;
            this.dataRefreshRequired = false;
            this.dataRequestInProgressTaskId = Guid.Empty;
        }

        private void SetUpdateFrequencyHertz(TimeSpan value)
        {
            // A new interval restarts the accumulated time, while the same value leaves it
            // running.
            if (this.targetElapsedTime != value)
            {
                this.targetElapsedTime = value;
                this.timeSinceLastUpdate = TimeSpan.Zero;
            }
        }

        private void SetXAxisLabel(IParameterController parameterController)
        {
            // The label is empty when it is hidden or there is no parameter.
            if (parameterController == null || !this.ShowXAxisLabel)
            {
                this.XAxisLabel = string.Empty;
                return;
            }

            // The name is followed by the units in parentheses, so a name of Speed with units km/h
            // gives "Speed (km/h)". Empty units give only the name.
            this.XAxisLabel = parameterController.Units == string.Empty
                ? parameterController.Name
                : parameterController.Name + " (" + parameterController.Units + ")";
        }

        private bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController, bool checkAvailableParameters = true)
        {
            // Checks run in order: container present, display active for it, primary session
            // present, and, unless skipped, primary parameter controllers available.
            if (compositeSessionContainerController == null)
            {
                return false;
            }

            if (!this.ShouldDisplayUpdate(compositeSessionContainerController.InstanceIdentifier))
            {
                return false;
            }

            if (!IsPrimaryCompositeSessionAvailable(compositeSessionContainerController))
            {
                return false;
            }

            if (checkAvailableParameters && !this.AreParametersSetControllersAvailable())
            {
                return false;
            }

            return true;
        }

        private bool ShouldDisplayUpdate(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            // False before InitialiseModel creates the chart, after disposal, while data retrieval
            // is off, or for a different container.
            if (this.histogramChartViewModel == null
                || this.IsDisposed
                || !this.ShouldRetrieveData
                || this.CompositeSessionContainerController?.InstanceIdentifier != compositeSessionContainerIdentifier)
            {
                return false;
            }

            return true;
        }

        private bool ShouldReactToLapChanges()
        {
            var compositeSessionContainerController = this.CompositeSessionContainerController;
            if (compositeSessionContainerController == null)
            {
                return false;
            }

            // Returns true only with RefreshPerLap on, the primary session Invalidated and the
            // panner NotLapAligned. Every other combination returns false, including a missing
            // primary session.
            var primarySessionState = compositeSessionContainerController.PrimaryCompositeSession?.State;
            var currentPannerState = compositeSessionContainerController.PannerState();

            if (this.RefreshPerLap)
            {
                if (primarySessionState == SessionState.Invalidated)
                {
                    return currentPannerState == PanningState.NotLapAligned;
                }

                if (primarySessionState == SessionState.Synced)
                {
                    return currentPannerState == PanningState.Locked
                           && false;
                }
            }

            return false;
        }

        private void SubscribeToEvents()
        {
            // Skipped after disposal, so a late initialisation does not attach handlers to shared
            // services.
            if (!this.IsDisposed)
            {
                this.sessionService.CompositeSessionLoaded += this.HandleSessionServiceCompositeSessionLoaded;
                this.sessionService.CompositeSessionUnloaded += this.HandleSessionServiceCompositeSessionUnLoaded;
                this.ParameterSetProvider.ParameterControllerAdded += this.HandleParameterSetProviderParameterControllerAdded;
                this.ParameterSetProvider.ParameterControllerRemoved += this.HandleParameterSetProviderParameterControllerRemoved;
                this.ParameterSetProvider.ParameterSetControllerAdded += this.HandleParameterSetProviderParameterSetControllerAdded;
                this.ParameterSetProvider.ParameterSetControllerRemoved += this.HandleParameterSetProviderParameterSetControllerRemoved;
                this.ParameterSetProvider.AllParameterSetControllersSyncedToSession += HandleParameterSetProviderAllParametersSyncedToSession;
                this.CompositeSessionContainerControllerSet += this.HandleCompositeSessionContainerControllerSet;
            }
        }

        private void SubscribeToSessionEvents(ICompositeSessionController compositeSession)
        {
            // Detached again by UnsubscribeFromSessionEvents when a session is removed or
            // unloaded.
            compositeSession.LapsRebuilt += this.HandleCompositeSessionControllerLapsRebuilt;
            compositeSession.StateChanged += this.HandleCompositeSessionControllerStateChanged;
            compositeSession.ColorPropertyChanged += this.HandleCompositeSessionControllerColorChanged;
        }

        private void SubscribeToSignals()
        {
            // The subscription is tied to Disposables and ends when the base class disposes it.
            this.Disposables.AddSubscription<SetXAxisMapping>(this.SignalBus, this.HandleSetAxisMapping);
        }

        private void SyncHistogramProperties()
        {
            // Copies persisted settings straight to the chart at initialisation, bypassing the
            // queue.
            this.HistogramChartViewModel.BinsCount = this.BinsCount;
            this.HistogramChartViewModel.LabelFormat = this.LabelFormat;
            this.HistogramChartViewModel.Mode = this.HistogramDisplayMode;
            this.HistogramChartViewModel.ShowYAxisAsPercentage = this.ShowYAxisAsPercentage;
            this.HistogramChartViewModel.YAxisMaximum = this.YAxisMaximum;
            this.HistogramChartViewModel.AutoSetYAxisMaximum = this.AutoSetYAxisMaximum;
            this.HistogramChartViewModel.ShowYAxisLabel = this.ShowYAxisLabel;
            this.HistogramChartViewModel.ShowXAxisValues = this.ShowXAxisValues;
            this.HistogramChartViewModel.ShowFirstAndLastXAxisValues = this.ShowFirstAndLastXAxisValues;
            this.HistogramChartViewModel.AxisFontSize = this.AxisFontSize;
            this.HistogramChartViewModel.BinsToLabelsRatio = this.BinsToLabelsRatio;
        }

        private void UnsubscribeFromEvents()
        {
            // Mirrors SubscribeToEvents, plus the enabled-changed handler attached to the current
            // container.
            this.sessionService.CompositeSessionLoaded -= this.HandleSessionServiceCompositeSessionLoaded;
            this.sessionService.CompositeSessionUnloaded -= this.HandleSessionServiceCompositeSessionUnLoaded;
            this.ParameterSetProvider.ParameterControllerAdded -= this.HandleParameterSetProviderParameterControllerAdded;
            this.ParameterSetProvider.ParameterControllerRemoved -= this.HandleParameterSetProviderParameterControllerRemoved;
            this.ParameterSetProvider.ParameterSetControllerAdded -= this.HandleParameterSetProviderParameterSetControllerAdded;
            this.ParameterSetProvider.ParameterSetControllerRemoved -= this.HandleParameterSetProviderParameterSetControllerRemoved;
            this.ParameterSetProvider.AllParameterSetControllersSyncedToSession -= this.HandleParameterSetProviderAllParametersSyncedToSession;
            this.CompositeSessionContainerControllerSet -= this.HandleCompositeSessionContainerControllerSet;
            if (this.CompositeSessionContainerController != null)
            {
                this.CompositeSessionContainerController.CompositeSessionEnabledChanged -= this.HandleCompositeSessionEnabledChanged;
            }
        }

        private void UnsubscribeFromSessionEvents(ICompositeSessionController compositeSession)
        {
            compositeSession.LapsRebuilt -= this.HandleCompositeSessionControllerLapsRebuilt;
            compositeSession.StateChanged -= this.HandleCompositeSessionControllerStateChanged;
            compositeSession.ColorPropertyChanged -= this.HandleCompositeSessionControllerColorChanged;
        }

        private void UpdateChartViewModel()
        {
            // Nothing is applied, and no render is requested, unless at least one chart-setting
            // signal has arrived since the last update.
            if (this.lastAutoSetYAxisMaximum == null
                && this.lastHistogramDisplayModeChanged == null
                && this.lastShowFirstAndLastXAxisValuesId == null
                && this.lastShowYAxisAsPercentage == null
                && this.lastYAxisMaximumChanged == null
                && this.lastLabelFormatChanged == null
                && this.lastUpdateBinsToLabelsRatio == null)
            {
                return;
            }

            if (this.lastAutoSetYAxisMaximum != null)
            {
                this.HistogramChartViewModel.AutoSetYAxisMaximum = this.lastAutoSetYAxisMaximum.YAxisMaximumEnabled;
            }

            if (this.lastShowFirstAndLastXAxisValuesId != null)
            {
                this.HistogramChartViewModel.ShowFirstAndLastXAxisValues = this.lastShowFirstAndLastXAxisValuesId.ShowFirstAndLast;
            }

            if (this.lastShowYAxisAsPercentage != null)
            {
                this.HistogramChartViewModel.ShowYAxisAsPercentage = this.lastShowYAxisAsPercentage.ShowPercentage;
            }

            if (this.lastYAxisMaximumChanged != null)
            {
                // The value is copied into a local first, because the field is reset to null below
                // before the dispatcher runs the action.
                var yAxisMaximum = this.lastYAxisMaximumChanged.YAxisMaximum;
                Scheduler.Schedule(
                    this.DispatcherSchedulerProvider.Dispatcher,
                    () =>
                        {
                            this.HistogramChartViewModel.YAxisMaximum = yAxisMaximum;
                        });
            }

            if (this.lastHistogramDisplayModeChanged != null)
            {
                this.HistogramChartViewModel.Mode = this.lastHistogramDisplayModeChanged.Mode;
            }

            if (this.lastLabelFormatChanged != null)
            {
                this.HistogramChartViewModel.LabelFormat = this.lastLabelFormatChanged.LabelFormat;
            }

            if (this.lastUpdateBinsToLabelsRatio != null)
            {
                this.HistogramChartViewModel.BinsToLabelsRatio = this.lastUpdateBinsToLabelsRatio.Ratio;
            }

            this.lastAutoSetYAxisMaximum = null;
            this.lastYAxisMaximumChanged = null;
            this.lastShowFirstAndLastXAxisValuesId = null;
            this.lastShowYAxisAsPercentage = null;
            this.lastHistogramDisplayModeChanged = null;
            this.lastLabelFormatChanged = null;
            this.lastUpdateBinsToLabelsRatio = null;
            // Applying any setting marks the chart for re-render on this same tick.
            this.renderingRequired = true;
        }

        /// <summary>
        ///     Updates the colors.
        /// </summary>
        private void UpdateColors()
        {
            // Nothing is done before a parameter set controller has been added.
            if (this.parameterSetController == null)
            {
                return;
            }

            // With more than one parameter controller each series takes its session's colour; with
            // one, the parameter's own colour. Both paths queue SeriesColorChanged signals.
            if (this.parameterSetController.ParameterControllers.Count > 1)
            {
                // Compare session mode
                foreach (var paramterController in this.parameterSetController.ParameterControllers)
                {
                    var session = this.CompositeSessionContainerController.CompositeSessions.FirstOrDefault(s => s.Key == paramterController.CompositeSessionKey);
                    if (session is not null)
                    {
                        this.signalQueue.Enqueue(new SeriesColorChanged(paramterController.InstanceIdentifier, session.Color.ToSolidColorBrush()));
                    }
                }
            }
            else
            {
                // Plot single session
                var parameterController = this.parameterSetController.ParameterControllers.FirstOrDefault();
                if (parameterController is null)
                {
                    return;
                }

                this.signalQueue.Enqueue(new SeriesColorChanged(parameterController.InstanceIdentifier, parameterController.Color.ToSolidColorBrush()));
            }
        }

        private void UpdateConfiguration()
        {
            // Configuration waits while a request or render is in flight, so neither sees the
            // model change underneath it.
            if (this.dataRequestInProgressTaskId != Guid.Empty || this.renderingInProgress)
            {
                return;
            }

            // A pending clear wins for this tick: the chart is cleared, flags are reset and other
            // pending configuration waits for a later update.
            if (this.lastClearRequests != null)
            {
                this.HistogramChartViewModel?.ClearDisplay();
                this.ResetFlags();
                this.lastClearRequests = null;
                return;
            }

            // Model changes come first because they can queue a data refresh, and chart settings
            // then request a render.
            this.UpdateHistogramModel();
            this.UpdateChartViewModel();
        }

        private void UpdateDataRequests(TimeSpan elapsedTime)
        {
            // With a 40 ms target and 90 ms accumulated, two attempts are made and 10 ms carry
            // over. Only the first can start a request, since the second finds one in flight.
            this.timeSinceLastUpdate += elapsedTime;
            while (this.timeSinceLastUpdate >= this.targetElapsedTime)
            {
                this.UpdateParameterSamples();
                this.timeSinceLastUpdate -= this.targetElapsedTime;
            }
        }

        private void UpdateHistogramModel()
        {
            // Returns early when there is no bin, range or mapping signal and no pending create,
            // remove or enable request.
            if (this.lastUpdateBinsCountSignal == null
                && this.lastUpdateDisplayRangeSignal == null
                && this.lastUpdateXAxisMappingInstanceSignal == null
                && !this.pendingHistogramCreationRequests.Any()
                && !this.pendingHistogramRemoveRequests.Any()
                && !this.pendingHistogramEnableRequests.Any())
            {
                return;
            }

            foreach (var pendingHistogramCreation in this.pendingHistogramCreationRequests)
            {
                Color histogramColor;
                // With several sessions a new histogram takes its session's colour, and with one
                // session it takes the parameter's colour.
                if (this.CompositeSessionContainerController.CompositeSessions.Count > 1)
                {
                    var session = this.CompositeSessionContainerController.CompositeSessions.FirstOrDefault(s => s.Key == pendingHistogramCreation.ParameterController.CompositeSessionKey);
                    if (session == null)
                    {
                        return;
                    }

                    histogramColor = session.Color.ToMediaColor();
                }
                else
                {
                    histogramColor = pendingHistogramCreation.ParameterController.Color.ToMediaColor();
                }

                this.HistogramChartViewModel.CreateHistogram(pendingHistogramCreation.ParameterController, pendingHistogramCreation.XAxisMappingInstance, histogramColor);
            }

            // Removals run after creations and before enable changes.
            foreach (var pendingHistrogramRemove in this.pendingHistogramRemoveRequests)
            {
                this.HistogramChartViewModel.RemoveHistogram(pendingHistrogramRemove.InstanceIdentifier);
            }

            foreach (var pendingHistrogramDisable in this.pendingHistogramEnableRequests)
            {
                this.HistogramChartViewModel.EnableHistogram(pendingHistrogramDisable.InstanceIdentifier, pendingHistrogramDisable.Enabled);
            }

            // Bin count, display range and every create, remove or enable request mark the bin
            // width as changed. A mapping-only change leaves the flag false.
            this.binWidthChanged = this.lastUpdateBinsCountSignal != null
                                   || this.lastUpdateDisplayRangeSignal != null
                                   || this.pendingHistogramCreationRequests.Any()
                                   || this.pendingHistogramRemoveRequests.Any()
                                   || this.pendingHistogramEnableRequests.Any();

            // Missing values fall back to the current ones. A bins signal of 20 alone gives
            // UpdateBinConfiguration(20, current DisplayMinX, current DisplayMaxX, null).
            var binsCountConfig = this.lastUpdateBinsCountSignal?.BinsCount ?? this.BinsCount;
            var displayMinimum = this.lastUpdateDisplayRangeSignal?.DisplayMinimum ?? this.HistogramChartViewModel.Model.DisplayMinX;
            var displayMaximum = this.lastUpdateDisplayRangeSignal?.DisplayMaximum ?? this.HistogramChartViewModel.Model.DisplayMaxX;
            var xAxisMappingInstance = this.lastUpdateXAxisMappingInstanceSignal?.XAxisMappingInstance;

            this.HistogramChartViewModel.Model.UpdateBinConfiguration(binsCountConfig, displayMinimum, displayMaximum, xAxisMappingInstance);

            // Every consumed signal and request is cleared so it is not applied twice.
            this.lastUpdateBinsCountSignal = null;
            this.lastUpdateDisplayRangeSignal = null;
            this.lastUpdateXAxisMappingInstanceSignal = null;
            this.pendingHistogramCreationRequests.Clear();
            this.pendingHistogramRemoveRequests.Clear();
            this.pendingHistogramEnableRequests.Clear();
            // The new bin layout needs fresh samples, so a refresh is queued for the next tick.
            this.RequestDataRefresh();
        }

        private void UpdateParameterSamples()
        {
            if (!this.CanRequestData())
            {
                return;
            }

            // The flag clears before the checks below, so a missing set controller or timebase
            // drops this request until another refresh is asked for.
            this.dataRefreshRequired = false;

            var compositeSessionsController = this.CompositeSessionContainerController;
            // Uses the first composite session's timebase and the first parameter set controller.
            var session = compositeSessionsController?.CompositeSessions.FirstOrDefault();
            var parameterSetController = this.parameterSetProvider.ParameterSetControllers.FirstOrDefault();

            if (parameterSetController == null || session?.Timebase == null)
            {
                return;
            }

            if (this.UpdateRequestTimeRange(session, parameterSetController))
            {
                // A new task id marks the request as in flight until its completion signal clears
                // it.
                this.dataRequestInProgressTaskId = Guid.NewGuid();
                parameterSetController.RefreshSampleDataAsync(
                    this.CompositeSessionContainerController.Key,
                    false,
                    DataRequestFlags.None,
                    this.dataRequestInProgressTaskId);
            }
        }

        private void UpdatePropertyRelatedItems(object sender, PropertyChangedEventArgs e)
        {
            // Only BackgroundColor is forwarded, as a media colour for the chart.
            if (e.PropertyName == nameof(this.BackgroundColor))
            {
                this.HistogramChartViewModel.DisplayBackgroundColor = this.BackgroundColor.ToMediaColor();
            }
        }

        private bool UpdateRequestTimeRange(ICompositeSessionController sessionController, IParameterSetController paramSetController)
        {
            // Lap mode uses the lap before the last one. With five laps, laps[3] sets Start and
            // End, and fewer than two laps means no request is made.
            if (this.ShouldReactToLapChanges())
            {
                var laps = sessionController.Laps;
                var lapsCount = laps.Count;
                if (lapsCount <= 1)
                {
                    return false;
                }
                var lastValidLap = laps[lapsCount - 2];
                paramSetController.Start = lastValidLap.StartTime;
                paramSetController.End = lastValidLap.EndTime.Value;
            }
            else
            {
                // Otherwise the request covers the session's whole timebase.
                paramSetController.Start = sessionController.Timebase.Start;
                paramSetController.End = sessionController.Timebase.End;
            }

            return true;
        }

        private void UpdateUiThrottleRate()
        {
            // The rate is queued rather than applied, so targetElapsedTime changes only inside
            // Update.
            this.signalQueue.Enqueue(new UpdateFrequencyHertzChanged(this.AutoDataRefreshRateHz.ConvertToTimeSpan()));
        }
    }
}
