/*
 * Shows per-lap statistics for a set of parameters, either as a table in a SummaryControl or as a
 * SciChart line plot with one series per parameter statistic; ShowAsPlot picks the mode. Settings
 * changes, session events, parameter controller events and data handler events mostly end in
 * RequestUpdateDisplay, which enqueues one work item. A throttled processor in CancelPrevious mode
 * then runs RebuildTableAndSendToDisplay, which asks DataTableBuilder for either a table or XY
 * series. ProcessModel fetches the data handler and its parameter set provider, and OnInitialised
 * uses both to build the table builder, subscribe to events, create axes and create the throttler.
 * Axes and series are built on the dispatcher, and parametersWithAllSeriesHidden ties series
 * visibility to limit lines, per-parameter axes and the shared axis range.
 */
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using DisplayPropertyOptions = ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.Controls.Helpers;
using ZenteRix.Plugins.SummaryDisplay.ParameterProperties;
using ZenteRix.Plugins.SummaryDisplay.SciCharts;
using ZenteRix.Plugins.SummaryDisplay.Controls;
using ZenteRix.Plugins.SummaryDisplay.Enums;
using ZenteRix.Plugins.SummaryDisplay.Input;
using ZenteRix.Plugins.SummaryDisplay.Models.DataTable;
using ZenteRix.Plugins.SummaryDisplay.Snapshots.Interfaces;
using SciChart.Charting.Model;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Core.Extensions;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ZenteRix.Api.Presentation.Menu;
using System.Windows.Controls;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;
using ZenteRix.Plugins.Controls.SciCharts;
using ZenteRix.Plugins.SummaryDisplay.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.Properties;
using ZenteRix.Api.Presentation.Commands;
namespace ZenteRix.Plugins.SummaryDisplay.ViewModel
{
    /// <summary>
    /// Provides a view model for the Summary Display
    /// </summary>
    internal sealed class SummaryDisplayViewModel : WorkQueueUpdateableViewModelBase, ISummaryDisplayViewModel
    {
        #region Private fields
        /// <summary>
        /// Static, so every instance uses the same id. Each instance's own WorkQueue maps it to the
        /// refresh processor registered in OnRegisterProcessors, and RequestUpdateDisplay is the
        /// only code here that enqueues it.
        /// </summary>
        private static readonly Guid RequestSummaryDisplayRefreshWorkId = Guid.NewGuid();
        /// <summary>
        /// Id of the work item that carries a new refresh interval from UpdateUiThrottleRate to
        /// SetUpdateFrequencyHertz, with the TimeSpan as its payload.
        /// </summary>
        private static readonly Guid UpdateFrequencyHertzWorkId = Guid.NewGuid();

        private readonly IClipboardService clipboardService;
        private readonly IContextMenuManager contextMenuManager;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly ILogger logger;
        private readonly IParameterPropertiesController parameterPropertiesController;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly IStatisticsController statisticsController;
        private readonly ISummaryDisplayDataHandlerService summaryDisplayDataHandlerService;
        private readonly IWorkThrottlerFactory workThrottlerFactory;

        /// <summary>
        /// Column index where a dragged parameter lands. SetDragDropTargetColumnIndex records it
        /// and ReorderParameters reads it, so a drop must set it before the reorder call.
        /// </summary>
        private int dragDropTargetColumnIndex;
        /// <summary>
        /// Backing field for LapRange. OnInitialised writes it directly, so that first value raises
        /// none of the change notification the setter raises.
        /// </summary>
        private DoubleRange lapRange;
        private IParameterSetProvider parameterSetProvider;
        /// <summary>
        /// Axis whose Id is this view model's InstanceIdentifier; series use it as their YAxisId
        /// while ShareYAxis is true. AddDefaultYAxis creates it in work scheduled on the
        /// dispatcher, so every member that touches it relies on that work having run.
        /// </summary>
        private NumericAxis sharedYAxis;
        private SummaryControl summaryControl;
        /// <summary>
        /// Obtained from the service in ProcessModel. It supplies the statistics cache, the export
        /// settings and the parameter set provider, and it raises StatisticsRefreshed and
        /// NewLapAdded.
        /// </summary>
        private ISummaryDisplayDataHandler summaryDisplayDataHandler;
        /// <summary>
        /// Created in OnInitialised on top of the handler's cache. It rebuilds either the DataTable
        /// or the per-parameter XY series, depending on the branch in RebuildTableAndSendToDisplay.
        /// </summary>
        private DataTableBuilder tableBuilder;
        /// <summary>
        /// Gates the refresh processor. OnInitialised sets its first interval from
        /// AutoDataRefreshRateHz, and SetUpdateFrequencyHertz changes the interval later.
        /// </summary>
        private IWorkThrottler workThrottler;

        /// <summary>
        /// Default for DisplayBackgroundColor when no such value is stored, which lets the
        /// BackgroundColor getter tell a stored string apart from no value.
        /// </summary>
        private const string None = "none";

        /// <summary>
        /// Lock handed to WPF through EnableCollectionSynchronization. The methods that rewrite
        /// ContextMenuItems take it, so a binding reading the collection waits until the rewrite is
        /// done.
        /// </summary>
        private readonly object contextMenuItemsLock = new object();
        /// <summary>
        /// InstanceIdentifier strings of parameter set controllers whose statistic series are all
        /// hidden. The same strings are the per-parameter axis Ids and the series Tags, so one
        /// entry hides the parameter's limit lines and its own axis and removes it from the
        /// automatic shared range.
        /// </summary>
        private readonly List<string> parametersWithAllSeriesHidden = new List<string>();
        #endregion

        #region ISummaryDisplayViewModel related
        /// <summary>
        /// Labels the plot's x-axis by lap. SetLapNumbers receives the primary composite session
        /// whenever the container changes, the primary session changes or the handler reports a new
        /// lap.
        /// </summary>
        public LapAxisLabelProvider XAxisLabelProvider { get; } = new LapAxisLabelProvider();
        #endregion

        #region Constructors
        /// <summary>
        /// Builds everything that must exist before the model is processed: the context menu
        /// collection and its lock, the hotkey registration, the series and axis collections with
        /// the shared axis, and the PropertyChanged hook for table styling. keyHandlingService is
        /// created before RegisterApplicationHotKeys because that method registers on it. The
        /// throttler factory comes from componentResolver rather than from a constructor parameter.
        /// </summary>
        public SummaryDisplayViewModel(IComponentResolver componentResolver,
                                       IParameterPropertiesController parameterPropertiesController,
                                       IKeyHandlingServiceFactory keyHandlingServiceFactory,
                                       IContextMenuManager contextMenuManager,
                                       ISessionService sessionService,
                                       ISignalBus signalBus,
                                       ILogger logger,
                                       IStatisticsControllerFactory statisticsControllerFactory,
                                       ISummaryDisplayDataHandlerService summaryDisplayDataHandlerService,
                                       IClipboardService clipboardService)
            : base(componentResolver)
        {
            this.parameterPropertiesController = parameterPropertiesController;
            this.sessionService = sessionService;
            this.signalBus = signalBus;
            this.logger = logger;
            this.summaryDisplayDataHandlerService = summaryDisplayDataHandlerService;
            this.clipboardService = clipboardService;
            statisticsController = statisticsControllerFactory.Create();
            // The key handling service is created for this instance's identifier, and
            // LaunchDisplayProperties also checks that id before it acts.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

            this.contextMenuManager = contextMenuManager;
            ContextMenuItems = new DeferredNotificationObservableCollection<IContextMenuItemViewModel>();
            BindingOperations.EnableCollectionSynchronization(ContextMenuItems, contextMenuItemsLock);

            RegisterApplicationHotKeys();

            RenderableSeriesViewModels = new ObservableCollection<IRenderableSeriesViewModel>();
            YAxes = new AxisCollection();
            // Comes after YAxes is created, because the work it schedules adds sharedYAxis to that
            // collection.
            AddDefaultYAxis();

            // Routes this view model's own property changes to UpdatePropertyRelatedItems, which
            // restyles the table and keeps the snapshot filename's extension in step with the
            // chosen file format.
            PropertyChanged += UpdatePropertyRelatedItems;

            workThrottlerFactory = componentResolver.Resolve<IWorkThrottlerFactory>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Refresh rate of the throttled redraw, five hertz by default. A changed value is enqueued
        /// as a TimeSpan and not written to the throttler here, so the new interval is applied on
        /// the work queue.
        /// </summary>
        public DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get { return GetPropertyValue(DisplayPropertyOptions.AutoDataRefreshRatesHz.FiveHz, nameof(AutoDataRefreshRateHz)); }
            set
            {
                if (SetPropertyValue(AutoDataRefreshRateHz, value, nameof(AutoDataRefreshRateHz)))
                {
                    UpdateUiThrottleRate();
                }
            }
        }

        /// <summary>
        /// True makes the shared axis range follow the display limits of the visible parameters.
        /// False applies SharedYAxisDisplayMinimum and SharedYAxisDisplayMaximum. The setter
        /// refreshes the range even when the value has not changed.
        /// </summary>
        public bool AutoSetSharedYAxisDisplayRange
        {
            get { return GetPropertyValue(true, nameof(AutoSetSharedYAxisDisplayRange)); }
            set
            {
                SetPropertyValue(value, nameof(AutoSetSharedYAxisDisplayRange));
                RefreshSharedYAxisRange();
            }
        }

        /// <summary>
        /// Colors only the shared axis: its border, tick text and labels. Per-parameter axes keep
        /// their parameter colors. A redraw follows only in plot mode.
        /// </summary>
        public Color AxisColor
        {
            get { return GetPropertyValue(Colors.White, nameof(AxisColor)); }
            set
            {
                if (SetPropertyColorValue(AxisColor, value, nameof(AxisColor)))
                {
                    ApplySharedYAxisColor(value);
                    if (ShowAsPlot)
                    {
                        RequestUpdateDisplay();
                    }
                }
            }
        }

        /// <summary>
        /// This command and the other context menu commands are assigned in InitialiseCommands
        /// during ProcessModel, so they are null until the model has been processed.
        /// </summary>
        public ICommand ContextMenuAutoResizeColumnsCommand { get; private set; }

        public ICommand ContextMenuCopyToClipboard { get; private set; }

        /// <summary>
        /// Rewritten under contextMenuItemsLock by InitialiseContextMenu for the whole display and
        /// by InitialiseContextMenuForParameters for a single parameter.
        /// </summary>
        public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems { get; private set; }

        public ICommand ContextMenuRefreshParameterCommand { get; private set; }

        public ICommand ContextMenuRefreshTableCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsAbsoluteMeanCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsChangeCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsEndCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsEndOfStraightCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsGeometricMeanCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsMaxCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsMeanCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsMinCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsRangeCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsSlopeCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsSlopeInterceptCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsSlopeRSquaredCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsStartCommand { get; private set; }

        public ICommand ContextMenuSetParameterPropertiesOptionsStdDevCommand { get; private set; }

        public ICommand ContextMenuShowParameterPropertiesCommand { get; private set; }

        public ICommand ContextMenuSnapshotToDataFileCommand { get; private set; }

        public ICommand ContextMenuToggleDisplayMode { get; private set; }

        /// <summary>
        /// This value and the other highlight settings reach only the point markers built in
        /// BuildRenderableSeriesViewModels, so a redraw is requested only in plot mode.
        /// </summary>
        public int CriticalHighlightBorderWidth
        {
            get { return GetPropertyValue(2, nameof(CriticalHighlightBorderWidth)); }
            set
            {
                if (SetPropertyValue(CriticalHighlightBorderWidth, value, nameof(CriticalHighlightBorderWidth)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public Color CriticalHighlightColor
        {
            get { return GetPropertyValue(Colors.Red, nameof(CriticalHighlightColor)); }
            set
            {
                if (SetPropertyColorValue(CriticalHighlightColor, value, nameof(CriticalHighlightColor)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public int CriticalHighlightGapWidth
        {
            get { return GetPropertyValue(5, nameof(CriticalHighlightGapWidth)); }
            set
            {
                if (SetPropertyValue(CriticalHighlightGapWidth, value, nameof(CriticalHighlightGapWidth)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Sets how the plot's x-range is sized. Always uses LapCount, LiveOnly uses LapCount only
        /// while the primary session is live, and Never follows the session's own lap count; the
        /// choice is made in RebuildTableAndSendToDisplay.
        /// </summary>
        public FixedLapCountOption FixedLapCount
        {
            get { return GetPropertyValue(FixedLapCountOption.Never, nameof(FixedLapCount)); }
            set
            {
                if (SetPropertyValue(FixedLapCount, value, nameof(FixedLapCount)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Rebuilds the grid line style on every axis, although only the shared axis is created
        /// with major grid lines drawn.
        /// </summary>
        public Color GridColor
        {
            get { return GetPropertyValue(Colors.DarkGray, nameof(GridColor)); }
            set
            {
                if (SetPropertyColorValue(GridColor, value, nameof(GridColor)))
                {
                    foreach (var yAxis in YAxes)
                    {
                        ApplyAxisGridColor(yAxis, value.ToSolidColorBrush(true));
                    }

                    if (ShowAsPlot)
                    {
                        RequestUpdateDisplay();
                    }
                }
            }
        }

        /// <summary>
        /// Also pushed to the data handler. A redraw is requested in both modes because RebuildPlot
        /// and RebuildDataTable both receive this option.
        /// </summary>
        public HideLapsOption HideLapsOption
        {
            get { return GetPropertyValue(HideLapsOption.Never, nameof(HideLapsOption)); }
            set
            {
                if (SetPropertyValue(HideLapsOption, value, nameof(HideLapsOption)))
                {
                    summaryDisplayDataHandler.HideLapsOption = value;
                    RequestUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Copied onto each point marker at rebuild time, so it has no effect while
        /// ShowPointMarkers is false.
        /// </summary>
        public bool HighlightCriticalPoints
        {
            get { return GetPropertyValue(false, nameof(HighlightCriticalPoints)); }
            set
            {
                if (SetPropertyValue(HighlightCriticalPoints, value, nameof(HighlightCriticalPoints)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public bool HighlightWarningPoints
        {
            get { return GetPropertyValue(false, nameof(HighlightWarningPoints)); }
            set
            {
                if (SetPropertyValue(HighlightWarningPoints, value, nameof(HighlightWarningPoints)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Lap count used for the x-range whenever FixedLapCount applies; 50 by default.
        /// </summary>
        public int LapCount
        {
            get { return GetPropertyValue(50, nameof(LapCount)); }
            set
            {
                if (SetPropertyValue(LapCount, value, nameof(LapCount)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Visible x-range of the plot, reset on every rebuild. The object.Equals check means that
        /// assigning an equal range raises no notification.
        /// </summary>
        public DoubleRange LapRange
        {
            get { return lapRange; }
            set
            {
                if (!object.Equals(lapRange, value))
                {
                    lapRange = value;
                    this.NotifyPropertyChanged(nameof(LapRange));
                }
            }
        }

        /// <summary>
        /// Stored for binding only: this setting and ShowLegend, ShowTooltipLine and
        /// ShowTooltipMode request no redraw when they change.
        /// </summary>
        public LegendPosition LegendPosition
        {
            get { return GetPropertyValue(LegendPosition.Inside, nameof(LegendPosition)); }
            set { SetPropertyValue(value, nameof(LegendPosition)); }
        }

        /// <summary>
        /// Built afresh on every read, so the items reflect ShowAsPlot at the moment of access.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> MenuItems => GetContextMenuItemsForDisplay();

        /// <summary>
        /// Comes from the data handler in ProcessModel and is null before then.
        /// </summary>
        public override IParameterSetProvider ParameterSetProvider => parameterSetProvider;

        /// <summary>
        /// False in table mode and whenever there are no series. Its change notification is raised
        /// by hand after the series are rebuilt or cleared.
        /// </summary>
        public bool PlotVisible => ShowAsPlot && RenderableSeriesViewModels.Count > 0;

        /// <summary>
        /// Width and height of each point marker in plot mode; 5 by default.
        /// </summary>
        public int PointMarkerSize
        {
            get { return GetPropertyValue(5, nameof(PointMarkerSize)); }
            set
            {
                if (SetPropertyValue(PointMarkerSize, value, nameof(PointMarkerSize)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Rebuilt by BuildRenderableSeriesViewModels. Statistic series carry
        /// HandleSeriesPropertyChanged, which ClearRenderableSeriesViewModels detaches before
        /// removing them.
        /// </summary>
        public ObservableCollection<IRenderableSeriesViewModel> RenderableSeriesViewModels { get; set; }

        /// <summary>
        /// Manual upper bound of the shared axis. A value not above the current minimum is dropped
        /// without notice: with a minimum of 0, setting -10 leaves the maximum at 100.
        /// </summary>
        public double SharedYAxisDisplayMaximum
        {
            get { return GetPropertyValue(100d, nameof(SharedYAxisDisplayMaximum)); }
            set
            {
                if (value > SharedYAxisDisplayMinimum)
                {
                    SetPropertyValue(value, nameof(SharedYAxisDisplayMaximum));
                    RefreshSharedYAxisRange();
                }
            }
        }

        /// <summary>
        /// Manual lower bound, taken only when it is below the current maximum: with a maximum of
        /// 100, setting 150 is ignored. To move both bounds past each other, set them in the order
        /// that keeps the minimum below the maximum.
        /// </summary>
        public double SharedYAxisDisplayMinimum
        {
            get { return GetPropertyValue(0d, nameof(SharedYAxisDisplayMinimum)); }
            set
            {
                if (value < SharedYAxisDisplayMaximum)
                {
                    SetPropertyValue(value, nameof(SharedYAxisDisplayMinimum));
                    RefreshSharedYAxisRange();
                }
            }
        }

        /// <summary>
        /// Switches between one shared axis and one axis per parameter set. RefreshYAxes updates
        /// axis visibility at once, while the series pick up their new YAxisId on the next rebuild.
        /// </summary>
        public bool ShareYAxis
        {
            get { return GetPropertyValue(true, nameof(ShareYAxis)); }
            set
            {
                if (SetPropertyValue(ShareYAxis, value, nameof(ShareYAxis)))
                {
                    RefreshYAxes();
                }
            }
        }

        /// <summary>
        /// Chooses plot or table. The rebuild branches on it, the context menu lists different
        /// entries for each mode, and many setters redraw only in one of the two modes.
        /// </summary>
        public bool ShowAsPlot
        {
            get { return GetPropertyValue(false, nameof(ShowAsPlot)); }
            set
            {
                if (SetPropertyValue(ShowAsPlot, value, nameof(ShowAsPlot)))
                {
                    RequestUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Passed to RebuildPlot together with the warning flag and the highlight flags, so a
        /// change needs a plot rebuild.
        /// </summary>
        public bool ShowCriticalLimitLines
        {
            get { return GetPropertyValue(false, nameof(ShowCriticalLimitLines)); }
            set
            {
                if (SetPropertyValue(ShowCriticalLimitLines, value, nameof(ShowCriticalLimitLines)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public bool ShowLegend
        {
            get { return GetPropertyValue(true, nameof(ShowLegend)); }
            set { SetPropertyValue(value, nameof(ShowLegend)); }
        }

        /// <summary>
        /// False builds statistic series without any point marker, so critical and warning
        /// highlights do not show either.
        /// </summary>
        public bool ShowPointMarkers
        {
            get { return GetPropertyValue(true, nameof(ShowPointMarkers)); }
            set
            {
                if (SetPropertyValue(ShowPointMarkers, value, nameof(ShowPointMarkers)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public bool ShowSeriesNameInTooltip
        {
            get { return GetPropertyValue(true, nameof(ShowSeriesNameInTooltip)); }
            set
            {
                if (SetPropertyValue(ShowSeriesNameInTooltip, value, nameof(ShowSeriesNameInTooltip)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public bool ShowTooltipLine
        {
            get { return GetPropertyValue(true, nameof(ShowTooltipLine)); }
            set { SetPropertyValue(value, nameof(ShowTooltipLine)); }
        }

        public ShowTooltipMode ShowTooltipMode
        {
            get { return GetPropertyValue(ShowTooltipMode.MouseOver, nameof(ShowTooltipMode)); }
            set { SetPropertyValue(value, nameof(ShowTooltipMode)); }
        }

        public bool ShowWarningLimitLines
        {
            get { return GetPropertyValue(false, nameof(ShowWarningLimitLines)); }
            set
            {
                if (SetPropertyValue(ShowWarningLimitLines, value, nameof(ShowWarningLimitLines)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// True recomputes every axis through RefreshYAxes from ShareYAxis and the hidden
        /// parameters. False collapses every axis, the shared one included.
        /// </summary>
        public bool ShowYAxis
        {
            get { return GetPropertyValue(true, nameof(ShowYAxis)); }
            set
            {
                SetPropertyValue(value, nameof(ShowYAxis));
                if (value)
                {
                    RefreshYAxes();
                }
                else
                {
                    HideYAxes();
                }
            }
        }

        /// <summary>
        /// Set when the table control is attached, and the assignment asks the data handler for
        /// statistics. A non-null control is one of the ways ShouldDisplayUpdate can pass.
        /// </summary>
        internal SummaryControl SummaryControl
        {
            get { return summaryControl; }
            set
            {
                summaryControl = value;
                summaryDisplayDataHandler.RequestStatistics();
            }
        }

        public int WarningHighlightBorderWidth
        {
            get { return GetPropertyValue(2, nameof(WarningHighlightBorderWidth)); }
            set
            {
                if (SetPropertyValue(WarningHighlightBorderWidth, value, nameof(WarningHighlightBorderWidth)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public Color WarningHighlightColor
        {
            get { return GetPropertyValue(Colors.Orange, nameof(WarningHighlightColor)); }
            set
            {
                if (SetPropertyColorValue(WarningHighlightColor, value, nameof(WarningHighlightColor)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public int WarningHighlightGapWidth
        {
            get { return GetPropertyValue(5, nameof(WarningHighlightGapWidth)); }
            set
            {
                if (SetPropertyValue(WarningHighlightGapWidth, value, nameof(WarningHighlightGapWidth)) && ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Read from the plugin's resources, so the x-axis title cannot be changed by the user.
        /// </summary>
        public string XAxisTitle => Resources.XAxisTitle;

        /// <summary>
        /// Holds the shared axis and one axis per parameter set controller; series find their axis
        /// by matching YAxisId to Id.
        /// </summary>
        public AxisCollection YAxes { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Puts the display title in front of the message, so warnings from different summary
        /// displays can be told apart in the log.
        /// </summary>
        public void AddWarningMessageToLogFile(string messageToLog)
        {
            logger.Warning("Summary Display : " + Display.Title + " : " + messageToLog);
        }

        /// <summary>
        /// Returns the model of the parameter set that owns the primary parameter controller with
        /// this instance id. It returns null when there are no primary controllers or when none of
        /// them matches.
        /// </summary>
        public ParameterSetModel GetParameterSetModelFromInstanceIdentifier(Guid parameterInstanceId)
        {
            if (parameterSetProvider.AvailablePrimaryParameterControllers == null || parameterSetProvider.AvailablePrimaryParameterControllers.Count == 0)
            {
                return null;
            }

            foreach (var parameterController in parameterSetProvider.AvailablePrimaryParameterControllers)
            {
                if (parameterController.InstanceIdentifier == parameterInstanceId)
                {
                    return parameterSetProvider?.GetParentParameterSetController(parameterController)?.Model;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs on the work queue through the refresh processor. It stops when the display should
        /// not update or no primary session exists, then sets LapRange, then either rebuilds the
        /// plot series or rebuilds the table. The table path hands a copy of the table to
        /// SummaryControl together with the live flag.
        /// </summary>
        public void RebuildTableAndSendToDisplay(bool forceHeaderRefresh)
        {
            var compositeSessionController = CompositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(compositeSessionController))
            {
                return;
            }

            // Used both by the LiveOnly case and as the live flag given to the table control.
            var isLive = compositeSessionController.PrimaryCompositeSession.State == SessionState.Live;
            // With Never and 11 laps in the session this gives 10, with Always it gives LapCount
            // (50 by default), and with LiveOnly it gives LapCount only while live. A session with
            // one lap gives 0 and an empty one gives -1, and the next line turns both into a range
            // of 0 to 1.
            var lapCount = FixedLapCount == FixedLapCountOption.Always || (FixedLapCount == FixedLapCountOption.LiveOnly && isLive)
                               ? LapCount
                               : compositeSessionController.PrimaryCompositeSession.Laps.Count - 1;
            LapRange = new DoubleRange(0, lapCount > 0 ? lapCount : 1);

            if (ShowAsPlot)
            {
                // The plot branch returns early, so it never touches the table control and works
                // while SummaryControl is null.
                tableBuilder.RebuildPlot(compositeSessionController.PrimaryCompositeSession, HideLapsOption, HighlightCriticalPoints, HighlightWarningPoints, ShowCriticalLimitLines, ShowWarningLimitLines);
                BuildRenderableSeriesViewModels(tableBuilder.GetXyDataSeries());
                return;
            }

            tableBuilder.RebuildDataTable(compositeSessionController.PrimaryCompositeSession, HideLapsOption);
            // In table mode ShouldDisplayUpdate only passes when SummaryControl was non-null at
            // the check, so no null check is made here.
            SummaryControl.SetDataSource(tableBuilder.GetThreadSafeCopyOfTable(), forceHeaderRefresh, isLive);
        }

        /// <summary>
        /// Finds the set controller by its model identifier and moves it to the index recorded by
        /// SetDragDropTargetColumnIndex. Nothing happens when no controller matches.
        /// </summary>
        public void ReorderParameters(ParameterSetModel parameter)
        {
            var parameterSetController = ParameterSetProvider.ParameterSetControllers.FirstOrDefault(p => p.Identifier.Equals(parameter.Identifier));
            if (parameterSetController != null)
            {
                parameterSetProvider.ReorderParameters(parameterSetController, dragDropTargetColumnIndex);
            }
        }

        /// <summary>
        /// The single entry point for redraws. The null-conditional ignores calls made before the
        /// work queue exists, and the throttler together with CancelPrevious mode governs how a
        /// burst of requests turns into rebuilds.
        /// </summary>
        public void RequestUpdateDisplay()
        {
            WorkQueue?.Enqueue(RequestSummaryDisplayRefreshWorkId);
        }

        /// <summary>
        /// A negative index means the end of the list: with four parameter set controllers, -1
        /// becomes 3.
        /// </summary>
        public void SetDragDropTargetColumnIndex(int index)
        {
            if (index >= 0)
            {
                dragDropTargetColumnIndex = index;
            }
            else
            {
                dragDropTargetColumnIndex = ParameterSetProvider.ParameterSetControllers.Count - 1;
            }
        }

        /// <summary>
        /// Hands the models to the AddParameters extension together with the session service, the
        /// container and the provider; the final -1 is passed through as given.
        /// </summary>
        public void AddParameters(IEnumerable<ParameterSetModel> parameterIdentifiers)
        {
            parameterIdentifiers.AddParameters(SessionService, CompositeSessionContainerController, ParameterSetProvider, -1);
        }

        /// <summary>
        /// Searches every series on the chart surface that owns the first series' data. The first
        /// hit whose metadata has a timestamp moves the primary session's point there and ends the
        /// search; hits without a timestamp are passed over. With no series, nothing happens.
        /// </summary>
        public void HitTest(Point hitTestPoint)
        {
            if (RenderableSeriesViewModels.Count == 0)
            {
                return;
            }

            foreach (var renderableSeries in RenderableSeriesViewModels.First().DataSeries.ParentSurface.RenderableSeries)
            {
                var hitTestInfo = renderableSeries.HitTestProvider.HitTest(hitTestPoint, false);
                if (!hitTestInfo.IsHit)
                {
                    continue;
                }

                // The direct cast requires every hit point's metadata to be
                // SummaryDisplayPointMetaData.
                var pointMetaData = (SummaryDisplayPointMetaData)hitTestInfo.Metadata;
                if (pointMetaData.HasTimestamp)
                {
                    CompositeSessionContainerController.PrimaryCompositeSession.SetPoint((long)pointMetaData.Timestamp, false);
                    return;
                }
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Uses summaryDisplayDataHandler and parameterSetProvider from ProcessModel. It builds the
        /// table builder on the handler's cache, subscribes to events, gives every existing
        /// parameter set an axis, creates the throttler at the current rate and seeds the x-range.
        /// </summary>
        protected override void OnInitialised()
        {
            base.OnInitialised();

            tableBuilder = new DataTableBuilder(ParameterSetProvider, summaryDisplayDataHandler.Cache, logger);

            SubscribeToEvents();

            foreach (var parameterSetController in ParameterSetProvider.ParameterSetControllers)
            {
                CreateParameterYAxis(parameterSetController);
            }

            workThrottler = workThrottlerFactory.CreateWorkThrottler(AutoDataRefreshRateHz.ConvertToTimeSpan());
            // With FixedLapCount Never the range starts at 0 to 1; otherwise at 0 to LapCount, for
            // example 0 to 50.
            lapRange = new DoubleRange(0, FixedLapCount != FixedLapCountOption.Never ? LapCount : 1);
            // The data handler is asked to set up its end-of-straight reference parameter only
            // after the subscriptions above are in place.
            summaryDisplayDataHandler.SetupEosReferenceParameter();
        }

        /// <summary>
        /// Registers two processors. The refresh processor runs on the task pool, is gated by the
        /// workThrottler field that OnInitialised creates, and uses CancelPrevious mode. The rate
        /// processor receives the TimeSpan payload.
        /// </summary>
        protected override void OnRegisterProcessors()
        {
            WorkQueue.AddTaskPoolProcessor(RequestSummaryDisplayRefreshWorkId,
                    _ =>
                    {
                        RebuildTableAndSendToDisplay(true);
                    },
                    workThrottler,
                    mode: ConcurrencyMode.CancelPrevious);

            WorkQueue.AddProcessor<TimeSpan>(UpdateFrequencyHertzWorkId,
                                             SetUpdateFrequencyHertz,
                                             mode: ConcurrencyMode.CancelPrevious);
        }

        /// <summary>
        /// Fetches the handler for this Display from the service, together with its provider,
        /// before anything reads them. It then copies the handler's settings, schedules the shared
        /// range refresh on the dispatcher because it writes to the WPF axis, and creates the
        /// commands before the base processing runs.
        /// </summary>
        protected override void ProcessModel()
        {
            summaryDisplayDataHandler = summaryDisplayDataHandlerService.GetDataHandler(Display);

            parameterSetProvider = summaryDisplayDataHandler.ParameterSetProvider;

            SyncWithDataHandlerProperties();
            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, RefreshSharedYAxisRange);

            InitialiseCommands();

            base.ProcessModel();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Runs on the dispatcher because NumericAxis is a WPF element. The axis starts at a range
        /// of 0 to 0 and is visible only when ShowYAxis and ShareYAxis are both true.
        /// </summary>
        private void AddDefaultYAxis()
        {
            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher,() =>
                                                    {
                                                        sharedYAxis = new NumericAxis
                                                        {
                                                            VisibleRange = new DoubleRange(0, 0),
                                                            Id = InstanceIdentifier.ToString(),
                                                            AxisAlignment = AxisAlignment.Right,
                                                            BorderThickness = new Thickness(0, 0, 1, 0),
                                                            DrawMinorGridLines = false,
                                                            DrawMajorGridLines = true,
                                                            DrawMajorBands = false,
                                                            Visibility = ShowYAxis  && ShareYAxis ? Visibility.Visible : Visibility.Collapsed,
                                                            LabelProvider = new AxisLabelProvider()
                                                        };
                                                        ApplySharedYAxisColor(AxisColor);
                                                        ApplyAxisGridColor(sharedYAxis, GridColor.ToSolidColorBrush(true));
                                                        YAxes.Add(sharedYAxis);
                                                    });
        }

        /// <summary>
        /// Creates a Line style that strokes with the brush at half opacity and sets it as the
        /// axis's major grid line style. A new style is built on each call.
        /// </summary>
        private void ApplyAxisGridColor(IAxisCore axis, SolidColorBrush brush)
        {
            var style = new Style(typeof(Line));
            style.Setters.Add(new Setter(Shape.StrokeProperty, brush));
            style.Setters.Add(new Setter(UIElement.OpacityProperty, 0.5));
            axis.MajorGridLineStyle = style;
        }

        /// <summary>
        /// Sets the border and tick text brushes, then a DefaultTickLabel style so that the label
        /// foreground uses the same color.
        /// </summary>
        private void ApplySharedYAxisColor(System.Windows.Media.Color color)
        {
            var solidBrush = color.ToSolidColorBrush(true);
            sharedYAxis.BorderBrush = solidBrush;
            sharedYAxis.TickTextBrush = solidBrush;

            // Adjust the label colour of the texts on the y-axis
            var style = new Style(typeof(DefaultTickLabel));
            style.Setters.Add(new Setter(Control.ForegroundProperty, solidBrush));
            sharedYAxis.TickLabelStyle = style;
        }

        /// <summary>
        /// Replaces all series from the builder's output, which is keyed by parameter set
        /// InstanceIdentifier and then by statistic name. Series the user had hidden stay hidden
        /// across the rebuild through their data series Tag. Limit series also stay hidden while
        /// their parameter is listed in parametersWithAllSeriesHidden.
        /// </summary>
        private void BuildRenderableSeriesViewModels(IDictionary<Guid, IDictionary<string, IDataSeries<double, double>>> parameterStatisticXyDataSeries)
        {
            Scheduler.Schedule(DispatcherSchedulerProvider.BackgroundDispatcher,() =>
                                                              {
                                                                  // Captured before the clear, because clearing
                                                                  // discards the old view models and their IsVisible
                                                                  // state.
                                                                  var invisibleSeries = RenderableSeriesViewModels
                                                                      .Where(rs => !rs.IsVisible)
                                                                      .Select(rs => (rs.DataSeries.Tag).ToString()).ToList();
                                                                  ClearRenderableSeriesViewModels();

                                                                  foreach (var parameter in parameterStatisticXyDataSeries)
                                                                  {
                                                                      // Output for parameter sets that are no longer in
                                                                      // the provider is skipped.
                                                                      var parameterSetController = parameterSetProvider.ParameterSetControllers.FirstOrDefault(psc => psc.InstanceIdentifier == parameter.Key);

                                                                      if (parameterSetController != null)
                                                                      {
                                                                          // Color of the primary parameter controller, or
                                                                          // transparent when the set has no primary.
                                                                          var color = parameterSetController.Primary?.Color.ToMediaColor() ?? AtlasColors.Transparent.ToMediaColor();
                                                                          foreach (var series in parameter.Value)
                                                                          {
                                                                              // For example, the set "Speed" and the statistic
                                                                              // "Max" give "Speed: Max", which also becomes the
                                                                              // series name.
                                                                              var parameterSeriesIdentifier = parameterSetController.Name + ": " + series.Key;
                                                                              var seriesToAdd = series.Value;

                                                                              seriesToAdd.SeriesName = parameterSeriesIdentifier;
                                                                              // Adding a Guid to a string gives a string that is
                                                                              // unique per parameter and statistic; the next
                                                                              // rebuild matches it against invisibleSeries.
                                                                              seriesToAdd.Tag = parameterSetController.InstanceIdentifier + parameterSeriesIdentifier;

                                                                              // Only want to add the pointmarker if not limits
                                                                              if (!IsLimit(series.Key))
                                                                              {
                                                                                  // Create new marker
                                                                                  var marker = ShowPointMarkers
                                                                                      ? new SummaryDisplayPointMarker
                                                                                      {
                                                                                          Width = PointMarkerSize,
                                                                                          Height = PointMarkerSize,
                                                                                          Fill = color,
                                                                                          IsHitTestVisible = true,
                                                                                          HighlightCriticalPoints = HighlightCriticalPoints,
                                                                                          CriticalHighlightColor = CriticalHighlightColor,
                                                                                          CriticalHighlightBorderWidth = CriticalHighlightBorderWidth,
                                                                                          CriticalHighlightGap = CriticalHighlightGapWidth,
                                                                                          HighlightWarningPoints = HighlightWarningPoints,
                                                                                          WarningHighlightColor = WarningHighlightColor,
                                                                                          WarningHighlightBorderWidth = WarningHighlightBorderWidth,
                                                                                          WarningHighlightGap = WarningHighlightGapWidth
                                                                                      }
                                                                                    : null;

                                                                                  // The "RolloverModifierStyle" key is how
                                                                                  // HandleSeriesPropertyChanged recognises a statistic
                                                                                  // series, and Tag holds the parameter set id used to
                                                                                  // find that parameter's limit lines and axis.
                                                                                  var sciChartSeries = new LineRenderableSeriesViewModel
                                                                                  {
                                                                                      DataSeries = seriesToAdd,
                                                                                      Stroke = color,
                                                                                      PointMarker = marker,
                                                                                      YAxisId = ShareYAxis ? InstanceIdentifier.ToString() : parameterSetController.InstanceIdentifier.ToString(),
                                                                                      StyleKey = "RolloverModifierStyle",
                                                                                      IsVisible = invisibleSeries.All(s => s != seriesToAdd.Tag.ToString()),
                                                                                      Tag = parameterSetController.InstanceIdentifier
                                                                                  };

                                                                                  // Attached to statistic series only;
                                                                                  // ClearRenderableSeriesViewModels detaches it.
                                                                                  sciChartSeries.PropertyChanged += HandleSeriesPropertyChanged;
                                                                                  RenderableSeriesViewModels.Add(sciChartSeries);
                                                                              }
                                                                              else
                                                                              {
                                                                                  // A limit line is visible only if it was not hidden
                                                                                  // itself before the rebuild and its parameter still
                                                                                  // has a visible statistic series.
                                                                                  var lineSeriesVisibility = invisibleSeries.All(s => s != seriesToAdd.Tag.ToString()) && !parametersWithAllSeriesHidden.Contains(parameterSetController.InstanceIdentifier.ToString());
                                                                                  RenderableSeriesViewModels.Add(new LineRenderableSeriesViewModel
                                                                                  {
                                                                                      DataSeries = seriesToAdd,
                                                                                      Stroke = color,
                                                                                      YAxisId = ShareYAxis ? InstanceIdentifier.ToString() : parameterSetController.InstanceIdentifier.ToString(),
                                                                                      StrokeDashArray = IsWarningLimit(series.Key) ? new double[] { 2, 8 } : new[] { 5.0, 5.0 },
                                                                                      StyleKey = "LimitSeriesStyle",
                                                                                      IsVisible = lineSeriesVisibility,
                                                                                      Tag = parameterSetController.InstanceIdentifier
                                                                                  });
                                                                              }
                                                                          }
                                                                      }
                                                                  }

                                                                  // Raised after the loop, because PlotVisible depends
                                                                  // on the new series count.
                                                                  this.NotifyPropertyChanged(nameof(PlotVisible));
                                                              });
        }

        /// <summary>
        /// Clears the table control directly and the plot series on the dispatcher, then refreshes
        /// PlotVisible there.
        /// </summary>
        private void ClearDisplay()
        {
            SummaryControl?.ClearDisplay();
            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher,() =>
                                                    {
                                                        ClearRenderableSeriesViewModels();
                                                        this.NotifyPropertyChanged(nameof(PlotVisible));
                                                    });
        }

        /// <summary>
        /// Walks backwards so that removing an item never shifts one not yet visited. The handler
        /// is detached first, so removed series stop calling back.
        /// </summary>
        private void ClearRenderableSeriesViewModels()
        {
            for (var i = RenderableSeriesViewModels.Count - 1; i >= 0; i--)
            {
                var renderableSeries = RenderableSeriesViewModels[i];
                renderableSeries.PropertyChanged -= HandleSeriesPropertyChanged;
                RenderableSeriesViewModels.Remove(renderableSeries);
            }
        }

        /// <summary>
        /// Creates an axis for one parameter set on the dispatcher. Its Id is the set's
        /// InstanceIdentifier, which its series use as YAxisId when axes are not shared. It takes
        /// the parameter's color, draws no grid lines, is visible only when ShowYAxis is true and
        /// ShareYAxis is false, and opens parameter properties on double-click.
        /// </summary>
        private void CreateParameterYAxis(IParameterSetController paramSetController)
        {
            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher,() =>
                                                    {
                                                        var solidBrush = paramSetController.Color.ToSolidColorBrush();

                                                        // Adjust the label colour of the texts on the y-axis
                                                        var style = new Style(typeof(DefaultTickLabel));
                                                        style.Setters.Add(new Setter(Control.ForegroundProperty, solidBrush));

                                                        var yAxis = new NumericAxis
                                                        {
                                                            VisibleRange = new DoubleRange(0, 0),
                                                            AxisTitle = paramSetController.Name,
                                                            Id = paramSetController.InstanceIdentifier.ToString(),
                                                            AxisAlignment = AxisAlignment.Right,
                                                            TickTextBrush = solidBrush,
                                                            TickLabelStyle = style,
                                                            BorderThickness = new Thickness(0, 0, 1, 0),
                                                            BorderBrush = solidBrush,
                                                            DrawMinorGridLines = false,
                                                            DrawMajorGridLines = false,
                                                            DrawMajorBands = false,
                                                            Visibility = ShowYAxis && !ShareYAxis ? Visibility.Visible : Visibility.Collapsed,
                                                            LabelProvider = new AxisLabelProvider()
                                                        };

                                                        yAxis.MouseDoubleClick += HandleYAxisMouseDoubleClick;
                                                        YAxes.Add(yAxis);
                                                    });
        }

        /// <summary>
        /// Returns null when there is no provider or no primary controllers. Otherwise it returns
        /// the first selected controller, which is null when none is selected.
        /// GetContextMenuItemsForParameter and ShowParameterProperties set that selection.
        /// </summary>
        private IParameterController GetSelectedParameter()
        {
            if (parameterSetProvider == null || parameterSetProvider.AvailablePrimaryParameterControllers.Count == 0)
            {
                return null;
            }

            return parameterSetProvider.AvailablePrimaryParameterControllers.FirstOrDefault(p => p.IsSelected);
        }

        /// <summary>
        /// Maps true to Visible and false to Collapsed, so a hidden axis also gives up its layout
        /// space.
        /// </summary>
        private Visibility GetVisibility(bool isVisible)
        {
            return isVisible == false ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Reacts only to IsVisible changes of statistic series and counts the visible statistic
        /// series with the same parameter Tag. A series that becomes visible and is the only
        /// visible one means the parameter went from none to some. A series that hides and leaves
        /// zero means all are now hidden. Any other change leaves the parameter's state alone.
        /// </summary>
        private void HandleSeriesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var changedSeries = (LineRenderableSeriesViewModel)sender;

            if (!e.PropertyName.Equals(nameof(changedSeries.IsVisible)))
            {
                return;
            }

            // Tag holds the parameter set's InstanceIdentifier, and its string form matches axis
            // Ids and the entries in parametersWithAllSeriesHidden.
            var parameterSetControllerIdentifier = changedSeries.Tag.ToString();

            var visibleSeriesCount = RenderableSeriesViewModels.Count(rs => rs.IsVisible && rs.StyleKey.Equals("RolloverModifierStyle") && ((LineRenderableSeriesViewModel)rs).Tag.ToString().Equals(parameterSetControllerIdentifier));

            if (changedSeries.IsVisible && visibleSeriesCount == 1)
            {
                // Became visible
                OnParameterHasVisibleSeriesChanged(parameterSetControllerIdentifier, true);
            }
            else if (!changedSeries.IsVisible && visibleSeriesCount == 0)
            {
                // Became hidden
                OnParameterHasVisibleSeriesChanged(parameterSetControllerIdentifier, false);
            }
        }

        /// <summary>
        /// Collapses every axis, the shared one included; a redraw follows only in plot mode.
        /// </summary>
        private void HideYAxes()
        {
            foreach (var yaxis in YAxes)
            {
                yaxis.Visibility = Visibility.Collapsed;
            }

            if (ShowAsPlot)
            {
                RequestUpdateDisplay();
            }
        }

        /// <summary>
        /// The series keys "CMin" and "CMax" mark critical limit lines, and "WMin" and "WMax" in
        /// IsWarningLimit mark warning limit lines.
        /// </summary>
        private bool IsCriticalLimit(string seriesKey)
        {
            return seriesKey.Equals("CMin") || seriesKey.Equals("CMax");
        }

        /// <summary>
        /// Limit keys get dashed lines without markers and no visibility handler; every other key
        /// is treated as a statistic series.
        /// </summary>
        private bool IsLimit(string seriesKey)
        {
            return IsWarningLimit(seriesKey) || IsCriticalLimit(seriesKey);
        }

        private bool IsWarningLimit(string seriesKey)
        {
            return seriesKey.Equals("WMin") || seriesKey.Equals("WMax");
        }

        /// <summary>
        /// Records the parameter's state, shows or hides its limit lines to match, then updates the
        /// axes. With separate axes the parameter's own axis follows; with a shared axis the range
        /// is recomputed, so hidden parameters stop widening it. All axis work is skipped while
        /// ShowYAxis is false.
        /// </summary>
        private void OnParameterHasVisibleSeriesChanged(string parameterSetControllerIdentifier, bool isVisible)
        {
            if (isVisible)
            {
                // Remove does nothing when the id is not listed.
                parametersWithAllSeriesHidden.Remove(parameterSetControllerIdentifier);
            }
            else
            {
                parametersWithAllSeriesHidden.Add(parameterSetControllerIdentifier);
            }

            RenderableSeriesViewModels
                .Where(rs => rs.StyleKey.Equals("LimitSeriesStyle") && ((LineRenderableSeriesViewModel)rs).Tag.ToString().Equals(parameterSetControllerIdentifier))
                .ForEachDo(s =>
                {
                    s.IsVisible = isVisible;
                });

            if (ShowYAxis)
            {
                if (!ShareYAxis)
                {
                    // A missing axis is logged as an error and does not throw.
                    var yAxisForParameter = YAxes.FirstOrDefault(y => y.Id.Equals(parameterSetControllerIdentifier));
                    if (yAxisForParameter != null)
                    {
                        yAxisForParameter.Visibility = GetVisibility(isVisible);
                    }
                    else
                    {
                        logger.Error("Summary Display Plot - Could not find axis for " + parameterSetControllerIdentifier);
                    }
                }
                else
                {
                    RefreshSharedYAxisRange();
                }
            }
        }

        /// <summary>
        /// In auto mode the range spans the lowest DisplayMinimum and the highest DisplayMaximum of
        /// the primary session's controllers whose parameter still has a visible series: limits 0
        /// to 100 and -5 to 50 give -5 to 100. Manual mode, a missing primary session or no such
        /// controllers fall back to the manual bounds, 0 to 100 by default.
        /// </summary>
        private void RefreshSharedYAxisRange()
        {
            // This method exists because we want the shared axes to also respect the visibilty toggle.
            // So we can't use the OnYAxisMaximumChanged and Minimum handlers to update the y-axis range.
            if (AutoSetSharedYAxisDisplayRange)
            {
                if (CompositeSessionContainerController?.PrimaryCompositeSession == null)
                {
                    // If composite session is null sometimes parameters can't be accessed or cause a null exception.
                    SafelyUpdateVisibleRange(SharedYAxisDisplayMinimum, SharedYAxisDisplayMaximum);
                    return;
                }

                // Only controllers of the primary composite session count, so limits from other
                // sessions never widen the shared axis.
                var parameterControllers = ParameterSetProvider.ParameterSetControllers.Where(psc => !parametersWithAllSeriesHidden.Contains(psc.InstanceIdentifier.ToString()))
                                        .SelectMany(psc => psc.ParameterControllers.Where(pc => pc.CompositeSessionKey.Equals(CompositeSessionContainerController.PrimaryCompositeSession.Key))).ToArray();

                if (!parameterControllers.Any())
                {
                    SafelyUpdateVisibleRange(SharedYAxisDisplayMinimum, SharedYAxisDisplayMaximum);
                    return;
                }

                // Min and Max here run on a non-empty array, since the empty case returned just
                // above.
                var minimum = parameterControllers.Min(pc => pc.DisplayMinimum);
                var maximum = parameterControllers.Max(pc => pc.DisplayMaximum);

                SafelyUpdateVisibleRange(minimum, maximum);
            }
            else
            {
                SafelyUpdateVisibleRange(SharedYAxisDisplayMinimum, SharedYAxisDisplayMaximum);
            }
        }

        /// <summary>
        /// The shared axis is visible only while sharing. A per-parameter axis is visible only
        /// while not sharing and while its parameter has a visible series. ShareYAxis is read once
        /// for the whole loop.
        /// </summary>
        private void RefreshYAxes()
        {
            var shouldShareYAxis = ShareYAxis;
            foreach (var yAxis in YAxes)
            {
                yAxis.Visibility = yAxis.Equals(sharedYAxis) ? 
                                                GetVisibility(shouldShareYAxis) 
                                                : GetVisibility(!shouldShareYAxis && !parametersWithAllSeriesHidden.Contains(yAxis.Id));
            }

            if (ShowAsPlot)
            {
                RequestUpdateDisplay();
            }
        }

        /// <summary>
        /// Orders the two writes by comparing the new minimum with the current maximum. Range 0 to
        /// 10 and new bounds 20 to 30: 20 is at least 10, so Max goes first, giving 0 to 30, and
        /// then Min gives 20 to 30. Narrowing 0 to 100 down to 10 to 50 sets Min first and then
        /// Max.
        /// </summary>
        private void SafelyUpdateVisibleRange(double min, double max)
        {
            if (min >= (double)sharedYAxis.VisibleRange.Max)
            {
                sharedYAxis.VisibleRange.Max = max;
                sharedYAxis.VisibleRange.Min = min;
            }
            else
            {
                sharedYAxis.VisibleRange.Min = min;
                sharedYAxis.VisibleRange.Max = max;
            }
        }

        /// <summary>
        /// Runs on the work queue with the interval converted from AutoDataRefreshRateHz, and
        /// updates the throttler and the data handler together.
        /// </summary>
        private void SetUpdateFrequencyHertz(IProcessorContext context, TimeSpan value)
        {
            workThrottler.UpdateInterval = value;
            summaryDisplayDataHandler.SetUpdateFrequencyHertz(value);
        }

        /// <summary>
        /// Flips the end-of-straight flag on every parameter controller in the selected parameter's
        /// set, then asks the handler for statistics and tells it that the columns changed. A
        /// redraw is requested here only in table mode.
        /// </summary>
        private void ToggleEndOfStraightOptionForSelectedParameter()
        {
            var selectedParameter = GetSelectedParameter();

            var parameters = parameterSetProvider.GetParentParameterSetController(selectedParameter).ParameterControllers;

            foreach (var p in parameters)
            {
                var eosStatistics = p.GetValue<bool>(nameof(PluginDisplayPropertyOptions.EndOfStraightStatisticsToDisplay));
                eosStatistics = !eosStatistics;
                p.SetValue(nameof(PluginDisplayPropertyOptions.EndOfStraightStatisticsToDisplay), eosStatistics);
            }

            summaryDisplayDataHandler.RequestStatistics();
            summaryDisplayDataHandler.OnStatisticsColumnsChanged();

            if (!ShowAsPlot)
            {
                RequestUpdateDisplay();
            }
        }

        /// <summary>
        /// XOR flips a single flag: Minimum|Mean toggled with Mean gives Minimum, and Minimum
        /// toggled with Mean gives Minimum|Mean. The flip is applied to each controller of the
        /// selected parameter's set, then statistics are requested and the column change is
        /// reported.
        /// </summary>
        private void ToggleStatsOptionForSelectedParameter(StatisticOption flagToToggle)
        {
            var selectedParameter = GetSelectedParameter();

            var parameters = parameterSetProvider.GetParentParameterSetController(selectedParameter).ParameterControllers;

            foreach (var p in parameters)
            {
                var stats = p.GetValue<StatisticOption>(nameof(PluginDisplayPropertyOptions.StatisticsToDisplay));
                stats ^= flagToToggle;
                p.SetValue(nameof(PluginDisplayPropertyOptions.StatisticsToDisplay), stats);
            }

            summaryDisplayDataHandler.RequestStatistics();
            summaryDisplayDataHandler.OnStatisticsColumnsChanged();
            if (!ShowAsPlot)
            {
                RequestUpdateDisplay();
            }
        }

        /// <summary>
        /// Handles this view model's own PropertyChanged. Table style properties restyle the
        /// control, RowHeight also reloads the table data, and SnapshotFileFormat rewrites the
        /// snapshot filename's extension.
        /// </summary>
        private void UpdatePropertyRelatedItems(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(BackgroundColor):
                case nameof(DataGridColumnHeaderHeight):
                case nameof(DataGridColumnHeaderColour):
                case nameof(DataGridColumnHeaderTextColour):
                case nameof(ShowLapNumber):
                case nameof(ShowLapName):
                case nameof(ShowLapTime):
                case nameof(GridTextFontFamily):
                case nameof(GridTextFontSize):
                case nameof(ShowGrid):
                case nameof(GridColour):
                case nameof(DefaultRowBackColourPrimary):
                case nameof(DefaultRowTextColourPrimary):
                case nameof(DefaultRowBackColourSecondary):
                case nameof(DefaultRowTextColourSecondary):
                    SummaryControl?.UpdateStyleFromViewModel();
                    break;
                case nameof(RowHeight):
                    SummaryControl?.UpdateStyleFromViewModel();
                    // Reloads the current table copy so the rows are laid out again at the new
                    // height.
                    SummaryControl?.SetDataSource(tableBuilder.GetThreadSafeCopyOfTable(), false, false);
                    break;
                case nameof(SnapshotFileFormat):
                    // Replaces everything after the last dot, or appends when there is no dot:
                    // "run.txt" with XML becomes "run.xml", and "run" becomes "run.xml".
                    var filename = SnapshotFilename;
                    var extension = SnapshotFileFormat == PluginDisplayPropertyOptions.SnapshotFileFormat.XML ? ".xml" : ".txt";
                    var extensionIndex = filename.LastIndexOf('.');
                    if (extensionIndex == -1)
                    {
                        filename += extension;
                    }
                    else
                    {
                        filename = filename.Substring(0, extensionIndex) + extension;
                    }

                    SnapshotFilename = filename;
                    break;
            }
        }

        /// <summary>
        /// The interval is enqueued rather than applied here, so SetUpdateFrequencyHertz changes it
        /// on the work queue.
        /// </summary>
        private void UpdateUiThrottleRate()
        {
            WorkQueue.Enqueue(UpdateFrequencyHertzWorkId, AutoDataRefreshRateHz.ConvertToTimeSpan());
        }

        /// <summary>
        /// On the dispatcher, updates only the first axis whose Id equals the controller's parent
        /// set id. Bounds with the minimum above the maximum are skipped, an
        /// InvalidOperationException is logged as a warning, and the shared range is refreshed
        /// afterwards even when no axis matched.
        /// </summary>
        private void UpdateYAxisRange(IParameterController paramController)
        {
            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher,() =>
                                                    {
                                                        foreach (var yAxis in
                                                            YAxes.Where(
                                                                yAxis =>
                                                                    yAxis.Id ==
                                                                    paramController.ParentInstanceIdentifier
                                                                        .ToString()))
                                                        {
                                                            try
                                                            {
                                                                var newMin = paramController.DisplayMinimum;
                                                                var newMax = paramController.DisplayMaximum;

                                                                if (newMin <= newMax)
                                                                {
                                                                    // Same ordering as SafelyUpdateVisibleRange: range 0
                                                                    // to 10 and new bounds 20 to 30 fail this test, so
                                                                    // Max becomes 30 before Min becomes 20.
                                                                    if (newMin <= (double) yAxis.VisibleRange.Max)
                                                                    {
                                                                        yAxis.VisibleRange.Min = newMin;
                                                                        yAxis.VisibleRange.Max = newMax;
                                                                    }
                                                                    else
                                                                    {
                                                                        yAxis.VisibleRange.Max = newMax;
                                                                        yAxis.VisibleRange.Min = newMin;
                                                                    }
                                                                }
                                                            }
                                                            catch (InvalidOperationException e)
                                                            {
                                                                logger.Warning(
                                                                    "Display Maximum/Minimums were not within a valid range.",
                                                                    e);
                                                            }

                                                            // Stops after the first matching axis.
                                                            break;
                                                        }

                                                        // If Y axis should be shared,
                                                        // then might need to update the shared Y-axis visible range.
                                                        RefreshSharedYAxisRange();
                                                    });
        }
        #endregion

        #region Background color
        /// <summary>
        /// Reads a stored string color, or None when no value is stored.
        /// </summary>
        private string DisplayBackgroundColor => GetPropertyValue(None);

        /// <summary>
        /// When a DisplayBackgroundColor string is stored, the getter removes it from the model,
        /// assigns it to BackgroundColor through the setter and returns it. Later reads find None
        /// and return the stored BackgroundColor, black by default.
        /// </summary>
        public override AtlasColor BackgroundColor
        {
            get
            {
                var displayBackgroundColor = DisplayBackgroundColor;
                if (displayBackgroundColor != None)
                {
                    Model.RemoveValue(nameof(DisplayBackgroundColor));
                    return BackgroundColor = new AtlasColor(displayBackgroundColor);
                }
                return GetPropertyValue(AtlasColors.Black, nameof(BackgroundColor));
            }
            set
            {
                SetPropertyValue(BackgroundColor, value, nameof(BackgroundColor));
            }
        }
        #endregion

        #region Primary session events
        /// <summary>
        /// Requests a redraw while there are no parameter sets, so the display shows empty, and
        /// refreshes the lap labels. When an old primary session existed, the series are cleared on
        /// the dispatcher before a redraw for the new session is requested.
        /// </summary>
        private void HandleCompositeSessionControllerPrimarySessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
        {
            if (ShouldDisplayUpdate() && !ParameterSetProvider.ParameterSetControllers.Any())
            {
                // As long as there are no filled parameter set controllers, we should retrieve data and update the display to show none
                RequestUpdateDisplay();
            }

            XAxisLabelProvider.SetLapNumbers(CompositeSessionContainerController.PrimaryCompositeSession);

            if (e.OldPrimaryCompositeSessionController != null)
            {
                Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher,() =>
                                                        {
                                                            ClearRenderableSeriesViewModels();                                                            
                                                            RequestUpdateDisplay();
                                                        });
            }
        }

        /// <summary>
        /// Only plot mode with FixedLapCount LiveOnly reacts to state changes; the table and the
        /// other lap options ignore them here.
        /// </summary>
        private void HandleCompositeSessionControllerPrimarySessionStateChanged(object sender, SessionStateChangedEventArgs e)
        {
            if (ShowAsPlot)
            {
                // When this widget is displayed as a plot, do not rely on PrimaryCompositeSessionChanged event or
                // NewLapAdded event (since these may not happen immediately) - refresh the plot as soon as new data is received.
                if (FixedLapCount.Equals(FixedLapCountOption.LiveOnly))
                {
                    // This needs to be reinstated to make the plot refresh on an incomplete lap when max number of laps option is LiveOnly.
                    RequestUpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Lap labels follow each new lap. A redraw is requested here only while there are no
        /// parameter sets.
        /// </summary>
        private void HandleDataHandlerNewLapAdded(object sender, EventArgs e)
        {
            XAxisLabelProvider.SetLapNumbers(CompositeSessionContainerController.PrimaryCompositeSession);

            if (!ParameterSetProvider.ParameterSetControllers.Any())
            {
                // As long as there are no filled parameter set controllers, we should retrieve data and update the display to show none
                RequestUpdateDisplay();
            }
        }

        /// <summary>
        /// Every statistics refresh from the handler requests a redraw in either mode.
        /// </summary>
        private void HandleDataHandlerStatisticsRefreshed(object sender, EventArgs e)
        {
            RequestUpdateDisplay();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// After the base call, hands the flag to the statistics controller. It returns when the
        /// display cannot update, clears the display when there is no primary session, and
        /// otherwise asks the handler to refresh all parameters.
        /// </summary>
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            statisticsController.ShouldUpdate = ShouldRetrieveData;

            if (!ShouldDisplayUpdate())
            {
                return;
            }

            var compositeSessionController = CompositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(compositeSessionController))
            {
                ClearDisplay();
                return;
            }

            summaryDisplayDataHandler.RefreshAllParameters();
        }

        /// <summary>
        /// Detaches from the current container before the base method runs;
        /// OnCompositeSessionContainerChanged attaches to the new one.
        /// </summary>
        protected override void OnCompositeSessionContainerChanging()
        {
            ReleaseCompositeSessionContainerSubscriptions();
            base.OnCompositeSessionContainerChanging();
        }

        /// <summary>
        /// Handles a null container. Called both when the container changes and on dispose.
        /// </summary>
        private void ReleaseCompositeSessionContainerSubscriptions()
        {
            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionChanged -=
                    HandleCompositeSessionControllerPrimarySessionChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionStateChanged -=
                    HandleCompositeSessionControllerPrimarySessionStateChanged;
            }
        }

        /// <summary>
        /// When the display can update, clears it and requests a redraw if there are no parameter
        /// sets. It then sets lap labels, which may be from a null session, attaches the two
        /// session handlers and passes the possibly null container to the data handler.
        /// </summary>
        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();

            if (ShouldDisplayUpdate())
            {
                ClearDisplay();
                if (!ParameterSetProvider.ParameterSetControllers.Any())
                {
                    // As long as there are no filled parameter set controllers, we should retrieve data and update the display to show none
                    RequestUpdateDisplay();
                }
            }

            var compositeSessionController = CompositeSessionContainerController;
            XAxisLabelProvider.SetLapNumbers(compositeSessionController?.PrimaryCompositeSession);

            if (compositeSessionController != null)
            {
                compositeSessionController.PrimaryCompositeSessionChanged +=
                    HandleCompositeSessionControllerPrimarySessionChanged;
                compositeSessionController.PrimaryCompositeSessionStateChanged +=
                    HandleCompositeSessionControllerPrimarySessionStateChanged;
            }

            summaryDisplayDataHandler.OnCompositeSessionContainerChanged(compositeSessionController);
        }
        #endregion

        #region Context menu related
        /// <summary>
        /// Gets the context menu items for this display (called by the base class).
        /// </summary>
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            // Auto-resize, refresh parameter and snapshot appear only in table mode. Refresh table
            // and the keyboard shortcuts appear in both modes. The toggle names the mode being
            // switched to, the base class items follow it, and copy to clipboard comes last.
            var result = new List<IContextMenuItemViewModel>();

            if (!ShowAsPlot)
            {
                result.Add(contextMenuManager.CreateMenuItem(Resources.ContextMenuItemAutoResizeColumnsTitle, null, false, ContextMenuAutoResizeColumnsCommand));
                result.Add(contextMenuManager.CreateMenuSeparator());
                result.Add(contextMenuManager.CreateMenuItem(Resources.ContextMenuItemRefreshParameterTitle, null, false, ContextMenuRefreshParameterCommand));
            }

            result.Add(contextMenuManager.CreateMenuItem(Resources.ContextMenuItemRefreshTableTitle, null, false, ContextMenuRefreshTableCommand));
            result.Add(contextMenuManager.CreateMenuSeparator());

            if (!ShowAsPlot)
            {
                result.Add(contextMenuManager.CreateMenuItem(Resources.ContextMenuItemSnapshotToDataFileTitle, null, false, ContextMenuSnapshotToDataFileCommand));
            }
            result.AddRange(this.GetContextMenuKeyboardShortcutsItemsForDisplay(!ShowAsPlot));
            result.Add(contextMenuManager.CreateMenuSeparator());

            result.Add(contextMenuManager.CreateMenuItem(ShowAsPlot ? Resources.ContextMenuItemShowAsDataGridTitle : Resources.ContextMenuItemShowAsPlotTitle, null, false, ContextMenuToggleDisplayMode));
            result.AddRange(base.GetContextMenuItemsForDisplay());
            result.Add(contextMenuManager.CreateMenuItem(Resources.ContextMenuItemCopyToClipboardTitle, null, false, ContextMenuCopyToClipboard));

            return result;
        }

        /// <summary>
        /// Marks the matching primary controller as selected and clears the others; the parameter
        /// commands later read that selection through GetSelectedParameter. Returns null when there
        /// are no controllers or none matches. Check marks come from the StatisticsToDisplay flags
        /// and the separate end-of-straight flag.
        /// </summary>
        private List<IContextMenuItemViewModel> GetContextMenuItemsForParameter(Guid parameterInstanceId)
        {          
            if (parameterSetProvider.AvailablePrimaryParameterControllers == null || parameterSetProvider.AvailablePrimaryParameterControllers.Count == 0)
            {
                return null;
            }

            IParameterController selectedParameter = null;
            foreach (var v in parameterSetProvider.AvailablePrimaryParameterControllers)
            {
                if (v.InstanceIdentifier == parameterInstanceId)
                {
                    selectedParameter = v;
                    v.IsSelected = true;
                }
                else
                {
                    v.IsSelected = false;
                }
            }

            if (selectedParameter == null)
            {
                return null;
            }

            var stats = selectedParameter.GetValue<StatisticOption>(
                nameof(PluginDisplayPropertyOptions.StatisticsToDisplay));
            var eosStatOption =
                selectedParameter.GetValue<bool>(
                    nameof(PluginDisplayPropertyOptions.EndOfStraightStatisticsToDisplay));

            var menuItems = new List<IContextMenuItemViewModel>()
                                        {
                                            contextMenuManager.CreateMenuItem("Parameter Properties", null, false, ContextMenuShowParameterPropertiesCommand),
                                            contextMenuManager.CreateMenuSeparator()
                                        };

            var minMenuItem = contextMenuManager.CreateMenuItem("Min", null, true, ContextMenuSetParameterPropertiesOptionsMinCommand);
            minMenuItem.IsChecked = stats.HasFlag(StatisticOption.Minimum);
            menuItems.Add(minMenuItem);

            var maxMenuItem = contextMenuManager.CreateMenuItem("Max", null, true, ContextMenuSetParameterPropertiesOptionsMaxCommand);
            maxMenuItem.IsChecked = stats.HasFlag(StatisticOption.Maximum);
            menuItems.Add(maxMenuItem);

            var meanMenuItem = contextMenuManager.CreateMenuItem("Mean", null, true, ContextMenuSetParameterPropertiesOptionsMeanCommand);
            meanMenuItem.IsChecked = stats.HasFlag(StatisticOption.Mean);
            menuItems.Add(meanMenuItem);

            var startMenuItem = contextMenuManager.CreateMenuItem("Start", null, true, ContextMenuSetParameterPropertiesOptionsStartCommand);
            startMenuItem.IsChecked = stats.HasFlag(StatisticOption.Start);
            menuItems.Add(startMenuItem);

            var endMenuItem = contextMenuManager.CreateMenuItem("End", null, true, ContextMenuSetParameterPropertiesOptionsEndCommand);
            endMenuItem.IsChecked = stats.HasFlag(StatisticOption.End);
            menuItems.Add(endMenuItem);

            var endOfStraightMenuItem = contextMenuManager.CreateMenuItem("End of straight", null, true, ContextMenuSetParameterPropertiesOptionsEndOfStraightCommand);
            endOfStraightMenuItem.IsChecked = eosStatOption;
            menuItems.Add(endOfStraightMenuItem);

            var changeMenuItem = contextMenuManager.CreateMenuItem("Change", null, true, ContextMenuSetParameterPropertiesOptionsChangeCommand);
            changeMenuItem.IsChecked = stats.HasFlag(StatisticOption.Change);
            menuItems.Add(changeMenuItem);

            var rangeMenuItem = contextMenuManager.CreateMenuItem("Range", null, true, ContextMenuSetParameterPropertiesOptionsRangeCommand);
            rangeMenuItem.IsChecked = stats.HasFlag(StatisticOption.Range);
            menuItems.Add(rangeMenuItem);

            var absoluteMeanMenuItem = contextMenuManager.CreateMenuItem("Absolute Mean", null, true, ContextMenuSetParameterPropertiesOptionsAbsoluteMeanCommand);
            absoluteMeanMenuItem.IsChecked = stats.HasFlag(StatisticOption.AbsoluteMean);
            menuItems.Add(absoluteMeanMenuItem);

            var geometricMeanMenuItem = contextMenuManager.CreateMenuItem("Geometric Mean", null, true, ContextMenuSetParameterPropertiesOptionsGeometricMeanCommand);
            geometricMeanMenuItem.IsChecked = stats.HasFlag(StatisticOption.GeometricMean);
            menuItems.Add(geometricMeanMenuItem);

            var standardDeviationMenuItem = contextMenuManager.CreateMenuItem("Standard Deviation", null, true, ContextMenuSetParameterPropertiesOptionsStdDevCommand);
            standardDeviationMenuItem.IsChecked = stats.HasFlag(StatisticOption.StandardDeviation);
            menuItems.Add(standardDeviationMenuItem);

            var slopeMenuItem = contextMenuManager.CreateMenuItem("Slope", null, true, ContextMenuSetParameterPropertiesOptionsSlopeCommand);
            slopeMenuItem.IsChecked = stats.HasFlag(StatisticOption.Slope);
            menuItems.Add(slopeMenuItem);

            var slopeInterceptMenuItem = contextMenuManager.CreateMenuItem("Slope Intercept", null, true, ContextMenuSetParameterPropertiesOptionsSlopeInterceptCommand);
            slopeInterceptMenuItem.IsChecked = stats.HasFlag(StatisticOption.SlopeIntercept);
            menuItems.Add(slopeInterceptMenuItem);

            var slopeRSquaredMenuItem = contextMenuManager.CreateMenuItem("Slope R Squared", null, true, ContextMenuSetParameterPropertiesOptionsSlopeRSquaredCommand);
            slopeRSquaredMenuItem.IsChecked = stats.HasFlag(StatisticOption.SlopeRSquared);
            menuItems.Add(slopeRSquaredMenuItem);

            return menuItems;
        }

        private string GetNewSnapshotFilePath()
        {
            var fileExtesion = SnapshotFileFormat == PluginDisplayPropertyOptions.SnapshotFileFormat.XML ? ".xml" : ".txt";
            return SnapshotFileHelper.GenerateFileName(logger, signalBus, Display.DisplayType, Title, "\\Example Vendor\\ATLAS 10\\Snapshots", fileExtesion, SnapshotFileHelper.FileGenerationType.Snapshot);
        }

        /// <summary>
        /// Rewrites the whole collection under the lock, so a binding sees either the old items or
        /// the new ones.
        /// </summary>
        public void InitialiseContextMenu()
        {
            lock (contextMenuItemsLock)
            {
                ContextMenuItems.ClearAndAddRange(GetContextMenuItemsForDisplay());
            }
        }

        public void InitialiseContextMenuForParameters(Guid parameterInstanceId)
        {
            lock (contextMenuItemsLock)
            {
                ContextMenuItems.ClearAndAddRange(GetContextMenuItemsForParameter(parameterInstanceId));
            }
        }

        #region Execute Commands Related
        /// <summary>
        /// Acts on the selection made when the parameter's context menu was built.
        /// </summary>
        private void ExecuteShowParameterPropertiesFromContextMenu()
        {
            var selectedParameter = GetSelectedParameter();
            ShowParameterProperties(selectedParameter.InstanceIdentifier, true);
        }

        private void ExecuteAutoResizeColumnsFromContextMenu()
        {
            SummaryControl.AutoResizeColumns();
        }

        /// <summary>
        /// Refreshes only the selected parameter, and only when the display can process and a
        /// primary session exists.
        /// </summary>
        private void ExecuteRefreshParameterFromContextMenu()
        {
            var compositeSessionController = CompositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(compositeSessionController))
            {
                return;
            }

            summaryDisplayDataHandler.RefreshParameter(GetSelectedParameter());
        }

        /// <summary>
        /// Logs both the attempt and an early return, then asks the handler to recompute every
        /// parameter.
        /// </summary>
        private void ExecuteRefreshTableFromContextMenu()
        {
            var compositeSessionController = CompositeSessionContainerController;
            logger.Information("Attempt to Refresh Data manually in Summary Display");
            if (!ShouldDisplayProcessingExecute(compositeSessionController))
            {
                logger.Information("Early return in attempt to manually refresh Summary Display");
                return;
            }

            summaryDisplayDataHandler.RefreshAllParameters();
        }

        /// <summary>
        /// Collects headers for the lap columns that are shown, in the order number, name, time,
        /// and passes them with the parameters and their enabled statistics. Nothing is copied when
        /// the control returns null.
        /// </summary>
        private void ExecuteCopyToClipboardFromContextMenu()
        {
            var tableColumnStrings = new List<string>();

            if (ShowLapNumber)
            {
                tableColumnStrings.Add(Resources.ColumnHeaderLap);
            }

            if (ShowLapName)
            {
                tableColumnStrings.Add(Resources.ColumnHeaderLapName);
            }

            if (ShowLapTime)
            {
                tableColumnStrings.Add(Resources.ColumnHeaderLapTime);
            }

            var data = SummaryControl.GetSummaryDisplayContents(tableColumnStrings, tableBuilder.GetParametersAndEnabledStatistics());

            if (data != null) clipboardService.CopyToClipboard(data.GetText());
        }

        /// <summary>
        /// The ShowAsPlot setter requests the redraw; the context menu switches its entries the
        /// next time it is built.
        /// </summary>
        private void ExecuteToggleDisplayModeFromContextMenu()
        {
            ShowAsPlot = !ShowAsPlot;
        }

        /// <summary>
        /// Each handler from here on toggles one StatisticOption flag through
        /// ToggleStatsOptionForSelectedParameter; end of straight instead flips its own boolean.
        /// </summary>
        private void ExecuteChangeParameterOptionMin()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.Minimum);
        }

        private void ExecuteChangeParameterOptionMax()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.Maximum);
        }

        private void ExecuteChangeParameterOptionMean()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.Mean);
        }

        private void ExecuteChangeParameterOptionStart()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.Start);
        }

        private void ExecuteChangeParameterOptionEnd()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.End);
        }

        private void ExecuteChangeParameterOptionEndOfStraight()
        {
            ToggleEndOfStraightOptionForSelectedParameter();
        }

        private void ExecuteChangeParameterOptionChange()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.Change);
        }

        private void ExecuteChangeParameterOptionRange()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.Range);
        }

        private void ExecuteChangeParameterOptionAbsMean()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.AbsoluteMean);
        }

        private void ExecuteChangeParameterOptionGeoMean()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.GeometricMean);
        }

        private void ExecuteChangeParameterOptionStdDev()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.StandardDeviation);
        }

        private void ExecuteChangeParameterOptionSlope()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.Slope);
        }

        private void ExecuteChangeParameterOptionSlopeIntercept()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.SlopeIntercept);
        }

        private void ExecuteChangeParameterOptionSlopeR2()
        {
            ToggleStatsOptionForSelectedParameter(StatisticOption.SlopeRSquared);
        }
        #endregion
        #endregion

        #region Data Table Display Properties
        /// <summary>
        /// This setter and its table-styling siblings return early when nothing changes and restyle
        /// SummaryControl directly; UpdatePropertyRelatedItems also lists the same property names.
        /// </summary>
        public int DataGridColumnHeaderHeight
        {
            get { return GetPropertyValue(18, nameof(DataGridColumnHeaderHeight)); }
            set
            {
                if (DataGridColumnHeaderHeight == value) return;
                SetPropertyValue(value, nameof(DataGridColumnHeaderHeight));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }

        public string DataGridColumnHeaderColour
        {
            get { return GetPropertyValue("#FF888585", nameof(DataGridColumnHeaderColour)); }
            set
            {
                if (DataGridColumnHeaderColour == value) return;
                SetPropertyValue(value, nameof(DataGridColumnHeaderColour));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }

        public string DataGridColumnHeaderTextColour
        {
            get { return GetPropertyValue("#FF000000", nameof(DataGridColumnHeaderTextColour)); }
            set
            {
                if (DataGridColumnHeaderTextColour == value) return;
                SetPropertyValue(value, nameof(DataGridColumnHeaderTextColour));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }

        /// <summary>
        /// The lap column flags request a redraw only in table mode, since RebuildPlot is not
        /// passed them.
        /// </summary>
        public bool ShowLapNumber
        {
            get { return GetPropertyValue(true, nameof(ShowLapNumber)); }
            set
            {
                if (SetPropertyValue(ShowLapNumber, value) && !ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public bool ShowLapName
        {
            get { return GetPropertyValue(true, nameof(ShowLapName)); }
            set
            {
                if (SetPropertyValue(ShowLapName, value) && !ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public bool ShowLapTime
        {
            get { return GetPropertyValue(true, nameof(ShowLapTime)); }
            set
            {
                if (SetPropertyValue(ShowLapTime, value) && !ShowAsPlot)
                {
                    RequestUpdateDisplay();
                }
            }
        }

        public string GridTextFontFamily
        {
            get { return GetPropertyValue("Segoe UI", nameof(GridTextFontFamily)); }
            set
            {
                if (GridTextFontFamily == value) return;
                SetPropertyValue(value, nameof(GridTextFontFamily));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }

        public int GridTextFontSize
        {
            get { return GetPropertyValue(8, nameof(GridTextFontSize)); }
            set
            {
                if (GridTextFontSize == value) return;
                SetPropertyValue(value, nameof(GridTextFontSize));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }

        public bool ShowGrid
        {
            get { return GetPropertyValue(true, nameof(ShowGrid)); }
            set
            {
                if (ShowGrid == value) return;
                SetPropertyValue(value, nameof(ShowGrid));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }

        public string GridColour
        {
            get { return GetPropertyValue("#FF565656", nameof(GridColour)); }
            set
            {
                if (GridColour == value) return;
                SetPropertyValue(value, nameof(GridColour));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }

        /// <summary>
        /// Besides restyling, resends the current table copy so that rows are laid out at the new
        /// height; skipped while no control is attached.
        /// </summary>
        public int RowHeight
        {
            get { return GetPropertyValue(18, nameof(RowHeight)); }
            set
            {
                if (RowHeight == value) return;
                SetPropertyValue(value, nameof(RowHeight));
                if (SummaryControl != null)
                {
                    SummaryControl.UpdateStyleFromViewModel();
                    SummaryControl.SetDataSource(tableBuilder.GetThreadSafeCopyOfTable(), false, false);
                }
            }
        }

        public string DefaultRowBackColourPrimary
        {
            get { return GetPropertyValue("#FF1C1C1C", nameof(DefaultRowBackColourPrimary)); }
            set
            {
                if (DefaultRowBackColourPrimary == value) return;
                SetPropertyValue(value, nameof(DefaultRowBackColourPrimary));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }

        public string DefaultRowBackColourSecondary
        {
            get { return GetPropertyValue("#FF0F0F0F", nameof(DefaultRowBackColourSecondary)); }
            set
            {
                if (DefaultRowBackColourSecondary == value) return;
                SetPropertyValue(value, nameof(DefaultRowBackColourSecondary));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }

        public string DefaultRowTextColourPrimary
        {
            get { return GetPropertyValue("#FFF2F2F2", nameof(DefaultRowTextColourPrimary)); }
            set
            {
                if (DefaultRowTextColourPrimary == value) return;
                SetPropertyValue(value, nameof(DefaultRowTextColourPrimary));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }

        public string DefaultRowTextColourSecondary
        {
            get { return GetPropertyValue("#FFE6E6E6", nameof(DefaultRowTextColourSecondary)); }
            set
            {
                if (DefaultRowTextColourSecondary == value) return;
                SetPropertyValue(value, nameof(DefaultRowTextColourSecondary));
                SummaryControl.UpdateStyleFromViewModel();
            }
        }
        #endregion

        #region Export Snapshot Properties
        /// <summary>
        /// This property and the other export settings read from the data handler. Each setter
        /// writes the handler first and then stores the value with SetPropertyValue.
        /// </summary>
        public bool IncludeHiddenColumns
        {
            get
            {
                return summaryDisplayDataHandler.IncludeHiddenColumns;
            }
            set
            {
                if (IncludeHiddenColumns == value)
                    return;
                summaryDisplayDataHandler.IncludeHiddenColumns = value;
                SetPropertyValue(value, nameof(IncludeHiddenColumns));
            }
        }

        public bool ExportColumnHeaders
        {
            get
            {
                return summaryDisplayDataHandler.ExportColumnHeaders;
            }
            set
            {
                if (ExportColumnHeaders == value)
                    return;
                summaryDisplayDataHandler.ExportColumnHeaders = value;
                SetPropertyValue(value, nameof(ExportColumnHeaders));
            }
        }

        public PluginDisplayPropertyOptions.SnapshotFileFormat SnapshotFileFormat
        {
            get
            {
                return summaryDisplayDataHandler.SnapshotFileFormat;
            }
            set
            {
                if (SnapshotFileFormat == value)
                    return;
                summaryDisplayDataHandler.SnapshotFileFormat = value;
                SetPropertyValue(value, nameof(SnapshotFileFormat));
            }
        }

        public PluginDisplayPropertyOptions.SnapshotExportType SnapshotExportType
        {
            get
            {
                return summaryDisplayDataHandler.SnapshotExportType;
            }
            set
            {
                if (value == SnapshotExportType)
                    return;
                summaryDisplayDataHandler.SnapshotExportType = value;
                SetPropertyValue(value, nameof(SnapshotExportType));
            }
        }

        /// <summary>
        /// The value corrected by EnsureFilenameHasCorrectExtension for the current format is what
        /// gets compared and stored.
        /// </summary>
        public string SnapshotFilename
        {
            get
            {
                return summaryDisplayDataHandler.SnapshotFilename;
            }
            set
            {
                var correctedValue = SnapshotFileHelper.EnsureFilenameHasCorrectExtension(value, SnapshotFileFormat);
                if (correctedValue == SnapshotFilename)
                    return;
                summaryDisplayDataHandler.SnapshotFilename = correctedValue;
                SetPropertyValue(correctedValue, nameof(SnapshotFilename));
            }
        }

        public bool AutomaticSnapshots
        {
            get
            {
                return summaryDisplayDataHandler.AutomaticSnapshots;
            }
            set
            {
                if (value == AutomaticSnapshots)
                    return;
                summaryDisplayDataHandler.AutomaticSnapshots = value;
                SetPropertyValue(value, nameof(AutomaticSnapshots));
            }
        }
        #endregion

        #region Event Handlers

        #region Parameter Controller Events
        /// <summary>
        /// A change to either display limit resizes that parameter's axis and then the shared
        /// range.
        /// </summary>
        private void HandleParameterControllerDisplayMaximumChanged(object sender, ValueChangedEventArgs<double> e)
        {
            UpdateYAxisRange((IParameterController)sender);
        }

        private void HandleParameterControllerDisplayMinimumChanged(object sender, ValueChangedEventArgs<double> e)
        {
            UpdateYAxisRange((IParameterController)sender);
        }

        /// <summary>
        /// Names, colors and limits are used in both modes, so these handlers redraw without
        /// checking ShowAsPlot.
        /// </summary>
        private void HandleParameterControllerDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            RequestUpdateDisplay();
        }

        /// <summary>
        /// Detaches every handler from a controller that has been disposed.
        /// </summary>
        private void HandleParameterControllerDisposed(object sender, EventArgs e)
        {
            var parameterController = (IParameterController)sender;

            UnsubscribeFromParameterControllerEvents(parameterController);
        }

        private void HandleParameterControllerColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
        {
            RequestUpdateDisplay();
        }

        private void HandleParameterControllerConditionalLimitsChanged(object sender, ValueChangedEventArgs<double> e)
        {
            RequestUpdateDisplay();
        }

        private void HandleParameterControllerShowConditionalLimitsChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            RequestUpdateDisplay();
        }

        /// <summary>
        /// A new data source or weighting changes the statistics themselves, so the handler
        /// recomputes this parameter rather than only redrawing.
        /// </summary>
        private void HandlerParameterControllerUnderlyingDataSourceChanged(object sender, EventArgs e)
        {
            var parameterController = (IParameterController)sender;
            summaryDisplayDataHandler.RefreshParameter(parameterController);
        }

        private void HandleParameterControllerWeightedStatisticsChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            var parameterController = (IParameterController)sender;
            summaryDisplayDataHandler.RefreshParameter(parameterController);
        }
        #endregion

        /// <summary>
        /// Format strings affect the table text only.
        /// </summary>
        private void HandleParamControllerFormatStringChanged(object sender, ValueChangedEventArgs<string> e)
        {
            if (!ShowAsPlot)
            {
                RequestUpdateDisplay();
            }
        }

        /// <summary>
        /// Re-reads the controller's display limits into its axis and the shared range.
        /// </summary>
        private void HandleParameterControllerIsAvailableChanged(object sender, IsAvailableChangedEventArgs e)
        {
            UpdateYAxisRange((IParameterController)sender);
        }

        /// <summary>
        /// Shading properties affect only the table, so other model changes and plot mode are
        /// ignored.
        /// </summary>
        private void HandleParameterControllerModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!ShowAsPlot)
            {
                if (e.PropertyName == nameof(PluginDisplayPropertyOptions.ShowShading)
                    || e.PropertyName == nameof(PluginDisplayPropertyOptions.ShadingColorPrimary)
                    || e.PropertyName == nameof(PluginDisplayPropertyOptions.ShadingColorSecondary))
                {
                    RequestUpdateDisplay();
                }
            }
        }

        private void HandleParameterSetProviderDisplayIndexesRefreshed(object sender, EventArgs e)
        {
            RequestUpdateDisplay();
        }

        /// <summary>
        /// The local variable hides the field, so the nine handlers are detached from whichever
        /// provider raised Disposed.
        /// </summary>
        private void HandleParameterSetProviderDisposed(object sender, EventArgs e)
        {
            var parameterSetProvider = (IParameterSetProvider)sender;

            parameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterSetControllerAdded -= HandleParameterSetProviderParameterSetControllerAdded;
            parameterSetProvider.ParameterSetControllerRemoved -= HandleParameterSetProviderParameterSetControllerRemoved;
            parameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            parameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
            parameterSetProvider.ParameterControllerCleared -= HandleParameterSetProviderParameterControllerCleared;

            parameterSetProvider.AllParameterSetControllersSyncedToSession -= HandleParameterSetProviderParameterSetControllersSyncedToSession;
            parameterSetProvider.ParameterSetControllerSyncedToSession -= HandleParameterSetProviderParameterSetControllersSyncedToSession;
        }

        private void HandleParameterSetProviderParameterSetControllersSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            var compositeSessionController = CompositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(compositeSessionController))
            {
                return;
            }
            //Request refresh of statistics here instead of rebuildtabandsendtodisplay to do it a little less often
            summaryDisplayDataHandler.RequestStatistics();
        }

        /// <summary>
        /// Attaches sixteen handlers, every one of which UnsubscribeFromParameterControllerEvents
        /// removes again. Default values are synced before the axis range is read.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            var parameterController = e.Parameter;

            parameterController.Disposed += HandleParameterControllerDisposed;
            parameterController.FormatStringChanged += HandleParamControllerFormatStringChanged;
            parameterController.DisplayNameChanged += HandleParameterControllerDisplayNameChanged;
            parameterController.ModelPropertyChanged += HandleParameterControllerModelPropertyChanged;
            parameterController.CriticalMinimumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameterController.CriticalMaximumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameterController.WarningMinimumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameterController.WarningMaximumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameterController.ShowCriticalLimitsChanged += HandleParameterControllerShowConditionalLimitsChanged;
            parameterController.ShowWarningLimitsChanged += HandleParameterControllerShowConditionalLimitsChanged;
            parameterController.UnderlyingDataSourceChanged += HandlerParameterControllerUnderlyingDataSourceChanged;
            parameterController.DisplayMinimumChanged += HandleParameterControllerDisplayMinimumChanged;
            parameterController.DisplayMaximumChanged += HandleParameterControllerDisplayMaximumChanged;
            parameterController.IsAvailableChanged += HandleParameterControllerIsAvailableChanged;
            parameterController.ColorChanged += HandleParameterControllerColorChanged;
            parameterController.WeightedStatisticsChanged += HandleParameterControllerWeightedStatisticsChanged;

            DefaultParameterPropertySynchroniser.SyncDefaultValues(parameterController);

            var compositeSessionKey = parameterController.CompositeSessionKey;
            // Only controllers of the primary session size the axis.
            if (compositeSessionKey == CompositeSessionContainerController?.PrimaryCompositeSession?.Key)
            {
                UpdateYAxisRange(parameterController);
            }
        }

        /// <summary>
        /// Each new parameter set gets its own axis.
        /// </summary>
        private void HandleParameterSetProviderParameterSetControllerAdded(object sender, ParameterSetControllerEventArgs e)
        {
            var parameterSetController = e.ParameterSetController;
            CreateParameterYAxis(parameterSetController);
        }

        /// <summary>
        /// Removes the set's axis and its double-click handler. When the removed parameter's
        /// display maximum or minimum matched the shared axis bound, that bound is taken from the
        /// remaining non-shared axes: a shared range of 0 to 100 set by removed A, with B's axis at
        /// 0 to 50, becomes 0 to 50.
        /// </summary>
        private void HandleParameterSetProviderParameterSetControllerRemoved(object sender,
                                                                  ParameterSetControllerEventArgs e)
        {
            var parameterSetController = e.ParameterSetController;

            // Remove the corresponding y-axis
            for (var y = YAxes.Count - 1; y >= 0; y--)
            {
                if (YAxes[y].Id != parameterSetController.InstanceIdentifier.ToString()) continue;

                ((NumericAxis)YAxes[y]).MouseDoubleClick -= HandleYAxisMouseDoubleClick;
                YAxes.RemoveAt(y);

                var parameterController = parameterSetController.Primary;

                if (parameterController != null)
                {
                    // Remove the high and low range if it was from the removed y-axis.
                    // NOTE: This series of checks is used to check if the removed series was the same as the visible range
                    // (so that we can remove the corresponding range). This relies on the fact that floating point comparisons
                    // are really nearly equal checks (so for example, 100 != 1e35 - 1e35 + 100) on most architectures whereas
                    // this is not necessarily the case on x86.
                    if (sharedYAxis?.VisibleRange == null)
                    {
                        break;
                    }

                    if (Math.Abs(parameterController.DisplayMaximum - (double)sharedYAxis.VisibleRange.Max) < double.Epsilon)
                    {
                        // Remove this value from the maximum if the upper limit was this.
                        var otherYAxes = YAxes.Where(y => !y.Equals(sharedYAxis)).ToList();
                        if (otherYAxes.Any())
                        {
                            sharedYAxis.VisibleRange.Max = otherYAxes.Max(y => y.VisibleRange.Max);
                        }
                    }

                    if (Math.Abs(parameterController.DisplayMinimum - (double)sharedYAxis.VisibleRange.Min) < double.Epsilon)
                    {
                        var otherYAxes = YAxes.Where(y => !y.Equals(sharedYAxis)).ToList();
                        if (!otherYAxes.Any())
                        {
                            break;
                        }

                        sharedYAxis.VisibleRange.Min = otherYAxes.Min(y => y.VisibleRange.Min);
                    }

                    // Once found it through, we shouldn't keep searching
                    break;
                }
            }
        }

        /// <summary>
        /// Detaches the handlers first; the axis update then runs only for primary-session
        /// controllers.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            var parameterController = e.Parameter;

            UnsubscribeFromParameterControllerEvents(parameterController);

            var compositeSessionKey = parameterController.CompositeSessionKey;
            if (compositeSessionKey == CompositeSessionContainerController?.PrimaryCompositeSession?.Key)
            {
                UpdateYAxisRange(parameterController);
            }
        }

        /// <summary>
        /// A cleared controller only loses its handlers; axes are left as they are.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerCleared(object sender, ParameterControllerEventArgs e)
        {
            var parameterController = e.Parameter;

            UnsubscribeFromParameterControllerEvents(parameterController);
        }

        /// <summary>
        /// Clears the display only when the display can update, the unloaded session belongs to
        /// this display's container and no primary session remains.
        /// </summary>
        private void HandleSessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            if (!ShouldDisplayUpdate())
            {
                return;
            }

            var compositeSessionController = CompositeSessionContainerController;

            if (compositeSessionController == null)
            {
                return;
            }

            if (e.CompositeSessionContainerInstanceIdentifier != compositeSessionController.InstanceIdentifier)
            {
                return;
            }

            if (!IsPrimaryCompositeSessionAvailable(compositeSessionController))
            {
                ClearDisplay();
            }
        }

        /// <summary>
        /// Selects only the set whose id equals this axis's Id, then opens the parameter properties
        /// at plugin display level.
        /// </summary>
        private void HandleYAxisMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var yAxis = (NumericAxis)sender;

            var selectedParameterSetController = ParameterSetProvider.ParameterSetControllers.First(psc => psc.InstanceIdentifier.ToString().Equals(yAxis.Id));

            ParameterSetProvider.ParameterSetControllers.ForEachDo(psc => psc.IsSelected = false);
            selectedParameterSetController.IsSelected = true;

            parameterPropertiesController.ShowParameterProperties(PropertyLevel.PluginDisplay, ParameterPropertiesViewName);
        }
        #endregion

        #region Other Event Subscriptions/Unsubscriptions
        /// <summary>
        /// Called from ProcessModel once the handler is set; the snapshot command binds
        /// RequestSnapshot to that handler instance at creation.
        /// </summary>
        private void InitialiseCommands()
        {
            ContextMenuShowParameterPropertiesCommand = new DelegateCommand(ExecuteShowParameterPropertiesFromContextMenu);
            ContextMenuSnapshotToDataFileCommand = new DelegateCommand(summaryDisplayDataHandler.RequestSnapshot);
            ContextMenuAutoResizeColumnsCommand = new DelegateCommand(ExecuteAutoResizeColumnsFromContextMenu);
            ContextMenuRefreshParameterCommand = new DelegateCommand(ExecuteRefreshParameterFromContextMenu);
            ContextMenuRefreshTableCommand = new DelegateCommand(ExecuteRefreshTableFromContextMenu);
            ContextMenuToggleDisplayMode = new DelegateCommand(ExecuteToggleDisplayModeFromContextMenu);
            ContextMenuCopyToClipboard = new DelegateCommand(ExecuteCopyToClipboardFromContextMenu);
            ContextMenuSetParameterPropertiesOptionsMinCommand = new DelegateCommand(ExecuteChangeParameterOptionMin);
            ContextMenuSetParameterPropertiesOptionsMaxCommand = new DelegateCommand(ExecuteChangeParameterOptionMax);
            ContextMenuSetParameterPropertiesOptionsMeanCommand = new DelegateCommand(ExecuteChangeParameterOptionMean);
            ContextMenuSetParameterPropertiesOptionsStartCommand = new DelegateCommand(ExecuteChangeParameterOptionStart);
            ContextMenuSetParameterPropertiesOptionsEndCommand = new DelegateCommand(ExecuteChangeParameterOptionEnd);
            ContextMenuSetParameterPropertiesOptionsEndOfStraightCommand = new DelegateCommand(ExecuteChangeParameterOptionEndOfStraight);
            ContextMenuSetParameterPropertiesOptionsChangeCommand = new DelegateCommand(ExecuteChangeParameterOptionChange);
            ContextMenuSetParameterPropertiesOptionsRangeCommand = new DelegateCommand(ExecuteChangeParameterOptionRange);
            ContextMenuSetParameterPropertiesOptionsAbsoluteMeanCommand = new DelegateCommand(ExecuteChangeParameterOptionAbsMean);
            ContextMenuSetParameterPropertiesOptionsGeometricMeanCommand = new DelegateCommand(ExecuteChangeParameterOptionGeoMean);
            ContextMenuSetParameterPropertiesOptionsStdDevCommand = new DelegateCommand(ExecuteChangeParameterOptionStdDev);
            ContextMenuSetParameterPropertiesOptionsSlopeCommand = new DelegateCommand(ExecuteChangeParameterOptionSlope);
            ContextMenuSetParameterPropertiesOptionsSlopeInterceptCommand = new DelegateCommand(ExecuteChangeParameterOptionSlopeIntercept);
            ContextMenuSetParameterPropertiesOptionsSlopeRSquaredCommand = new DelegateCommand(ExecuteChangeParameterOptionSlopeR2);
        }

        /// <summary>
        /// Called from OnInitialised; parameterSetProvider must already be set by ProcessModel.
        /// </summary>
        private void SubscribeToEvents()
        {
            sessionService.CompositeSessionUnloaded += HandleSessionServiceCompositeSessionUnloaded;

            // When the parameter set provider has changed we want to handle changes on the parameter controllers, so this is saying
            // for let me know when the parameter set provider has changed, then we can handle the rest.
            parameterSetProvider.Disposed += HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed += HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterSetControllerAdded += HandleParameterSetProviderParameterSetControllerAdded;

            parameterSetProvider.ParameterSetControllerRemoved += HandleParameterSetProviderParameterSetControllerRemoved;

            parameterSetProvider.ParameterControllerAdded += HandleParameterSetProviderParameterControllerAdded;

            parameterSetProvider.ParameterControllerRemoved += HandleParameterSetProviderParameterControllerRemoved;

            parameterSetProvider.ParameterControllerCleared += HandleParameterSetProviderParameterControllerCleared;

            parameterSetProvider.AllParameterSetControllersSyncedToSession += HandleParameterSetProviderParameterSetControllersSyncedToSession;
            parameterSetProvider.ParameterSetControllerSyncedToSession += HandleParameterSetProviderParameterSetControllersSyncedToSession;

            summaryDisplayDataHandler.StatisticsRefreshed += HandleDataHandlerStatisticsRefreshed;
            summaryDisplayDataHandler.NewLapAdded += HandleDataHandlerNewLapAdded;
        }

        /// <summary>
        /// Copies the handler's export settings and lap-hiding option through this view model's
        /// setters. Each setter compares with its getter and returns on no change, and for the
        /// export settings the getter reads the handler itself.
        /// </summary>
        private void SyncWithDataHandlerProperties()
        {
            AutomaticSnapshots = summaryDisplayDataHandler.AutomaticSnapshots;
            SnapshotFilename = summaryDisplayDataHandler.SnapshotFilename;
            SnapshotFileFormat = summaryDisplayDataHandler.SnapshotFileFormat;
            SnapshotExportType = summaryDisplayDataHandler.SnapshotExportType;
            ExportColumnHeaders = summaryDisplayDataHandler.ExportColumnHeaders;
            IncludeHiddenColumns = summaryDisplayDataHandler.IncludeHiddenColumns;
            HideLapsOption = summaryDisplayDataHandler.HideLapsOption;
        }

        /// <summary>
        /// Called on dispose to detach from the session service, the provider and the data handler.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            sessionService.CompositeSessionUnloaded -= HandleSessionServiceCompositeSessionUnloaded;

            parameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterSetControllerAdded -= HandleParameterSetProviderParameterSetControllerAdded;
            parameterSetProvider.ParameterSetControllerRemoved -= HandleParameterSetProviderParameterSetControllerRemoved;
            parameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            parameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;

            summaryDisplayDataHandler.StatisticsRefreshed -= HandleDataHandlerStatisticsRefreshed;
            summaryDisplayDataHandler.NewLapAdded -= HandleDataHandlerNewLapAdded;
        }

        private void UnsubscribeFromParameterControllerEvents(IParameterController parameterController)
        {
            parameterController.Disposed -= HandleParameterControllerDisposed;
            parameterController.FormatStringChanged -= HandleParamControllerFormatStringChanged;
            parameterController.DisplayNameChanged -= HandleParameterControllerDisplayNameChanged;
            parameterController.ModelPropertyChanged -= HandleParameterControllerModelPropertyChanged;
            parameterController.CriticalMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.CriticalMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.WarningMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.WarningMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.ShowCriticalLimitsChanged -= HandleParameterControllerShowConditionalLimitsChanged;
            parameterController.ShowWarningLimitsChanged -= HandleParameterControllerShowConditionalLimitsChanged;
            parameterController.UnderlyingDataSourceChanged -= HandlerParameterControllerUnderlyingDataSourceChanged;
            parameterController.DisplayMinimumChanged -= HandleParameterControllerDisplayMinimumChanged;
            parameterController.DisplayMaximumChanged -= HandleParameterControllerDisplayMaximumChanged;
            parameterController.IsAvailableChanged -= HandleParameterControllerIsAvailableChanged;
            parameterController.ColorChanged -= HandleParameterControllerColorChanged;
            parameterController.WeightedStatisticsChanged -= HandleParameterControllerWeightedStatisticsChanged;
        }
        #endregion

        #region Convenience Methods
        /// <summary>
        /// A null container counts as having no primary session.
        /// </summary>
        private bool IsPrimaryCompositeSessionAvailable(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (compositeSessionContainerController == null)
            {
                return false;
            }

            return compositeSessionContainerController.IsPrimaryCompositeSessionAvailable();
        }

        /// <summary>
        /// True only when the display can update and a primary session is available.
        /// </summary>
        public bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return ShouldDisplayUpdate() && IsPrimaryCompositeSessionAvailable(compositeSessionContainerController);
        }

        /// <summary>
        /// Needs a target, which is an attached table control or plot mode, and also requires that
        /// the view model is not disposed and that data should be retrieved.
        /// </summary>
        private bool ShouldDisplayUpdate()
        {
            return (SummaryControl != null || ShowAsPlot) && !IsDisposed && ShouldRetrieveData;
        }
        #endregion

        /// <summary>
        /// A change is pushed to the handler before the base value, and turning it on requests a
        /// redraw so the display catches up.
        /// </summary>
        public override bool ShouldRetrieveData
        {
            get => base.ShouldRetrieveData;

            set
            {
                if (base.ShouldRetrieveData != value)
                {
                    summaryDisplayDataHandler.ShouldRetrieveDataForDisplay = value;
                    base.ShouldRetrieveData = value;
                    if (value)
                    {
                        RequestUpdateDisplay();
                    }
                }
            }
        }

        /// <summary>
        /// The getter defaults to an empty list; the setter writes straight to Display rather than
        /// through SetPropertyValue.
        /// </summary>
        public IList<int> ColumnWidths
        {
            get => GetPropertyValue(new List<int>());
            set => Display.SetValue(nameof(ColumnWidths), value);
        }

        /// <summary>
        /// Looks only at ParameterControllers[0] of each set that has available controllers,
        /// selecting the one with the matching id and deselecting the rest. forceShow then opens
        /// the panel.
        /// </summary>
        public void ShowParameterProperties(Guid parameterInstanceId, bool forceShow)
        {
            if (parameterSetProvider?.ParameterSetControllers == null)
            {
                return;
            }

            foreach (var parameterSetController in parameterSetProvider.ParameterSetControllers)
            {
                if (parameterSetController == null || parameterSetController.AvailableParameterControllers.Count == 0)
                {
                    continue;
                }

                // Apparently each parameter set controller only has one parameter controller.
                var parameterController = parameterSetController.ParameterControllers[0];

                parameterController.IsSelected = false;

                if (parameterController.InstanceIdentifier == parameterInstanceId)
                {
                    parameterController.IsSelected = true;
                }
            }

            if (forceShow)
            {
                ShowParameterProperties();
            }
        }

        public int SelectedRow { get; set; }

        #region WorkQueueUpdateableViewModelBase overrides
        /// <summary>
        /// Cancels queued work first, then removes the handler from the service, detaches every
        /// subscription, disposes the services it created, clears the series and finally calls the
        /// base.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            CancelWorkQueues(true);
            summaryDisplayDataHandlerService.RemoveDataHandler(summaryDisplayDataHandler);
            ReleaseCompositeSessionContainerSubscriptions();
            UnsubscribeFromEvents();
            keyHandlingService.Dispose();
            statisticsController.Dispose();
            ClearRenderableSeriesViewModels();
            base.OnDisposeManagedResources();
        }
        #endregion

        #region IDisplayViewModel related overrides
        public override string DisplayPropertiesViewName => Resources.DisplayPropertiesViewName;

        public override string ParameterPropertiesViewName => Resources.ParameterPropertiesViewName;

        public override string Key => "SummaryDisplay";
        #endregion

        #region Commands
        /// <summary>
        /// Displays the display properties.
        /// </summary>
        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            // Key input meant for another view model is ignored.
            if (keyInputInfo.ViewModelId != InstanceIdentifier)
                return;

            DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName, PropertyLevel.PluginDisplay);
        }
        #endregion

        #region IKeyHandlingSupportedViewModel methods
        /// <summary>
        /// Registers all hotkeys supported by this view model with the external key handling service.
        /// </summary>
        private void RegisterApplicationHotKeys()
        {
            // Binds the ShowDisplayProperties key command to LaunchDisplayProperties.
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties,
                                                        LaunchDisplayProperties);
        }
        #endregion

        #region Parameter Properties
        /// <summary>
        /// Opens the parameter properties at plugin display level for whatever is currently
        /// selected.
        /// </summary>
        private void ShowParameterProperties()
        {
            parameterPropertiesController.ShowParameterProperties(PropertyLevel.PluginDisplay, ParameterPropertiesViewName);
        }
        #endregion
    }
}
