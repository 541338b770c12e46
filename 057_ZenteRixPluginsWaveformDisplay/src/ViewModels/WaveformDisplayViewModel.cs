/*
 * Backs a waveform display with bindable settings and a print-preview flow. The constructor builds
 * its collaborators through the waveform factory and passes this instance to them as the session
 * validator. The display cache, timebase validator and the two x-axis assistants are shared, so
 * the event data service, data ranges and data requests managers, scene and scene controller all
 * see the same state. Print preview records the panner state and pauses the panner, then
 * subscribes to the hidden-parameters print option. Executing the print afterwards resumes the
 * panner when the recorded state allows it. Most public settings are kept through GetPropertyValue
 * and SetPropertyValue, with a default supplied on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Extensions;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.AxisMapping;
using ZenteRix.Api.Presentation.CommandSignalHandlers;
using ZenteRix.Api.Presentation.Configuration;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Automation.Api;
using ISessionService = ZenteRix.Api.Data.Sessions.ISessionService;
using IWorkbookService = ZenteRix.Api.Presentation.Workbooks.IWorkbookService;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.CommandSignalHandlers;
using ZenteRix.Platform.Presentation.Wpf.PrintOptions;
using ZenteRix.Platform.Properties;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.WaveformDisplay.Graphics;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRanges;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.EventVisibility;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;
using ZenteRix.Plugins.WaveformDisplay.Models.Legend;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.Models.Zoom;
using ZenteRix.Plugins.WaveformDisplay.Services;
using ZenteRix.Plugins.WaveformDisplay.Signals;
using SELNEVO.Core;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
	internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel, ISessionValidator, IAutomationRangeValueControl,
		IDroppable, IKeyHandlingSupported, IUpdateable, IStatisticsSettings, IDockableDisplay, IDisplayPrivateTimeBase, IXAxisMappingConsumer,
		IAutomationServiceProvider<IWaveformDisplayService>
	{
		private const int DefaultLegendFontSize = 12;
		private const int ThrottleLegendUpdateIntervalMilliseconds = 200;
		private const string EnabledStatistics = "EnabledStatistics";
		/// <summary>
		/// Named values for a boolean filter argument, so that call sites read as regular or
		/// inverted filtering rather than as a bare false or true.
		/// </summary>
		private const bool WithRegularFilter = false;
		private const bool WithInvertedFilter = true;
		/// <summary>
		/// Multiplier that raises a value by five percent, for example 200 times 1.05 gives 210.
		/// </summary>
		private const double FivePercent = 1.05;

		private readonly IActiveDisplayManager activeDisplayManager;
		private readonly ICircuitInformationProvider circuitInformationProvider;
		private readonly IClipboardService clipboardService;
		private readonly IInvalidateThrottleFactory invalidateThrottleFactory;
		private readonly List<PrintOption> printOptions = new();
		private readonly List<CompositeSessionKey> compositeSessionKeys;
		private readonly IContextMenuManager contextMenuManager;
		private readonly IDataRangesManager dataRangesManager;
		private readonly IDataRequestsManager dataRequestsManager;
		private readonly IXAxisMappingInstance defaultXAxisMappingInstance;
		private readonly IDisplayCache displayCache;
		private readonly IGenericXAxisAssistant distanceXAxisAssistant;
		private readonly IEventDataService eventDataService;
		private readonly IEventFilterProvider eventFilterProvider;
		private readonly IEventFilterService eventFilterService;
		private readonly IEventMarkerTooltipManager eventMarkerTooltipManager;
		private readonly EventRetrievalAndVisibility eventRetrievalAndVisibility;
		private readonly IWaveformFactory factory;
		private readonly IGenericXAxisAssistant genericXAxisAssistant;
		private readonly IKeyHandlingService keyHandlingService;
		private readonly LapMarkerPool lapMarkerPool;
		private readonly LegendConfiguration legendConfiguration;
		private readonly IMaskedEventsViewModel maskedEventsViewModel;
		private readonly IParameterPropertyCache parameterPropertyCache;
		private readonly IParameterSetProvider parameterSetProvider;
		private readonly IPerformanceSettingsProvider performanceSettingsProvider;
		private readonly IWaveformScene scene;
		private readonly IWaveformSceneController sceneController;
		/// <summary>
		/// Session identifiers already subscribed, guarded by sessionSubscriptionLock; being a set,
		/// adding the same identifier twice leaves one entry.
		/// </summary>
		private readonly HashSet<CompositeSessionIdentifier> sessionsSubscriptions;
		private readonly object sessionSubscriptionLock;
		private readonly ISessionService sessionService;
		private readonly IStatisticsController statisticsController;
		private readonly StatisticsManager statisticsManager;
		private readonly TimebasePanAndZoomAssistant timebaseHelper;
		private readonly ITimebaseValidator timebaseValidator;
		private readonly TimeDeltaController timeDeltaController;
		private readonly object lockRedrawDisplay = new();
		private readonly ITraceHighlighter traceHighlighter;
		private readonly IUpdateLoop updateLoop;
		private readonly IWaveformConfigurationService waveformConfigurationService;
		private readonly IWaveformPrintOptionsService waveformPrintOptionsService;
		private readonly IWindowLoader windowLoader;
		private readonly IWorkbookService workbookService;
		private readonly IXAxisMappingsController xAxisMappingsController;
		private readonly IXAxisMappingSelector xAxisMappingSelector;
		private readonly CompositeDisposable disposables = new();

		private long? currentLapStartTime;
		private ICompositeSessionContainerController compositeSessionContainer;
		private bool isContextMenuOpen;
		private int compositeSessionCount;
		private ZenteRix.Api.StatisticLevel referenceCursorSharedStatisticLevel = ZenteRix.Api.StatisticLevel.None;
		private long referenceCursorStartPoint;
		/// <summary>
		/// The samples the display shows across its width (one a pixel), set from the view.
		/// </summary>
		private int SampleCount { get; set; }

		private bool refreshReferenceCursorStateRequired;

		private CircuitStripeSource? circuitStripeSource;
		private GraphicsCursor cursor;
		private bool dataRangesManagerLapReset;
		private TimeSpan dataRequestsMaximumUpdateInterval;
		private DateNotation dateNotation;
		private string debugInfo;
		private TimeSpan displayRefreshMaximumUpdateInterval;
		private bool? drawLeftToRight, showCircuitStripeLabels;
		private string eventTrackingDefinition;

		private bool inOverlayMode;
		private bool isDisplayActive;
		private bool isDistanceXAxisAssistantSetup;
		private bool isInitialised;
		private bool lapCollectionRequiresUpdate;
		private GraphicsRectangle lastRenderedFrameBorder;

		private int? leftToRightGapPercentage;
		private LeftToRightOverlay? leftToRightOverlay;

		private bool liveGenericZoomLoaded;

		private bool liveZoomLoaded;
		private bool sceneControllerLapReset;
		private bool sceneRequiresRefresh;
		private bool showDebug;
		private bool shutDownInProgress;
		private IInvalidateThrottle<ICompositeSessionContainerController> throttleUpdateLegend;
		private IXAxisMappingAdapter xAxisMappingAdapter;
		private IXAxisMappingInstance xAxisMappingInstance;
		private WaveformDisplayAutomationService waveformDisplayAutomationService;

		/// <summary>
		/// Scaling mode for the grid's Y axis; both the display properties and the scene are
		/// refreshed only when the stored value really changes.
		/// </summary>
		public bool AlignGridYScale
		{
			get => GetPropertyValue(false);
			set
			{
				// SetPropertyValue reports whether the value changed, so assigning the current
				// value does no refresh and no redraw.
				if (SetPropertyValue(AlignGridYScale, value))
				{
					UpdateDisplayProperties();
					scene.InvalidateTheDisplay();
				}
			}
		}

		public bool AllowHistoricReplay
		{
			get => GetPropertyValue(false);
			set => SetPropertyValue(AllowHistoricReplay, value);
		}

		/// <summary>
		/// All returns true for an empty sequence, so this is also true when no parameters are
		/// selected.
		/// </summary>
		private bool AllSelectedParametersAreHidden => GetSelectedParameters().All(pc => pc.IsHidden);

		/// <summary>
		/// In print mode this always returns white, whatever is stored, so printed output keeps a
		/// fixed background.
		/// </summary>
		public override AtlasColor BackgroundColor
		{
			get
			{
				if (IsInPrintMode)
				{
					return AtlasColors.White;
				}
				// A non-default DisplayBackgroundColor is moved into BackgroundColor: the old
				// entry is removed from the model, and the converted colour is written through the
				// setter and returned.
				if (DisplayBackgroundColor != default)
				{
					Model.RemoveValue(nameof(DisplayBackgroundColor));
					return BackgroundColor = DisplayBackgroundColor.ToAtlasColor();
				}
				// Black is the fallback when nothing has been stored.
				return GetPropertyValue(AtlasColors.Black);
			}
			set => SetPropertyValue(BackgroundColor, value);
		}

		/// <summary>
		/// Prefers the cloned identity over the plain identity, and yields null when ScopeIdentity
		/// itself is null.
		/// </summary>
		private string ApplicableScopeIdentity => (ScopeIdentity?.ClonedIdentity ?? ScopeIdentity?.Identity) ?? null;

		private long currentDisplayedEndNanoValue;
		private long currentDisplayedStartNanoValue;
		private IReadOnlyDictionary<string, ISet<string>> currentEventFilters;
		private IEosDataRequestsManager eosDataRequestsManager;


		private long currentXAxisEndNanoValue;
		private long currentXAxisStartNanoValue;



		public bool IsInPrintMode
		{
			// Print mode lives on the scene, so the view model and the renderer always agree on
			// it.
			get { return scene.IsInPrintMode; }
			set { scene.IsInPrintMode = value; }
		}

		public IEnumerable<PrintOption> PrintOptions => printOptions;

		/// <summary>
		/// Joins the title, the first session's recording time and, if that session's summary has a
		/// "Circuit" property, its value. With no sessions both parts are empty, so a title of
		/// "Laps" gives "Laps" followed by two spaces.
		/// </summary>
		public string PrintTitle =>
			$"{Title} {CompositeSessions.FirstOrDefault()?.SessionSummary?.TimeOfRecording} {((CompositeSessions.FirstOrDefault()?.SessionSummary?.Properties.ContainsKey("Circuit") ?? false) ? CompositeSessions.First().SessionSummary.Properties["Circuit"].ToString() : string.Empty)}";

		private bool circuitStripeUpdateRequired;
		/// <summary>
		/// Circuit stripe markers waiting to be drawn; emptied when the stripe is set up again.
		/// </summary>
		private readonly Queue<SectorMarker> circuitStripeInformationQueue = new();


		public event EventHandler ShowDockingAreaEvent;
		private IEnumerable<IParameterController> hiddenParameterControllers = Enumerable.Empty<IParameterController>();
		private IDisposable printEventsSubscription;

		/// <summary>Called if copy to clipboard failed.</summary>
		public void OnCopyToClipboardError(Exception ex)
		{
			Logger.Error("Error occurred copying print preview to clipboard", ex);
			DialogProvider.ShowErrorMessageBox(PlatformResources.CopyToClipboardErrorText, null);
		}

		/// <summary>
		/// Resumes the panner only if the state recorded by OnPrintPreview was Playing or Scanning.
		/// A paused display therefore stays paused after printing.
		/// </summary>
		public void OnPrintExecuted()
		{
			var csContainer = CompositeSessionContainerController;

			if (csContainer == null)
			{
				return;
			}

			// prePrintPannerState starts as Scanning, so a print executed without an earlier
			// preview still calls PlayPanner.
			if (prePrintPannerState == PanningState.Playing || prePrintPannerState == PanningState.Scanning)
			{
				csContainer.PlayPanner();
			}
		}

		public void OnPrintPreview()
		{
			var csContainer = CompositeSessionContainerController;
			if (csContainer == null)
			{
				return;
			}

			// The state is read before PausePanner is called, so it records what was running
			// rather than the paused state.
			prePrintPannerState = csContainer.PannerState();
			csContainer.PausePanner();

			// The distance assistant is set up for the current container before the session
			// details are refreshed, so the preview uses the sessions the display now holds.
			SetupDistanceXAxisMappingAssistantForCurrentContainer();
			SessionDetailsPrintOptionViewModel.RefreshSessionDetails();
			// Each preview replaces the previous print subscription in the disposables collection;
			// the current one is released when that collection is disposed.
			SubscribeToPrintEvents();

			// BackgroundColor depends on IsInPrintMode, so both are raised for the preview to
			// rebind.
			NotifyPropertyChanged(nameof(IsInPrintMode));
			NotifyPropertyChanged(nameof(BackgroundColor));
		}

		public SessionDetailsPrintOptionViewModel SessionDetailsPrintOptionViewModel => waveformPrintOptionsService.SessionDetailsPrintOptionViewModel;

		public WaveformPrintOptionsViewModel WaveformPrintOptionsViewModel => waveformPrintOptionsService.WaveformPrintOptionsViewModel;

		/// <summary>
		/// Does nothing outside print mode. An InvalidOperationException from ApplyEventFilters is
		/// logged at debug level and swallowed, so printing a display with no event filters still
		/// goes ahead.
		/// </summary>
		private void ApplyEventFiltersForPrintMode()
		{
			if (!IsInPrintMode)
			{
				return;
			}

			try
			{
				ApplyEventFilters();
			}
			catch (InvalidOperationException)
			{
				Logger.Debug("The display to print does not have event filters set.");
			}
		}

		/// <summary>
		/// Panner state recorded at the last print preview and read by OnPrintExecuted.
		/// </summary>
		private PanningState prePrintPannerState = PanningState.Scanning;

		/// <summary>
		/// Rebuilds the list from scratch, so calling it again replaces the options rather than
		/// adding to them.
		/// </summary>
		private void 	InitialisePrintOptions()
		{
			printOptions.Clear();
			// The options get a delegate, not the controller, so they read
			// CompositeSessionContainerController when they invoke it and see the container
			// present at that time.
			printOptions.AddRange(waveformPrintOptionsService.CreatePrintOptions(() => CompositeSessionContainerController));
		}

		/// <summary>
		/// When the flag is true, it snapshots every controller that is hidden at that moment
		/// across all parameter sets. It then passes the negated flag with that remembered list.
		/// When the flag is false, the list from the last true call is used again, so the same
		/// controllers are targeted. Before any true call the list is empty and nothing is changed.
		/// </summary>
		private void SetShowHiddenParameters(bool showHiddenParameters)
		{
			if (showHiddenParameters)
			{
				hiddenParameterControllers = parameterSetProvider.ParameterSetControllers
					.SelectMany(psc => psc.ParameterControllers)
					.Where(pc => pc.IsHidden)
					.ToList();
			}

			bool setToShow = !showHiddenParameters;
			SetHiddenStateForParameters(hiddenParameterControllers, setToShow);
		}

		/// <summary>
		/// CompositeDisposable.Remove also disposes the item it removes, so the earlier
		/// ShowHiddenParameters subscription stops before the new one is added.
		/// </summary>
		private void SubscribeToPrintEvents()
		{
			if (printEventsSubscription != null)
			{
				disposables.Remove(printEventsSubscription);
			}
			printEventsSubscription =
				WaveformPrintOptionsViewModel.SubscribeToPropertyChangedEvent(vm => vm.ShowHiddenParameters, SetShowHiddenParameters);
			disposables.Add(printEventsSubscription);
			// Applies the option's current value at once, so the parameters match it without
			// waiting for the first change.
			SetShowHiddenParameters(WaveformPrintOptionsViewModel.ShowHiddenParameters);
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="WaveformDisplayViewModel" /> class.
		/// </summary>
		public WaveformDisplayViewModel(IParameterSetProviderCacheService parameterSetProviderCacheService,
			IParameterPropertiesController parameterPropertiesController,
			IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
			IDefaultXAxisMappingProvider defaultXAxisMappingProvider,
			IDisplayPropertiesController displayPropertiesController,
			IKeyHandlingServiceFactory keyHandlingServiceFactory,
			IInvalidateThrottleFactory invalidateThrottleFactory,
			IShutdownProcessRegistry shutdownProcessRegistry,
			IXAxisMappingsController xAxisMappingsController,
			IActiveDisplayManager activeDisplayManager,
			IParameterSetProvider parameterSetProvider,
			IContextMenuManager contextMenuManager,
			IDispatcherSchedulerProvider dispatcherSchedulerProvider,
			IWindowLoader windowLoader,
			IWorkbookService workbookService,
			IDialogProvider dialogProvider,
			ISessionService sessionService,
			IAtlasMetrics metrics,
			ISignalBus signalBus,
			ILogger logger,
			IWaveformScene scene,
			IWaveformSceneController sceneController,
			IStatisticsControllerFactory statisticsControllerFactory,
			IEventMarkerPopupViewModel eventMarkerPopupViewModel,
			IAutoFitHelper autoFitHelper,
			IUpdateLoop updateLoop,
			IEventFilterProvider eventFilterProvider,
			IEventFilterService eventFilterService,
			IWaveformConfigurationService waveformConfigurationService,
			IEventMarkerTooltipManager eventMarkerTooltipManager,
			ITraceHighlighter traceHighlighter,
			IWaveformFactory factory,
			IMaskedEventsViewModelFactory maskedEventsViewModelFactory,
			IPerformanceSettingsProvider performanceSettingsProvider,
			IConfigurationService configurationService,
			ICircuitService circuitService,
			IWaveformPrintOptionsService waveformPrintOptionsService,
			IPdaService pdaService,
			IClipboardService clipboardService,
			IXAxisMappingSelector xAxisMappingSelector,
			IComponentResolver componentResolver,
			HandlePrintPreviewDisplay printPreviewDisplayHandler,
			HandleSystemPrintDisplay systemPrintDisplayHandler)
			: base(logger, signalBus, metrics, atlasEnvironmentInfoProvider, dialogProvider, contextMenuManager,
				shutdownProcessRegistry, activeDisplayManager, dispatcherSchedulerProvider,
				sessionService, workbookService,
				displayPropertiesController, parameterSetProvider, parameterSetProviderCacheService,
				parameterPropertiesController, windowLoader)
		{
			this.invalidateThrottleFactory = invalidateThrottleFactory;
			this.sessionService = sessionService;
			this.workbookService = workbookService;
			this.activeDisplayManager = activeDisplayManager;
			this.parameterSetProvider = parameterSetProvider;
			this.xAxisMappingsController = xAxisMappingsController;
			// The statistics controller comes from its factory, so this display gets its own
			// controller.
			this.statisticsController = statisticsControllerFactory.Create();
			this.eventFilterProvider = eventFilterProvider;
			this.eventFilterService = eventFilterService;
			this.updateLoop = updateLoop;
			this.windowLoader = windowLoader;
			this.waveformConfigurationService = waveformConfigurationService;
			// The event tracking definition and date notation are read from configuration once,
			// when the display is built.
			eventTrackingDefinition = waveformConfigurationService.GetEventTrackingDefinition();
			dateNotation = waveformConfigurationService.GetDateNotation();
			this.eventMarkerTooltipManager = eventMarkerTooltipManager;
			this.scene = scene;
			maskedEventsViewModel = maskedEventsViewModelFactory.Create();
			this.sceneController = sceneController;
			EventMarkerPopupViewModel = eventMarkerPopupViewModel;
			this.traceHighlighter = traceHighlighter;
			this.factory = factory;
			this.performanceSettingsProvider = performanceSettingsProvider;
			this.waveformPrintOptionsService = waveformPrintOptionsService;
			this.xAxisMappingSelector = xAxisMappingSelector;
			this.clipboardService = clipboardService;
			this.circuitService = circuitService;
			this.componentResolver = componentResolver;

			Statistics = new StatisticsViewModel(SignalBus, InstanceIdentifier, true);


			// The default mapping instance is stored in its field and handed to the parameter set
			// provider in the same expression. The two assistants, the pan and zoom helper and the
			// data requests manager below depend on that field.
			ParameterSetProvider.SetXAxisMappingInstance(defaultXAxisMappingInstance = defaultXAxisMappingProvider.DefaultXAxisMappingInstance);
			xAxisMappingAdapter = this.xAxisMappingsController.DefaultXAxisMapping;

			circuitInformationProvider = new CircuitInformationProvider(
				configurationService,
				circuitService,
				pdaService,
				logger);

			compositeSessionKeys = new List<CompositeSessionKey>();
			// Two separate assistants are built from the same default mapping. The distance one
			// feeds only the circuit stripe data provider and the scene controller. The generic
			// one feeds the timebase validator, display cache and pan and zoom helper.
			genericXAxisAssistant = factory.CreateGenericXAxisAssistant(defaultXAxisMappingInstance);
			distanceXAxisAssistant = factory.CreateGenericXAxisAssistant(defaultXAxisMappingInstance);
			// This instance is passed as the session validator to every collaborator created
			// below.
			ISessionValidator sessionValidator = this;

			eventRetrievalAndVisibility = factory.CreateEventRetrievalAndVisibility();
			parameterPropertyCache = factory.CreateParameterPropertyCache();
			var circuitStripeDataProvider = new CircuitStripeDataProvider(distanceXAxisAssistant);
			timebaseValidator = factory.CreateTimebaseValidator(genericXAxisAssistant, circuitStripeDataProvider);
			// This one cache is shared by the event data service, the data ranges and data
			// requests managers, the scene and the scene controller. Replacing it in one place
			// would leave them out of step.
			displayCache = this.factory.CreateDisplayCache(
				Logger,
				autoFitHelper,
				genericXAxisAssistant,
				timebaseValidator,
				eventRetrievalAndVisibility,
				parameterPropertyCache);

			lapMarkerPool = this.factory.CreateLapMarkerPool();

			// The configured parameter limit is applied before any commands or subscriptions are
			// set up.
			SetMaximumNumberOfParameters(waveformConfigurationService.GetMaximumNumberOfParamters());

			this.contextMenuManager = contextMenuManager;

			keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);
			// The preview key handler is attached as soon as the service exists, ahead of
			// registering the hot keys.
			keyHandlingService.PreviewKeyHandler += HandlePreviewKeyHandler;

			RegisterApplicationHotKeys();
			// Registers this display's shutdown handler under its instance identifier.
			shutdownProcessRegistry.Register(InstanceIdentifier, HandleShutdownDown);

			sessionsSubscriptions = new HashSet<CompositeSessionIdentifier>();
			sessionSubscriptionLock = new object();

			legendConfiguration = factory.CreateLegendConfiguration();
			statisticsManager = factory.CreateStatisticsManager(statisticsController, this.parameterSetProvider, Logger);
			timebaseHelper = factory.CreateTimebasePanAndZoomAssistant(
				sessionValidator,
				DispatcherSchedulerProvider,
				defaultXAxisMappingInstance,
				genericXAxisAssistant,
				base.SignalBus);
			eventDataService = factory.CreateEventDataService(
				sessionValidator,
				eventFilterService,
				eventRetrievalAndVisibility,
				timebaseValidator,
				displayCache,
				this.scene);
			dataRangesManager = factory.CreateDataRangesManager(
				sessionValidator,
				DispatcherSchedulerProvider,
				timebaseValidator,
				displayCache,
				Logger);
			dataRequestsManager = factory.CreateDataRequestsManager(
				sessionValidator,
				this.parameterSetProvider,
				DispatcherSchedulerProvider,
				timebaseValidator,
				displayCache,
				defaultXAxisMappingInstance,
				eventDataService,
				Logger);

			// The handler uses timeDeltaController, which is only assigned near the end of the
			// constructor, so it depends on the property event firing after construction has
			// finished.
			PropertyEvents.Add(nameof(TimeDiffVisible), () =>
			   {
				   timeDeltaController.Visible = GetPropertyValue(false, nameof(TimeDiffVisible));
			   });

			// When nothing is stored the time option falls back to clock time, and the scene is
			// invalidated so the axis labels redraw.
			PropertyEvents.Add(nameof(ShowTimeAs), () =>
			   {
				   this.scene.SetXAxisTimeOption(GetPropertyValue(TimeOption.ClockTime, nameof(ShowTimeAs)));
				   this.scene.InvalidateTheDisplay();
			   });

			InitialiseCommands();
			SubscribeToEvents();
			SubscribeToSignals();

			// The scene is configured before the scene controller, which receives the scene, and
			// scene events are subscribed only after both are set.
			this.scene.SetFromViewModel(sessionValidator, displayCache, timebaseValidator,
			this.parameterSetProvider, parameterPropertyCache, circuitStripeDataProvider);
			this.sceneController.SetFromViewModel(
				InstanceIdentifier,
				sessionValidator,
				this.scene,
				genericXAxisAssistant,
				distanceXAxisAssistant,
				displayCache,
				timebaseHelper,
				timebaseValidator,
				this.parameterSetProvider,
				this.eventMarkerTooltipManager);

			SubscribeToSceneEvents();

			// The delta controller gets this instance and the parameter set provider, and its
			// property changes are observed from here on.
			timeDeltaController = new TimeDeltaController(this, parameterSetProvider);
			timeDeltaController.PropertyChanged += TimeDeltaController_PropertyChanged;

			PropertyChanged += UpdatePropertyRelatedItems;

			// Outside display update signal logic
			Disposables.AddSubscription<StatisticsChanged>(SignalBus, HandleStatisticsChanged,
				x => x.Data.WaveformIdentifier == InstanceIdentifier &&
					!(x.Data.Sender == this),
				DispatcherSchedulerProvider.Dispatcher);

			// The legend window is listed as a display that should not be closed.
			DisplaysNotToClose = new List<string> { Constants.LegendWindowIdentifier };

			// Handle any print commands
			RegisterCommandSignalHandlers(printPreviewDisplayHandler, systemPrintDisplayHandler);
		}

		/// <summary>
		/// Assigned in the constructor from its resolver and circuit service parameters.
		/// </summary>
		private readonly IComponentResolver componentResolver;
		private readonly ICircuitService circuitService;
	}
}
