/*
 * Drives a scatterplot display by keeping three collaborators in step: a scene that renders and
 * handles mouse and keyboard input, a data controller that requests samples for a time range, and
 * a display set provider that groups parameters into x, y and optional z sets. Model-backed
 * properties are read from and written to the workbook model through the base class, then pushed
 * to the scene or the data controller, and sampling changes end in RefreshData. Session events
 * from the base class become scene range and point updates, and a live session that is playing is
 * trimmed to a private interval. The update loop is registered while data retrieval is wanted and
 * is released once both the scene and the controller report shutdown. Disposal detaches every
 * handler before the scene is disposed and set to null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.CommandSignalHandlers;
using ZenteRix.Api.Presentation.Configuration;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Properties;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Status;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.CommandSignalHandlers;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;
using ZenteRix.Platform.Presentation.Wpf.PrintOptions;
using ZenteRix.Platform.Presentation.Wpf.UserControls.VerticalColorBar;
using ZenteRix.Plugins.Scatterplot.Extensions;
using ZenteRix.Plugins.Scatterplot.Input;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Grid;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Signals;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom;
using ZenteRix.Plugins.Scatterplot.ViewModels;
using SELNEVO.Core;
using ScatterplotResources = ZenteRix.Plugins.Scatterplot.Properties.Resources;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    /// <summary>
    /// Display view model that owns one IScatterplotScene, one IScatterplotDataController and one
    /// IScatterplotDisplaySetProvider. It is the update-loop client through IUpdateable and the
    /// print target through IPrintableDisplayViewModel, and it translates model, session, signal
    /// and key events into calls on those three objects.
    /// </summary>
    internal sealed class ScatterplotViewModel : DisplayViewModelBase, IScatterplotViewModel, IPrintableDisplayViewModel, IUpdateable
    {
        private readonly IScatterplotPrintOptionsService scatterplotPrintOptionsService;

        /// <summary>
        /// Upper bound for FixedSampleCount. The setter rejects any value of 0 or less or above
        /// this one, sends a status-bar error and keeps the old value; 1,000,000 is accepted and
        /// 1,000,001 is rejected.
        /// </summary>
        private const int MaximumNumberOfFixedSamples = 1000000;
        /// <summary>
        /// Upper bound in hertz for FixedFrequencyHertz. The accepted range is above 0 up to and
        /// including this value, so 1000 is stored and 1000.5 or 0 is rejected with a status-bar
        /// error.
        /// </summary>
        private const int MaximumFixedFrequency = 1000;
        /// <summary>
        /// Name of a model property that ApplyModelProperties matches; when it is present, the
        /// scene is given the default grid size, grid lines and custom grid size.
        /// </summary>
        private const string IsNew = "IsNew";

        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IColorBarProvider colorBarProvider;
        private readonly IContextMenuManager contextMenuManager;
        private readonly IScatterplotDisplaySetManager displaySetManager;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly ILogger logger;
        private readonly IPerformanceSettingsProvider performanceSettingsProvider;
        private readonly IScatterplotConfigurationService scatterplotConfigurationService;
        private readonly IScatterplotDataController scatterplotDataController;
        private readonly IUpdateLoop updateLoop;
        private readonly IViewService viewService;
        /// <summary>
        /// Several of the fields below cache model-backed properties. Their getters reassign them
        /// from the model and their setters compare against the cached value, so a setter skips the
        /// write only when it matches what a getter last loaded.
        /// </summary>
        private ScatterplotBoundaryLineFit boundaryLineFit;
        private ScatterplotBoundaryLineType boundaryLineType;
        private bool canRedoZoom;
        private bool canUndoZoom;
        private IColorBarControlViewModel colorBarControlViewModel;
        private GraphicsCursor cursor;
        private ScatterplotCursorMode cursorMode;
        private int customGridSize;
        private ScatterplotDataPointMode dataPointMode;
        private TimeSpan dataRequestsMaximumUpdateInterval;
        private string debugInfo;
        private TimeSpan displayRefreshMaximumUpdateInterval;
        private double fixedFrequencyHertz;
        private int fixedSampleCount;
        private float fontSize;
        private GridLines gridLines;
        private GridSize gridSize;
        private bool hasAutoScaledParameters;
        private bool inZoomBox;
        private bool isContextMenuOpen;
        private bool isCursorHidden;
        private bool isDisplayActive;
        private bool isInPlaceReferenceLineMode;
        /// <summary>
        /// isUpdateLoopEnabled records the requested state and isUpdateLoopRegistered records
        /// whether this instance is registered with updateLoop; both are changed only under
        /// updateLoopLock in EnableUpdateLoop and UnregisterUpdateLoop.
        /// </summary>
        private bool isUpdateLoopEnabled;
        private bool isUpdateLoopRegistered;
        /// <summary>
        /// Set by the first read of LivePrivateTimebaseInterval, so the model value is loaded and
        /// pushed to the scene on that first read only.
        /// </summary>
        private bool liveZoomLoaded;
        private ScatterplotDrawStyle primaryDrawStyle;
        private bool showBoundaryLines;
        private bool showDebug;
        private bool showZeroAxis;
        private bool useZAxis;
        private ZoomBoxState zoomBoxState;

        /// <summary>
        /// The flag is stored on the scene, not here. Reads give false when no scene exists, as
        /// after OnDisposeManagedResources sets Scene to null, while the setter needs a scene.
        /// </summary>
        public bool IsInPrintMode
        {
            get { return Scene?.IsInPrintMode ?? false; }
            set { Scene.IsInPrintMode = value; }
        }

        /// <summary>
        /// Filled by InitialisePrintOptions during OnInitialised and exposed through PrintOptions;
        /// it stays empty until then.
        /// </summary>
        private readonly List<PrintOption> printOptions = new();

        public IEnumerable<PrintOption> PrintOptions => printOptions;

        /// <summary>
        /// A display without a title prints with an empty title instead of null.
        /// </summary>
        public string PrintTitle => Title ?? "";

        /// <summary>
        /// True while the user drags on the scene: a zoom box being drawn or the reference line being moved.
        /// </summary>
        private bool IsDragging { get; set; }

        /// <summary>
        /// The number of samples the scene shows across (the width of its plot), as the scene reports it.
        /// </summary>
        private int SampleCount { get; set; }

        public ScatterplotPrintOptionsViewModel ScatterplotPrintOptionsViewModel =>
            scatterplotPrintOptionsService.ScatterplotPrintOptionsViewModel;

        public SessionDetailsPrintOptionViewModel SessionDetailsPrintOptionViewModel =>
            scatterplotPrintOptionsService.SessionDetailsPrintOptionViewModel;

        /// <summary>
        /// Logs the exception and then shows the platform's copy-to-clipboard error text in an
        /// error dialog.
        /// </summary>
        public void OnCopyToClipboardError(Exception ex)
        {
            logger.Error(@"Error occurred copying print preview to clipboard", ex);
            DialogProvider.ShowErrorMessageBox(Platform.Properties.PlatformResources.CopyToClipboardErrorText);
        }

        public void OnPrintExecuted()
        {
        }

        /// <summary>
        /// Prepares the scene for print preview: the panner is paused so the range stops moving,
        /// session details are refreshed, and the ShowHiddenPlots print option is mirrored onto the
        /// scene. Nothing happens when no session container is attached.
        /// </summary>
        public void OnPrintPreview()
        {
            var compositeSessionContainerController = CompositeSessionContainerController;
            if (compositeSessionContainerController == null)
            {
                return;
            }

            compositeSessionContainerController.PausePanner();

            SessionDetailsPrintOptionViewModel.RefreshSessionDetails();

            // The subscription is held in disposables, so it lasts until OnDisposeManagedResources
            // disposes that collection.
            disposables.Add(ScatterplotPrintOptionsViewModel.SubscribeToPropertyChangedEvent(
                vm => vm.ShowHiddenPlots,
                SetShowHiddenPlots));

            // Applies the option's current value now, in addition to the changes the subscription
            // reports later.
            SetShowHiddenPlots(ScatterplotPrintOptionsViewModel.ShowHiddenPlots);

            // IsInPrintMode lives on the scene, so bindings are told to re-read it here after the
            // preview has been prepared.
            NotifyPropertyChanged(nameof(IsInPrintMode));
        }

        /// <summary>
        /// Clearing first means repeated calls leave one set of options. The lambda reads
        /// CompositeSessionContainerController only when an option calls it, so the option sees the
        /// container that is attached at that time.
        /// </summary>
        private void InitialisePrintOptions()
        {
            printOptions.Clear();

            printOptions.AddRange(scatterplotPrintOptionsService.CreatePrintOptions(() => CompositeSessionContainerController));
        }

        private void SetShowHiddenPlots(bool showHiddenParameters)
        {
            Scene.SetShowHiddenPlots(showHiddenParameters);
        }

        /// <summary>
        /// displaySetSetupLock serialises ClearAndSetupDisplaySets, which several event handlers
        /// call; updateLoopLock guards the update-loop flags.
        /// </summary>
        private readonly object displaySetSetupLock = new object();
        private readonly object updateLoopLock = new object();
        /// <summary>
        /// Holds subscriptions made after construction, such as the print option subscription; it
        /// is disposed near the end of OnDisposeManagedResources.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Cached live interval. It starts at -1; the first read of LivePrivateTimebaseInterval
        /// replaces it with the model value, which is 0 when none is stored.
        /// </summary>
        private long liveZoomTimebase = -1L;

        /// <summary>
        /// Stores the services, then creates the display set provider before the data controller,
        /// because the controller is built over that provider. Event subscriptions, hot keys,
        /// signals and commands are all set up before ResetSession, so the scene is already wired
        /// when a session is attached. The print and print-preview command signal handlers are
        /// registered last.
        /// </summary>
        public ScatterplotViewModel(
            ILogger logger,
            ISignalBus signalBus,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IContextMenuManager contextMenuManager,
            IAtlasMetrics metrics,
            IActiveDisplayManager activeDisplayManager,
            IScatterplotScene scene,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IParameterSetProviderCacheService parameterSetProviderCacheService,
            IParameterSetProvider parameterSetProvider,
            IDisplayPropertiesController displayPropertiesController,
            IParameterPropertiesController parameterPropertiesController,
            IShutdownProcessRegistry shutdownProcessRegistry,
            ISessionService sessionService,
            IColorBarProvider colorBarProvider,
            IDialogProvider dialogProvider,
            IWorkbookService workbookService,
            IKeyHandlingServiceFactory keyHandlingServiceFactory,
            IScatterplotDisplaySetManager displaySetManager,
            IScatterplotDisplaySetProviderFactory displaySetProviderFactory,
            IScatterplotDataControllerFactory scatterplotDataControllerFactory,
            IUpdateLoop updateLoop,
            IViewService viewService,
            IDefaultXAxisMappingProvider defaultXAxisMappingProvider,
            IWindowLoader windowLoader,
            IPerformanceSettingsProvider performanceSettingsProvider,
            IScatterplotConfigurationService scatterplotconfigurationService,
            IScatterplotPrintOptionsService scatterplotPrintOptionsService,
            HandlePrintPreviewDisplay printPreviewDisplayHandler,
            HandleSystemPrintDisplay systemPrintDisplayHandler)
            : base(logger, signalBus, metrics, atlasEnvironmentInfoProvider, dialogProvider, contextMenuManager,
                shutdownProcessRegistry, activeDisplayManager, dispatcherSchedulerProvider, sessionService, workbookService,
                displayPropertiesController, parameterSetProvider, parameterSetProviderCacheService,
                parameterPropertiesController, windowLoader)
        {
            this.contextMenuManager = contextMenuManager;
            this.logger = logger;
            this.activeDisplayManager = activeDisplayManager;
            this.colorBarProvider = colorBarProvider;
            Scene = scene;
            this.displaySetManager = displaySetManager;
            this.updateLoop = updateLoop;
            this.viewService = viewService;
            this.performanceSettingsProvider = performanceSettingsProvider;
            scatterplotConfigurationService = scatterplotconfigurationService;
            this.scatterplotPrintOptionsService = scatterplotPrintOptionsService;

            // ParameterSetProvider comes from the base class, so these factory calls rely on the
            // base constructor having already run.
            DisplaySetProvider = displaySetProviderFactory.Create(ParameterSetProvider);
            scatterplotDataController = scatterplotDataControllerFactory.Create(DisplaySetProvider, ParameterSetProvider);

            SetMaximumNumberOfParameters(scatterplotConfigurationService.GetMaximumNumberOfParamters());

            // The key handling service is created for this instance's identifier; several key
            // handlers also compare ViewModelId with InstanceIdentifier.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

            InitialiseModelPropertyEvents();
            SubscribeToSceneEvents();
            SubscribeToDisplaySetManagerEvents();
            RegisterApplicationHotKeys();
            SubscribeToSignals();
            InitialiseCommands();

            // Gives the parameter set provider the default x-axis mapping before ResetSession and
            // the later data requests use it.
            ParameterSetProvider.SetXAxisMappingInstance(defaultXAxisMappingProvider.DefaultXAxisMappingInstance);

            // Returns at once if the base class has not attached a session container yet;
            // OnCompositeSessionContainerChanged calls it again when one arrives.
            ResetSession();
            SubscribeToEvents();

            RegisterCommandSignalHandlers(new IDisplayViewModelCommandSignalHandler[] { printPreviewDisplayHandler, systemPrintDisplayHandler });
        }

        public ICommand AutoscaleCommand { get; set; }

        /// <summary>
        /// In print mode the colour is white. Otherwise a colour still stored under
        /// DisplayBackgroundColor is moved: it is removed from the model, written as
        /// BackgroundColor and returned. Later reads find no such value and return the stored
        /// BackgroundColor, which defaults to black.
        /// </summary>
        public override AtlasColor BackgroundColor
        {
            get
            {
                if (IsInPrintMode)
                {
                    return AtlasColors.White;
                }

                var displayColor = DisplayBackgroundColor;
                // default(Color) is the value that DisplayBackgroundColor returns when nothing is
                // stored, so only a stored colour that differs from it is moved.
                if (displayColor != default(Color))
                {
                    // move colour from workbook display value to the property
                    Model.RemoveValue(nameof(DisplayBackgroundColor));
                    return BackgroundColor = displayColor.ToAtlasColor();
                }

                return GetPropertyValue(AtlasColors.Black);
            }    
            set => SetPropertyValue(BackgroundColor, value);
        }

        public IReadOnlyList<IBestFitLineParameterSet> BestFitLineParameterSets => Scene.BestFitLineParameterSets;

        public ICommand BestFitLinesEditorCommand { get; set; }

        /// <summary>
        /// Defaults to Smooth. The setter compares the new value with the field that the getter
        /// last loaded and writes only when they differ; nothing else reacts to the change here.
        /// </summary>
        public ScatterplotBoundaryLineFit BoundaryLineFit
        {
            get
            {
                boundaryLineFit = GetPropertyValue(ScatterplotBoundaryLineFit.Smooth);

                return boundaryLineFit;
            }
            set
            {
                if (boundaryLineFit == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        /// <summary>
        /// Defaults to All. It uses the same cached compare-then-store pattern as BoundaryLineFit.
        /// </summary>
        public ScatterplotBoundaryLineType BoundaryLineType
        {
            get
            {
                boundaryLineType = GetPropertyValue(ScatterplotBoundaryLineType.All);

                return boundaryLineType;
            }
            set
            {
                if (boundaryLineType == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        public ICommand CancelLinearReferenceCommand { get; set; }

        /// <summary>
        /// Set from the scene's CanRedoZoomChanged event and raises a notification on every set;
        /// GetContextMenuItemsForDisplay reads it to enable the redo item.
        /// </summary>
        public bool CanRedoZoom
        {
            get { return canRedoZoom; }
            set
            {
                canRedoZoom = value;
                NotifyPropertyChanged(nameof(CanRedoZoom));
            }
        }

        /// <summary>
        /// Set from the scene's CanUndoZoomChanged event; both the Undo Zoom and Undo All Zooms
        /// menu items are enabled from it.
        /// </summary>
        public bool CanUndoZoom
        {
            get { return canUndoZoom; }
            set
            {
                canUndoZoom = value;
                NotifyPropertyChanged(nameof(CanUndoZoom));
            }
        }

        /// <summary>
        /// Non-null only while the z axis is in use: ShowColorMap creates it and HideColorMap
        /// detaches its events and sets it back to null.
        /// </summary>
        public IColorBarControlViewModel ColorBarControlViewModel
        {
            get => colorBarControlViewModel;
            set => SetProperty(ref colorBarControlViewModel, value);
        }

        public ICommand ConfirmLinearReferenceCommand { get; set; }

        /// <summary>
        /// Rebuilt on every read, so the menu reflects the zoom, cursor and autoscale flags as they
        /// are when the menu is requested.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> ContextMenuItems => GetContextMenuItemsForDisplay();

        /// <summary>
        /// Defaults to ScatterplotZoomBoxController.DefaultZoom. After a new level is stored, the
        /// scene recomputes the display limits of every display set so the axes follow the zoom.
        /// The scene's ZoomLevelChanged event sets this property through HandleZoomLevelChanged.
        /// </summary>
        public IZoomItem CurrentZoomLevel
        {
            get => GetPropertyValue<IZoomItem>(ScatterplotZoomBoxController.DefaultZoom);
            set
            {
                if (CurrentZoomLevel.Equals(value))
                {
                    return;
                }

                SetPropertyValue(value);

                foreach(var displaySet in DisplaySetProvider.DisplaySets)
                {
                    Scene.UpdateDisplayLimits(displaySet.InstanceIdentifier);
                }
            }
        }

        /// <summary>
        /// Set by HandleInteractionModeChanged for each interaction mode; notifies only when the
        /// cursor actually changes.
        /// </summary>
        public GraphicsCursor Cursor
        {
            get => cursor;
            set
            {
                if (cursor == value)
                {
                    return;
                }

                cursor = value;
                NotifyPropertyChanged(nameof(Cursor));
            }
        }

        /// <summary>
        /// Defaults to Crosshair, with the same cached compare-then-store setter as the other
        /// model-backed properties.
        /// </summary>
        public ScatterplotCursorMode CursorMode
        {
            get
            {
                cursorMode = GetPropertyValue(ScatterplotCursorMode.Crosshair);

                return cursorMode;
            }
            set
            {
                if (cursorMode == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        /// <summary>
        /// Defaults to 2. A negative value is clamped to 0 before it is stored, so -3 is stored as
        /// 0. HandleCustomGridSizeChanged is then raised with this instance as sender; it re-reads
        /// the stored value and pushes it to the scene.
        /// </summary>
        public int CustomGridSize
        {
            get
            {
                customGridSize = GetPropertyValue(2);
                return customGridSize;
            }
            set
            {
                if (customGridSize.Equals(value))
                {
                    return;
                }

                // Can not set negative custom grid size.
                if (value < 0)
                {
                    value = 0;
                }

                SetPropertyValue(value);
                RaiseEvent(HandleCustomGridSizeChanged);
            }
        }

        /// <summary>
        /// Defaults to FixedSampleCount. A change is stored, handed to the data controller and
        /// followed by RefreshData, so the current range is requested again under the new mode.
        /// </summary>
        public ScatterplotDataPointMode DataPointMode
        {
            get
            {
                dataPointMode = GetPropertyValue(ScatterplotDataPointMode.FixedSampleCount);

                return dataPointMode;
            }
            set
            {
                if (dataPointMode == value)
                {
                    return;
                }

                SetPropertyValue(value);
                scatterplotDataController.DataPointMode = value;
                RefreshData();
            }
        }

        /// <summary>
        /// The getter reads the limit from the performance settings provider on every call. The
        /// setter, used by HandleMaximumUpdateIntervalsChanged, forwards the value to the data
        /// controller only when it differs from the cached value.
        /// </summary>
        private TimeSpan DataRequestsMaximumUpdateInterval
        {
            get
            {
                dataRequestsMaximumUpdateInterval = performanceSettingsProvider.GetScatterplotDataRequestsMaximumUpdateInterval();
                return dataRequestsMaximumUpdateInterval;
            }
            set
            {
                if (dataRequestsMaximumUpdateInterval != value)
                {
                    dataRequestsMaximumUpdateInterval = value;
                    scatterplotDataController.DataRequestsMaximumUpdateInterval = value;
                }
            }
        }

        /// <summary>
        /// Filled from renderer statistics while ShowDebug is on; notifies only on a real change.
        /// </summary>
        public string DebugInfo
        {
            get => debugInfo;
            set
            {
                if (debugInfo != value)
                {
                    debugInfo = value;

                    NotifyPropertyChanged(nameof(DebugInfo));
                }
            }
        }

        /// <summary>
        /// Colour stored under the DisplayBackgroundColor name. It is read with default(Color) so
        /// that an absent value equals the value that BackgroundColor checks for.
        /// </summary>
        private Color DisplayBackgroundColor => GetPropertyColorValue(default(Color));

        public override string DisplayPropertiesViewName => ScatterplotResources.ScatterplotDisplayPropertiesViewName;

        /// <summary>
        /// The same pattern as DataRequestsMaximumUpdateInterval, but the value goes to the scene's
        /// refresh throttle instead of the data controller.
        /// </summary>
        private TimeSpan DisplayRefreshMaximumUpdateInterval
        {
            get
            {
                displayRefreshMaximumUpdateInterval = performanceSettingsProvider.GetScatterplotDisplayRefreshMaximumUpdateInterval();
                return displayRefreshMaximumUpdateInterval;
            }
            set
            {
                if (displayRefreshMaximumUpdateInterval != value)
                {
                    displayRefreshMaximumUpdateInterval = value;
                    Scene.DisplayRefreshMaximumUpdateInterval = value;
                }
            }
        }

        /// <summary>
        /// An empty array when nothing is stored. OnInitialised pushes it to DisplaySetProvider,
        /// and HandleDisplaySetColorChanged writes the provider's colours back here so they are
        /// kept in the model.
        /// </summary>
        public AtlasColor[] DisplaySetColors
        {
            get => GetPropertyValue<AtlasColor[]>([]);
            set => SetPropertyValue(DisplaySetColors, value);
        }

        public IScatterplotDisplaySetProvider DisplaySetProvider { get; }

        /// <summary>
        /// Defaults to 20 Hz. A value outside the range above 0 up to and including
        /// MaximumFixedFrequency is refused with a status-bar error. An accepted value is stored,
        /// handed to the data controller and followed by RefreshData.
        /// </summary>
        public double FixedFrequencyHertz
        {
            get
            {
                fixedFrequencyHertz = GetPropertyValue(20d);
                return fixedFrequencyHertz;
            }
            set
            {
                if (fixedFrequencyHertz.Equals(value))
                {
                    return;
                }

                if (value <= 0 || value > MaximumFixedFrequency)
                {
                    SignalBus.SendStatusMessage(ScatterplotResources.StatusBarMessageFixedFrequencyOutOfRange, StatusMessageState.Error);
                    return;
                }

                SetPropertyValue(value);
                scatterplotDataController.FixedFrequencyHertz = value;
                RefreshData();
            }
        }

        /// <summary>
        /// Defaults to 10,000 samples. 0, a negative value or a value above
        /// MaximumNumberOfFixedSamples is refused with a status-bar error and the old value stays.
        /// An accepted value is stored, handed to the data controller and followed by RefreshData.
        /// </summary>
        public int FixedSampleCount
        {
            get
            {
                fixedSampleCount = GetPropertyValue(10000);
                return fixedSampleCount;
            }
            set
            {
                if (fixedSampleCount.Equals(value))
                {
                    return;
                }

                if (value <= 0 || value > MaximumNumberOfFixedSamples)
                {
                    SignalBus.SendStatusMessage(ScatterplotResources.StatusBarMessageNumberOfFixedSamplesOutOfRange, StatusMessageState.Error);
                    return;
                }

                SetPropertyValue(value);
                scatterplotDataController.FixedSampleCount = value;
                RefreshData();
            }
        }

        /// <summary>
        /// Set by HandleFontChanged from the scene's font events; notifies only on a change.
        /// </summary>
        public float FontSize
        {
            get => fontSize;
            set
            {
                if (fontSize == value)
                {
                    return;
                }

                fontSize = value;
                NotifyPropertyChanged(nameof(FontSize));
            }
        }

        /// <summary>
        /// Casts the scene object to its interaction interface, so the scene has to implement
        /// IGraphicsInteraction as well as IScatterplotScene.
        /// </summary>
        public IGraphicsInteraction GraphicsInteraction => (IGraphicsInteraction)Scene;

        public IGraphicsRenderer GraphicsRenderer => Scene.GraphicsRenderer;

        /// <summary>
        /// Defaults to All. A change is stored and then applied to the scene at once.
        /// </summary>
        public GridLines GridLines
        {
            get
            {
                gridLines = GetPropertyValue(GridLines.All);
                return gridLines;
            }
            set
            {
                if (gridLines == value)
                {
                    return;
                }

                SetPropertyValue(value);
                Scene.UpdateGridLines(value);
            }
        }

        /// <summary>
        /// The custom size is pushed before the grid size, so the scene already holds the current
        /// custom value when the new grid size is applied.
        /// </summary>
        public GridSize GridSize
        {
            get
            {
                gridSize = GetPropertyValue(GridSize.Normal);
                return gridSize;
            }
            set
            {
                if (gridSize == value)
                {
                    return;
                }

                SetPropertyValue(value);
                Scene.UpdateCustomGridSize(CustomGridSize);
                Scene.UpdateGridSize(value);
            }
        }

        /// <summary>
        /// Set by HandleAutoScaleChanged. It is the can-execute condition of ResetAutoscaleCommand
        /// and enables the matching menu item.
        /// </summary>
        public bool HasAutoScaledParameters
        {
            get { return hasAutoScaledParameters; }
            set
            {
                hasAutoScaledParameters = value;
                NotifyPropertyChanged(nameof(HasAutoScaledParameters));
            }
        }

        public ICommand HideCursorCommand { get; private set; }

        /// <summary>
        /// Set from the scene's ContextMenuRequested event with the requested show state.
        /// </summary>
        public bool IsContextMenuOpen
        {
            get { return isContextMenuOpen; }
            set { SetProperty(ref isContextMenuOpen, value); }
        }

        /// <summary>
        /// Holds the visibility that the scene returns from SetCursorVisibility; it drives the
        /// checked state of the Hide Cursor menu item.
        /// </summary>
        public bool IsCursorHidden
        {
            get { return isCursorHidden; }
            set {
                isCursorHidden = value;
                NotifyPropertyChanged(nameof(IsCursorHidden));
            }
        }

        /// <summary>
        /// True when the active display manager reports this display's ScopeIdentity as the active
        /// one.
        /// </summary>
        public bool IsDisplayActive
        {
            get => isDisplayActive;
            set => SetProperty(ref isDisplayActive, value);
        }

        /// <summary>
        /// Copied from the primary session in OnReferenceCursorStateChanged and then passed to the
        /// scene.
        /// </summary>
        public bool IsReferenceCursorEnabled { get; set; }

        public override string Key => ScatterplotResources.ScatterplotKey;

        /// <summary>
        /// Set from the scene's LivePausedTimebaseChanged event and cleared by OnDataRangeChanged
        /// once a live session plays again.
        /// </summary>
        public IDataRange LivePausedDataRange { get; set; }

        /// <summary>
        /// Width of the window shown while a live session plays, in the session's time units. The
        /// first read loads the model value (0 if none) and passes it to the scene once. 0 means no
        /// width is chosen yet, and GetPrivateTimeBase and OnDataRangeChanged then adopt the
        /// timebase length. The setter writes to the display without a change notification.
        /// </summary>
        public long LivePrivateTimebaseInterval
        {
            get
            {
                if (!liveZoomLoaded)
                {
                    liveZoomTimebase = GetPropertyValue(0L);
                    Scene.SetLivePrivateInterval(liveZoomTimebase);
                    liveZoomLoaded = true;
                }
                return liveZoomTimebase;
            }
            set
            {
                if (liveZoomTimebase != value)
                {
                    liveZoomTimebase = value;

                    // Mimizing the number of messages sent for something that is not visible to the user.
                    Display.SetValueWithoutNotify(nameof(LivePrivateTimebaseInterval), value);
                }
            }
        }

        public override string ParameterPropertiesViewName => ScatterplotResources.ScatterplotParameterPropertiesViewName;

        public ICommand PlaceLinearReferenceCommand { get; set; }

        /// <summary>
        /// When no scene exists, the default is Cross; otherwise the scene's current draw style is
        /// the default. A change is stored and copied to the scene by
        /// HandlePrimaryDrawStyleChanged.
        /// </summary>
        public ScatterplotDrawStyle PrimaryDrawStyle
        {
            get
            {
                if (Scene == null)
                {
                    return GetPropertyValue(ScatterplotDrawStyle.Cross);
                }

                primaryDrawStyle = GetPropertyValue(Scene.PrimaryDrawStyle);

                return primaryDrawStyle;
            }
            set
            {
                if (primaryDrawStyle == value)
                {
                    return;
                }

                SetPropertyValue(value);
                HandlePrimaryDrawStyleChanged();
            }
        }

        public ICommand RedoZoomCommand { get; set; }

        public ICommand ResetAutoscaleCommand { get; set; }

        /// <summary>
        /// Assigned in the constructor and set to null at the end of disposal; most members use it
        /// without a null check, so they assume the display is not yet disposed.
        /// </summary>
        public IScatterplotScene Scene { get; set; }

        /// <summary>
        /// Defaults to the platform's default colour bar name; RefreshColorBarOnScatterplot updates
        /// it after the user picks a colour bar.
        /// </summary>
        public string SelectedColorBarName
        {
            get => GetPropertyValue(Resources.DefaultColorBarName);
            set => SetPropertyValue(SelectedColorBarName, value);
        }

        /// <summary>
        /// Defaults to true. The scene is told only when SetPropertyValue reports that the stored
        /// value changed.
        /// </summary>
        public bool ShowBestFitLineFormulas
        {
            get => GetPropertyValue(true);
            set
            {
                // Only send notification of change if they are different
                if (SetPropertyValue(ShowBestFitLineFormulas, value))
                {
                    Scene.EnableBestFitLineFormulas(value);
                }
            }
        }

        /// <summary>
        /// Defaults to true; uses the same change-gated pattern as ShowBestFitLineFormulas.
        /// </summary>
        public bool ShowBestFitLines
        {
            get => GetPropertyValue(true);
            set
            {
                // Only send notification of change if they are different
                if (SetPropertyValue(ShowBestFitLines, value))
                {
                    Scene.EnableBestFitLines(value);
                }
            }
        }

        /// <summary>
        /// Defaults to false; it is stored only, and nothing in this class passes it to the scene.
        /// </summary>
        public bool ShowBoundaryLines
        {
            get
            {
                showBoundaryLines = GetPropertyValue(false);

                return showBoundaryLines;
            }
            set
            {
                if (showBoundaryLines == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        /// <summary>
        /// Subscribes to the renderer's statistics event only while debug is on, and DebugInfo is
        /// updated from each event. OnDisposeManagedResources removes the handler if debug is still
        /// on. The ShowDebug key toggles it.
        /// </summary>
        public bool ShowDebug
        {
            get => showDebug;
            set
            {
                if (showDebug != value)
                {
                    showDebug = value;

                    if (showDebug)
                    {
                        GraphicsRenderer.RenderingStatisticsChanged += OnRenderingStatisticsChanged;
                    }
                    else
                    {
                        GraphicsRenderer.RenderingStatisticsChanged -= OnRenderingStatisticsChanged;
                    }

                    NotifyPropertyChanged(nameof(ShowDebug));
                }
            }
        }

        public ICommand ShowHideSelectedScatterplotCommand { get; private set; }

        /// <summary>
        /// Defaults to false and is stored only, like ShowBoundaryLines.
        /// </summary>
        public bool ShowZeroAxis
        {
            get
            {
                showZeroAxis = GetPropertyValue(false);

                return showZeroAxis;
            }
            set
            {
                if (showZeroAxis == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        public ICommand UndoAllZoomsCommand { get; set; }

        public ICommand UndoZoomCommand { get; set; }

        /// <summary>
        /// Defaults to false. The display set manager is told for this scope only when the stored
        /// value changed.
        /// </summary>
        public bool UseParameterColors
        {
            get => GetPropertyValue(false);
            set
            {
                if (SetPropertyValue(UseParameterColors, value))
                {
                    displaySetManager.SetUseParameterColors(ScopeIdentity, value);
                }
            }
        }

        /// <summary>
        /// Defaults to false. On a change, the value is stored and sent to the display set manager
        /// for this scope. Turning it on creates or reuses the colour map control for the selected
        /// scatterplot; turning it off detaches and drops that control.
        /// </summary>
        public bool UseZAxis
        {
            get
            {
                useZAxis = GetPropertyValue(false);

                return useZAxis;
            }
            set
            {
                if (useZAxis != value)
                {
                    useZAxis = value;

                    SetPropertyValue(value);
                    displaySetManager.SetUseZAxis(ScopeIdentity, value);

                    NotifyPropertyChanged(nameof(UseZAxis));

                    if (useZAxis)
                    {
                        ShowColorMap(null);
                    }
                    else
                    {
                        HideColorMap();
                    }
                }
            }
        }

        public ICommand ZoomBoxCommand { get; private set; }

        /// <summary>
        /// The field and the model are both updated before the scene is told to show or hide the
        /// zoom-box overlay, so the overlay follows the stored state.
        /// </summary>
        public ZoomBoxState ZoomBoxState
        {
            get => zoomBoxState;
            set
            {
                if (zoomBoxState == value)
                {
                    return;
                }

                zoomBoxState = value;
                SetPropertyValue(value);
                Scene.SetZoomBoxModeActiveStatus(value);
            }
        }

        public ICommand ZoomCommand { get; private set; }

        /// <summary>
        /// Returns the primary session's timebase, or null when there is no primary session. For a
        /// live session that is playing in either direction with a chosen interval, the range is
        /// that interval ending at the timebase end: end 50,000 with interval 5,000 gives 45,000 to
        /// 50,000. A live session whose interval is still 0 stores the timebase length as the
        /// interval and gets the full timebase.
        /// </summary>
        public IDataRange GetPrivateTimeBase()
        {
            var session = CompositeSessionContainerController?.PrimaryCompositeSession;
            if (session == null)
            {
                return null;
            }

            var timeBase = session.Timebase;
            if (session.State == SessionState.Live)
            {
                if (LivePrivateTimebaseInterval == 0)
                {
                    LivePrivateTimebaseInterval = timeBase.Length;
                }
                else
                {
                    var panningState = CompositeSessionContainerController.PannerState();
                    if (panningState == PanningState.Playing_Backwards || panningState == PanningState.Playing_Forwards)
                    {
                        var endTime = session.Timebase.End;
                        var start = endTime - LivePrivateTimebaseInterval;

                        timeBase = new DataRange(start, endTime);
                    }
                }
            }

            return timeBase;
        }

        /// <summary>
        /// Called by updateLoop on each tick while this instance is registered. The data controller
        /// is advanced before the scene. Once both report shutdown, which EnableUpdateLoop(false)
        /// requests, the loop is released; UnregisterUpdateLoop acts only when the loop is
        /// disabled.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            scatterplotDataController.Update(elapsedTime);

            Scene.Update(elapsedTime);

            if (scatterplotDataController.IsShutdown && Scene.IsShutdown)
            {
                UnregisterUpdateLoop();
            }
        }

        #region Parameters

        /// <summary>
        /// Hands the models to an extension method together with the session service, the current
        /// container and the parameter set provider, which add the parameters to this display.
        /// </summary>
        public void AddParameters(IEnumerable<ParameterSetModel> parameterSetModels)
        {
            parameterSetModels.AddParameters(SessionService, CompositeSessionContainerController, ParameterSetProvider);
        }

        /// <summary>
        /// Handle this when a display set reports its limits have changed, so that the Scene can be notified
        /// and update itself.
        /// </summary>
        public void HandleLimitsChanged(object sender, EventArgs eventArgs)
        {
            // Senders that are not scatterplot display sets are ignored; for a display set, the
            // scene recomputes its limits by instance identifier.
            if (sender is IScatterplotDisplaySet displaySet)
            {
                Scene.UpdateLimits(displaySet.InstanceIdentifier);
            }
        }

        #endregion

        #region IDisplayViewModel

        /// <summary>
        /// The base call runs first. Each known property is then re-read from the model and applied
        /// to the scene or the data controller directly, without the cached-value checks or range
        /// checks of the setters, so a workbook change always reaches its target. Sampling changes
        /// also trigger RefreshData.
        /// </summary>
        protected override void HandleWorkbookDisplayPropertyChanged(WorkbookDisplayPropertyChanged workbookParameterPropertyChanged)
        {
            base.HandleWorkbookDisplayPropertyChanged(workbookParameterPropertyChanged);

            switch (workbookParameterPropertyChanged.Data.PropertyName)
            {
                case nameof(CustomGridSize):
                    RaiseEvent(HandleCustomGridSizeChanged);
                    break;

                case nameof(GridSize):
                    Scene.UpdateGridSize(GridSize);
                    break;

                case nameof(GridLines):
                    Scene.UpdateGridLines(GridLines);
                    break;

                case nameof(PrimaryDrawStyle):
                    HandlePrimaryDrawStyleChanged();
                    break;

                case nameof(ShowBestFitLineFormulas):
                    Scene.EnableBestFitLineFormulas(ShowBestFitLineFormulas);
                    break;

                case nameof(ShowBestFitLines):
                    Scene.EnableBestFitLines(ShowBestFitLines);
                    break;

                case nameof(DataPointMode):
                    scatterplotDataController.DataPointMode = DataPointMode;
                    RefreshData();
                    break;

                case nameof(FixedFrequencyHertz):
                    scatterplotDataController.FixedFrequencyHertz = FixedFrequencyHertz;
                    RefreshData();
                    break;

                case nameof(FixedSampleCount):
                    scatterplotDataController.FixedSampleCount = FixedSampleCount;
                    RefreshData();
                    break;

                case nameof(UseParameterColors):
                    displaySetManager.SetUseParameterColors(ScopeIdentity, UseParameterColors);
                    break;
            }
        }

        /// <summary>
        /// Copies the stored draw style and zoom level to the scene; reading them also loads the
        /// cached fields.
        /// </summary>
        public override void InitialiseModel()
        {
            Scene.PrimaryDrawStyle = PrimaryDrawStyle;
            Scene.SetCurrentZoomLevel(CurrentZoomLevel);
        }

        /// <summary>
        /// Uses the scene's text, or an empty string once the scene is gone.
        /// </summary>
        public override string ToString()
        {
            return Scene?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Builds the menu in groups split by separators: zoom items, autoscale items, cursor and
        /// trace visibility, then best fit and reference line items, keyboard shortcuts, the base
        /// class items and finally print items. The enabled and checked states are read from the
        /// current flags while the list is built.
        /// </summary>
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            var menuItems = new List<IContextMenuItemViewModel>();

            // While a zoom box is being drawn (InteractionMode.Zoom sets inZoomBox), the Zoom
            // command is offered instead of Zoom Box.
            if (inZoomBox)
            {
                var zoomMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemZoom, true,
                        ZoomCommand, null, null);
                menuItems.Add(zoomMenuItem);
            }
            else
            {
                var zoomBoxMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemZoomBox, true,
                        ZoomBoxCommand, null, null);
                menuItems.Add(zoomBoxMenuItem);
            }

            var undoMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemUndoZoom,
                ScatterplotResources.MenuItemUndoZoomGesture, false,
                UndoZoomCommand, null, null);
            undoMenuItem.IsEnabled = CanUndoZoom;
            menuItems.Add(undoMenuItem);

            var undoAllZoomsMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemUndoAllZooms,
                    ScatterplotResources.MenuItemUndoAllZoomsGesture, false,
                    UndoAllZoomsCommand, null, null);
            // Undo All Zooms uses the same flag as Undo Zoom, so both are enabled whenever at
            // least one zoom step can be undone.
            undoAllZoomsMenuItem.IsEnabled = CanUndoZoom;
            menuItems.Add(undoAllZoomsMenuItem);

            var redoZoomMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemRedoZoom,
                ScatterplotResources.MenuItemRedoZoomGesture, false,
                RedoZoomCommand, null, null);
            redoZoomMenuItem.IsEnabled = CanRedoZoom;
            menuItems.Add(redoZoomMenuItem);

            menuItems.Add(contextMenuManager.CreateMenuSeparator());

            var autoscaleMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemAutoscale, false,
                        AutoscaleCommand, null, null);
            menuItems.Add(autoscaleMenuItem);
            var resetAutoscaleMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemResetAutoscale, false,
                        ResetAutoscaleCommand, null, null);
            resetAutoscaleMenuItem.IsEnabled = HasAutoScaledParameters;
            menuItems.Add(resetAutoscaleMenuItem);

            menuItems.Add(contextMenuManager.CreateMenuSeparator());

            var hideScatterplotCursorMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemHideCursor,
                ScatterplotResources.MenuItemHideCursorGesture, true,
                HideCursorCommand, null, null);
            hideScatterplotCursorMenuItem.IsChecked = IsCursorHidden;
            menuItems.Add(hideScatterplotCursorMenuItem);

            var showHideSelectedScatterplotMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemShowHideSelectedScatterplot,
                ScatterplotResources.MenuItemShowHideSelectedScatterplotGesture,
                true,
                ShowHideSelectedScatterplotCommand,
                null);
            // Checked when the selected scatterplot exists and is hidden; with no selection the
            // item is unchecked.
            showHideSelectedScatterplotMenuItem.IsChecked = IsSelectedScatterplotHidden();
            menuItems.Add(showHideSelectedScatterplotMenuItem);

            menuItems.Add(contextMenuManager.CreateMenuSeparator());

            var addBestFitLineMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemBestFitLines, false, BestFitLinesEditorCommand, null, null);
            menuItems.Add(addBestFitLineMenuItem);
            var linearReferenceLineMenuItem = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemPlaceLinearReferenceLine, false, PlaceLinearReferenceCommand, null, null);
            menuItems.Add(linearReferenceLineMenuItem);
            var confirmReferenceLine = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemConfirmLinearReferenceLine, false, ConfirmLinearReferenceCommand, null, null);
            menuItems.Add(confirmReferenceLine);
            var cancelReferenceLine = contextMenuManager.CreateMenuItem(ScatterplotResources.MenuItemCancelLinearReferenceLine, false, CancelLinearReferenceCommand, null, null);
            menuItems.Add(cancelReferenceLine);

            menuItems.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(true));           // Add the "Keyboard Shortcuts" menu item

            #region Default context menu items

            menuItems.AddRange(base.GetContextMenuItemsForDisplay());

            #endregion

            #region Print options

            menuItems.Add(contextMenuManager.CreateMenuSeparator());

            menuItems.Add(contextMenuManager.CreateMenuItem(
                ScatterplotResources.ContextMenuPrint,
                ScatterplotResources.ContextMenuPrintShortcut,
                false,
                SystemPrintDisplayCommand,
                null));

            menuItems.Add(contextMenuManager.CreateMenuItem(
                ScatterplotResources.ContextMenuPrintPreview,
                ScatterplotResources.ContextMenuPrintPreviewShortcut,
                false,
                PrintPreviewDisplayCommand,
                null));
            #endregion

            return menuItems;
        }

        /// <summary>
        /// Keeps scene updates, the update loop and data requests in line with ShouldRetrieveData.
        /// When retrieval turns on and the primary session has a timebase, the scene gets the range
        /// and point before RefreshData, so the request is made for the range the scene shows.
        /// </summary>
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            // Checked after the base call because the work below touches the scene, which no
            // longer exists after disposal.
            if (IsDisposed)
            {
                return;
            }

            Scene.ShouldUpdate = ShouldRetrieveData;

            EnableUpdateLoop(ShouldRetrieveData);

            if (ShouldRetrieveData)
            {
                var session = CompositeSessionContainerController?.PrimaryCompositeSession;
                if (session?.Timebase != null)
                {
                    Scene.UpdateRange(session.Timebase.Start, session.Timebase.End);
                    Scene.UpdatePoint(session.Point);
                    RefreshData();
                }
            }
        }

        /// <summary>
        /// Rebuilds every display set once all parameter set controllers have synced to the
        /// session, whatever ShouldRetrieveData is.
        /// </summary>
        protected override void OnAllParameterSetControllersSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            ClearAndSetupDisplaySets();
        }

        /// <summary>
        /// The scene's active state is recomputed and the data controller gets the new container
        /// before ResetSession moves the scene onto it.
        /// </summary>
        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();

            UpdateSceneIsActive();

            scatterplotDataController.CompositeSessionContainer = CompositeSessionContainerController;

            ResetSession();
        }

        /// <summary>
        /// When no container remains, or no session in it is visible, the scene's current session
        /// is set to null and its active state is recomputed.
        /// </summary>
        protected override void OnCompositeSessionRemoved(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            base.OnCompositeSessionRemoved(compositeSessionInstanceIdentifier);

            if (CompositeSessionContainerController == null || !CompositeSessionContainerController.CompositeSessions.Any(x => x.IsVisible == true))
            {
                // not there, so... have to reset to the default, null one.
                Scene.SetCurrentSession(null);
                UpdateSceneIsActive();
            }
        }

        /// <summary>
        /// ResetSession runs while the removed session is still present, and the scene is rebound
        /// to the container's current primary session.
        /// </summary>
        protected override void OnCompositeSessionRemoving(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            base.OnCompositeSessionRemoving(compositeSessionInstanceIdentifier);

            ResetSession();
        }

        /// <summary>
        /// The point is passed to the scene only while data is wanted.
        /// </summary>
        protected override void OnDataPointChanged(ICompositeSessionController session)
        {
            base.OnDataPointChanged(session);

            if (ShouldRetrieveData)
            {
                // Scene can be null, e.g. when an archive with a scatterplot is opened and the application
                // is closed shortly afterwards.
                Scene?.UpdatePoint(session.Point);
            }
        }

        /// <summary>
        /// Range changes are ignored while dragging, after disposal, or when data is not wanted.
        /// For a live session that is playing, the scene shows LivePrivateTimebaseInterval ending
        /// at the timebase end, and the paused range is cleared. A paused live session or a
        /// non-live session shows the full timebase. The base class is called only when the range
        /// is passed on.
        /// </summary>
        protected override void OnDataRangeChanged(ICompositeSessionController session)
        {
            if (IsDragging)
            {
                return;
            }

            if (IsDisposed)
            {
                return;
            }

            if (!ShouldRetrieveData)
            {
                return;
            }

            if (session.State == SessionState.Live)
            {
                var panningState = CompositeSessionContainerController.PannerState();

                // An unset interval adopts the current timebase length, so a live timebase 60,000
                // wide sets the interval to 60,000.
                if (LivePrivateTimebaseInterval == 0)
                {
                    LivePrivateTimebaseInterval = session.Timebase.Length;
                }

                if (panningState == PanningState.Playing_Backwards || panningState == PanningState.Playing_Forwards)
                {
                    var end = session.Timebase.End;
                    var start = end - LivePrivateTimebaseInterval;

                    Scene.UpdateRange(start, end);
                    LivePausedDataRange = null;
                }
                else
                {
                    Scene.UpdateRange(session.Timebase.Start, session.Timebase.End);
                }
            }
            else
            {
                Scene.UpdateRange(session.Timebase.Start, session.Timebase.End);
            }

            base.OnDataRangeChanged(session);
        }

        /// <summary>
        /// EnableUpdateLoop(false) clears the enabled flag first, so UnregisterUpdateLoop actually
        /// unregisters. Handlers are then detached, the key service is disposed, display sets are
        /// removed from the scene and the manager, and the colour map is dropped. The scene is
        /// disposed and set to null after every call that uses it, and the base class runs last.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            EnableUpdateLoop(false);
            UnregisterUpdateLoop();

            if (showDebug)
            {
                GraphicsRenderer.RenderingStatisticsChanged -= OnRenderingStatisticsChanged;
            }

            GraphicsRenderer.Shutdown();

            // Detaches the hidden and format-string handlers that HandleDisplaySetParameterAdded
            // attached to each parameter controller.
            foreach (var parameterController in ParameterSetProvider.ParameterSetControllers.SelectMany(c => c.ParameterControllers))
            {
                parameterController.IsHiddenChanged -= HandleParameterControllerIsHiddenChanged;
                parameterController.FormatStringChanged -= HandleParameterControllerFormatStringChanged;
            }

            keyHandlingService.Dispose();

            UnsubscribeFromEvents();
            DisposeParameters();
            displaySetManager.RemoveDisplaySetProvider(ScopeIdentity);

            HideColorMap();

            Scene.Dispose();
            Scene = null;

            disposables.Dispose();

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// The scene gets its identity before Initialise. The display set provider is registered
        /// with the manager before its colours are set. Model properties are applied once the scene
        /// is initialised, and the scene's active state is computed last, after print options are
        /// built.
        /// </summary>
        protected override void OnInitialised()
        {
            base.OnInitialised();

            Scene.Identity = ScopeIdentity.Identity;
            Scene.Initialise(true, true);

            ParameterSetProvider.SampleMode = SampleMode.WindowInterpolate;

            displaySetManager.InitialiseDisplaySetProvider(ScopeIdentity, DisplaySetProvider);
            DisplaySetProvider.SetDisplaySetColors(DisplaySetColors);

            Scene.UpdateGridLines(GridLines);

            ApplyModelProperties();

            LogParameterSets(ParameterSetProvider.ParameterSetControllers);

            InitialisePrintOptions();

            UpdateSceneIsActive();
        }

        /// <summary>
        /// Detaches the parameter's handlers and clears the display set data for its session key
        /// before the parameter is cleared.
        /// </summary>
        protected override void OnParameterClearing(IParameterController parameterController)
        {
            base.OnParameterClearing(parameterController);

            parameterController.IsHiddenChanged -= HandleParameterControllerIsHiddenChanged;
            parameterController.FormatStringChanged -= HandleParameterControllerFormatStringChanged;
            DisplaySetProvider.Clear(parameterController.CompositeSessionKey);
        }

        /// <summary>
        /// Handlers come off and the set's data for the session key is cleared, then the controller
        /// is unlinked from its display set. The colour map is hidden when the z axis is in use and
        /// no complete set remains. The axis renderer entry is removed, best fit lines of sets now
        /// missing x or y are removed, and the scene's active state is recomputed.
        /// </summary>
        protected override void OnParameterRemoving(IParameterController parameterController)
        {
            base.OnParameterRemoving(parameterController);

            parameterController.IsHiddenChanged -= HandleParameterControllerIsHiddenChanged;
            parameterController.FormatStringChanged -= HandleParameterControllerFormatStringChanged;
            DisplaySetProvider.Clear(parameterController.CompositeSessionKey);

            DisplaySetProvider.RemoveAndUnlinkParameterController(parameterController);
            if (CanHideColorMap())
            {
                HideColorMap();
            }

            RemoveDisplaySetFromAxisRenderer(parameterController);
            RemoveBestFitLinesForIncompleteDisplaySets(false);

            UpdateSceneIsActive();
        }

        /// <summary>
        /// Passes true to RemoveBestFitLinesForIncompleteDisplaySets to mark that a whole parameter
        /// set went, unlike the single-parameter path, which passes false.
        /// </summary>
        protected override void OnParameterSetControllerRemoved(Guid instanceIdentifier)
        {
            base.OnParameterSetControllerRemoved(instanceIdentifier);
            RemoveBestFitLinesForIncompleteDisplaySets(true);

            UpdateSceneIsActive();
        }

        /// <summary>
        /// Rebuilds only while data is wanted, unlike OnAllParameterSetControllersSyncedToSession,
        /// which always rebuilds.
        /// </summary>
        protected override void OnParameterSetControllerSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            if (ShouldRetrieveData)
            {
                ClearAndSetupDisplaySets();
            }
        }

        /// <summary>
        /// When a parameter set controller connects to a new data source, or a 
        /// server configuration changes, the parameter details change.
        /// </summary>
        /// <param name="parameterSetController"></param>
        protected override void OnParameterSetControllerUnderlyingDataSourceChanged(
            IParameterSetController parameterSetController)
        {
            if (IsDisposed)
            {
                return;
            }

            if (!ShouldRetrieveData)
            {
                return;
            }

            RefreshData();
        }

        /// <summary>
        /// In print mode, session changes are ignored so the preview keeps what it shows. Otherwise
        /// the scene is rebound to the new session and its range is requested.
        /// </summary>
        protected override void OnPrimarySessionChanged()
        {
            if (IsInPrintMode)
            {
                return;
            }

            base.OnPrimarySessionChanged();

            ResetSession();

            RefreshData();
        }

        /// <summary>
        /// Skipped in print mode; otherwise the scene takes the primary session's reference point.
        /// </summary>
        protected override void OnReferenceCursorPointChanged()
        {
            if (IsInPrintMode)
            {
                return;
            }

            base.OnReferenceCursorPointChanged();

            if (CompositeSessionContainerController?.PrimaryCompositeSession == null)
            {
                return;
            }

            Scene.SetReferenceCursorPoint(CompositeSessionContainerController.PrimaryCompositeSession.ReferencePoint);
        }

        /// <summary>
        /// Skipped in print mode; otherwise the session's reference cursor flag is cached and
        /// passed to the scene.
        /// </summary>
        protected override void OnReferenceCursorStateChanged()
        {
            if (IsInPrintMode)
            {
                return;
            }

            base.OnReferenceCursorStateChanged();

            if (CompositeSessionContainerController?.PrimaryCompositeSession == null)
            {
                return;
            }

            IsReferenceCursorEnabled = CompositeSessionContainerController.PrimaryCompositeSession.IsReferenceCursorEnabled;

            Scene.SetReferenceCursorState(IsReferenceCursorEnabled);
        }

        /// <summary>
        /// Loads the best fit line sets saved under the BestFitLineParameterSets key, defaulting to
        /// an empty list. UpdateBestFitLineParameterSetCollection writes the same key.
        /// </summary>
        protected override void ProcessModel()
        {
            base.ProcessModel();

            var bestFitLineParameterSets = GetPropertyValue(new List<IBestFitLineParameterSet>(), ScatterplotResources.BestFitLineParameterSets);
            Scene.DisplayModel.SetLoadedWorkbookBestFitParameterSets(bestFitLineParameterSets);
        }

        /// <summary>
        /// Requests data for the primary session. A live session that is playing with a chosen
        /// interval is trimmed to that interval at the timebase end, as in GetPrivateTimeBase, but
        /// an interval of 0 leaves the full timebase and nothing is stored. No request is made
        /// without a session or a range.
        /// </summary>
        protected override void RefreshData()
        {
            var session = CompositeSessionContainerController?.PrimaryCompositeSession;
            if (session == null)
            {
                return;
            }

            var dataRange = session.Timebase;

            if (session.State == SessionState.Live)
            {
                var containerController = CompositeSessionContainerController;
                var panningState = containerController.PannerState();
                if ((panningState == PanningState.Playing_Backwards || panningState == PanningState.Playing_Forwards) && LivePrivateTimebaseInterval != 0)
                {
                    dataRange = new DataRange(dataRange.End - LivePrivateTimebaseInterval, dataRange.End);
                }
            }

            if (dataRange == null)
            {
                return;
            }

            scatterplotDataController.RequestDataRefresh(dataRange);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Sets already in the scene are skipped, so repeated added or synchronised events don't
        /// add them twice. The set with display index 0 is selected before it is added, so the
        /// first set starts as the selection.
        /// </summary>
        private void AddParameterDisplaySetToScene(IScatterplotDisplaySet displaySet)
        {
            if (!Scene.ContainsParameterDisplaySet(displaySet.InstanceIdentifier))
            {
                if (displaySet.DisplayIndex == 0)
                {
                    displaySet.IsSelected = true;
                }

                Scene.AddScatterplotDisplaySet(displaySet, SelectedColorBarName);
            }
        }

        /// <summary>
        /// Applies only the properties that the model actually stores; absent ones leave the scene
        /// as initialised. The performance intervals and sampling settings are then always pushed,
        /// whether or not they are stored.
        /// </summary>
        private void ApplyModelProperties()
        {
            foreach (var property in Display.Properties)
            {
                switch (property.PropertyName)
                {
                    case nameof(CustomGridSize):
                        Scene.UpdateCustomGridSize(CustomGridSize);
                        break;

                    case nameof(GridSize):
                        Scene.UpdateGridSize(GridSize);
                        break;

                    case nameof(GridLines):
                        Scene.UpdateGridLines(GridLines);
                        break;

                    case nameof(UseZAxis):
                        displaySetManager.SetUseZAxis(ScopeIdentity, UseZAxis);
                        NotifyPropertyChanged(nameof(UseZAxis));
                        break;

                    case nameof(SelectedColorBarName):
                        // The colour bar goes to the selected scatterplot, or else the first one;
                        // with no scatterplots the step is skipped.
                        var selectedScatterplot = Scene.DisplayModel.SelectedScatterplot ?? Scene.DisplayModel.Scatterplots.FirstOrDefault();
                        if (selectedScatterplot == null)
                        {
                            break;
                        }

                        var colorBarModel = colorBarProvider.GetColorBarModel(SelectedColorBarName);
                        var colorBarViewModel = colorBarProvider.CreateColorBarViewModel(colorBarModel);
                        selectedScatterplot.UpdateColorBar(colorBarViewModel);
                        break;
                    case nameof(ShowBestFitLineFormulas):
                        Scene.EnableBestFitLineFormulas(ShowBestFitLineFormulas);
                        break;

                    case nameof(ShowBestFitLines):
                        Scene.EnableBestFitLines(ShowBestFitLines);
                        break;

                    case IsNew:
                        SetDefaultScatterplotValues();
                        break;

                    case nameof(UseParameterColors):
                        displaySetManager.SetUseParameterColors(ScopeIdentity, UseParameterColors);
                        break;
                }
            }

            Scene.DisplayRefreshMaximumUpdateInterval = DisplayRefreshMaximumUpdateInterval;
            scatterplotDataController.DataPointMode = DataPointMode;
            scatterplotDataController.FixedFrequencyHertz = FixedFrequencyHertz;
            scatterplotDataController.FixedSampleCount = FixedSampleCount;
            scatterplotDataController.DataRequestsMaximumUpdateInterval = DataRequestsMaximumUpdateInterval;
        }

        /// <summary>
        /// The cancel and confirm commands are available only while the reference line placer is
        /// shown.
        /// </summary>
        private bool CanCancelLinearReferenceLine()
        {
            return isInPlaceReferenceLineMode;
        }

        /// <summary>
        /// Leaves placement mode and hides the placer without opening the editor.
        /// </summary>
        private void CancelLinearReferenceLine()
        {
            isInPlaceReferenceLineMode = false;
            Scene.ToggleReferenceLinePlacer(false);
        }

        private bool CanConfirmLinearReferenceLine()
        {
            return isInPlaceReferenceLineMode;
        }

        /// <summary>
        /// The show/hide command needs a selected scatterplot.
        /// </summary>
        private bool CanExecuteShowHideSelectedScatterplot()
        {
            return Scene?.DisplayModel.SelectedScatterplot != null;
        }

        /// <summary>
        /// True only when the z axis is in use and no display set is complete any more.
        /// </summary>
        private bool CanHideColorMap()
        {
            if (UseZAxis)
            {
                return !DisplaySetProvider.DisplaySets.Any(a => a.IsComplete);
            }
            return false;
        }

        /// <summary>
        /// Placing a line needs at least one set with x and y parameters, and no placement already
        /// in progress.
        /// </summary>
        private bool CanPlaceLinearReferenceLine()
        {
            return HasAtLeastOneDisplaySetWithTwoOrMoreParameters() && !isInPlaceReferenceLineMode;
        }

        private bool CanShowBestFitLinesEditor()
        {
            return HasAtLeastOneDisplaySetWithTwoOrMoreParameters();
        }

        /// <summary>
        /// Under the setup lock, every display set is removed from the provider and the sets are
        /// rebuilt from the current parameter set controllers. The scene's active state is then
        /// recomputed, and a background ResetSession and RefreshData is scheduled. A disposed
        /// provider ends the call at once.
        /// </summary>
        private void ClearAndSetupDisplaySets()
        {
            lock (displaySetSetupLock)
            {
                if (DisplaySetProvider.IsDisposed)
                {
                    return;
                }

                foreach (var displaySet in DisplaySetProvider.DisplaySets)
                {
                    DisplaySetProvider.RemoveDisplaySet(displaySet);
                }

                InitializeParametersFromModel(ParameterSetProvider.ParameterSetControllers, nameof(OnAllParameterSetControllersSyncedToSession));

                UpdateSceneIsActive();

                // Maynot be necessary but will help when archives a re removed and new ones added.
                PeformBackgroundRefresh();
            }

        }

        /// <summary>
        /// Works only on the scene's primary session. This scope's display sets for that session
        /// whose parameters are not synchronised lose their data result and contents; synchronised
        /// sets and sets of other sessions are left alone.
        /// </summary>
        private void ClearDisplaySets()
        {
            if (ScopeIdentity == null)
            {
                return;
            }

            if (Scene.CompositeSessionContainerController?.PrimaryCompositeSession != null)
            {
                var currentSceneCompositeSession = Scene.CompositeSessionContainerController.PrimaryCompositeSession;

                var displaySetsToClear = displaySetManager
                    .GetDisplaySetsForScope(ScopeIdentity)
                    .Where(d => d.CompositeSessionKey == currentSceneCompositeSession.Key && !d.AreParametersSynchronised);
                foreach (var displaySet in displaySetsToClear)
                {
                    displaySet.SetDataResult(null);
                    displaySet.Clear();
                }
            }
        }

        /// <summary>
        /// Leaves placement mode and opens or activates the best fit editor with the same arguments
        /// as ShowBestFitLinesEditor. The first open editor view model then gets the placer's
        /// relative points as a new linear reference line. The placer is hidden only afterwards, so
        /// its points are read while it is still shown.
        /// </summary>
        private void ConfirmLinearReferenceLine()
        {
            isInPlaceReferenceLineMode = false;

            var window = viewService.OpenOrActivateWindow(ScatterplotResources.BestFitLinesEditorDialog,
                new Parameter<IEnumerable<IBestFitLineParameterSet>>(BestFitLineParameterSets),
                new Parameter<IReadOnlyList<IScatterplotDisplaySet>>(DisplaySetProvider.DisplaySets
                    .Where(s => s.ParameterCount >= 2)
                    .ToList()),
                new Parameter<DelegateCommand<List<IBestFitLineParameterSet>>>(new DelegateCommand<List<IBestFitLineParameterSet>>(UpdateBestFitLineParameterSetCollection)),
                new Parameter<DelegateCommand<Guid>>(new DelegateCommand<Guid>(GetBestFitCoefficientsForCurrentDataSet)));

            viewService
                .GetOpenViewModels<IBestFitLinesEditorDialogViewModel>()
                .FirstOrDefault()
                ?.AddLinearReferenceLineWithCoefficients(
                    window,
                    Scene.GetReferenceLinePlacerRelativePoints());

            Scene.ToggleReferenceLinePlacer(false);
        }

        /// <summary>
        /// Used in print mode when sessions load or unload. The update loop is released if it is
        /// disabled, the renderer is turned off, and handlers are detached so later session and
        /// scene changes no longer reach this view model.
        /// </summary>
        private void Disable()
        {
            UnregisterUpdateLoop();

            GraphicsRenderer.RendererEnabled = false;
            UnsubscribeFromEvents();
            UnsubscribeFromSceneEvents();
            UnsubscribeFromDisplaySetManagerEvents();
        }

        /// <summary>
        /// Detaches the per-set handlers from every display set, then removes the non-empty sets
        /// from the scene by identifier; empty sets are not asked to be removed.
        /// </summary>
        private void DisposeParameters()
        {
            if (DisplaySetProvider.DisplaySets == null)
            {
                return;
            }

            foreach (var displaySet in DisplaySetProvider.DisplaySets)
            {
                UnsubscribeFromEvents(displaySet);
            }

            var instanceIdentifiers = DisplaySetProvider.DisplaySets
                .Where(pds => !pds.IsEmpty)
                .Select(vm => vm.InstanceIdentifier)
                .ToList();

            Scene.RemoveDisplaySets(instanceIdentifiers);
        }

        /// <summary>
        /// Enabling clears both shutdown flags and registers with updateLoop once, guarded by
        /// isUpdateLoopRegistered. Disabling only sets the shutdown flags; the registration ends
        /// later, in Update once both report shutdown, or in UnregisterUpdateLoop.
        /// </summary>
        private void EnableUpdateLoop(bool enabled)
        {
            lock (updateLoopLock)
            {
                isUpdateLoopEnabled = enabled;

                if (isUpdateLoopEnabled)
                {
                    scatterplotDataController.IsShutdown = false;
                    Scene.IsShutdown = false;

                    if (!isUpdateLoopRegistered)
                    {
                        updateLoop.Register(this, Title);
                        isUpdateLoopRegistered = true;
                    }
                }
                else
                {
                    scatterplotDataController.IsShutdown = true;
                    Scene.IsShutdown = true;
                }
            }
        }

        private void ExecuteShowHideSelectedScatterplot()
        {
            Scene.ToggleSelectedScatterplotVisibility();
        }

        private void GetBestFitCoefficientsForCurrentDataSet(Guid displaySetIdentifier)
        {
            var coefficients = Scene.GetCurrentSampleSetCoefficients(displaySetIdentifier);
            SignalBus.Send(new CurrentSampleSetBestFitLineCalculated(coefficients));
        }

        /// <summary>
        /// Compares the active scope with this display's scope, so exactly one display sees true
        /// after each change.
        /// </summary>
        private void HandleActiveDisplayManagerActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
        {
            IsDisplayActive = Equals(e.ScopeIdentity, ScopeIdentity);
        }

        /// <summary>
        /// Acts only on the active display, so menu or key input doesn't undo zooms on other
        /// displays.
        /// </summary>
        private void HandleAllUndoZooms()
        {
            if (!IsActive)
            {
                return;
            }

            Scene.UndoAllZooms();
        }

        /// <summary>
        /// Acts only on the active display and only when it has parameters. True autoscales the
        /// scene and sets HasAutoScaledParameters; false resets the scaling and clears it.
        /// </summary>
        private void HandleAutoScaleChanged(AutoScaleChanged payload)
        {
            if (!IsActive)
            {
                return;
            }

            if (ParameterSetProvider.IsEmpty)
            {
                return;
            }

            if (payload.Data)
            {
                Scene.Autoscale();
                HasAutoScaledParameters = true;
            }
            else
            {
                Scene.ResetAutoscale();
                HasAutoScaledParameters = false;
            }
        }

        /// <summary>
        /// Searches sets and their parameters from last to first for the clicked parameter
        /// instance; the first match ends both loops. The match's IsSelected is set false then
        /// true, so the final set is always a change from false. Only the matching set stays
        /// selected and the scene resets; with no match, warnings are logged with the display title
        /// and the identifier.
        /// </summary>
        private void HandleAxisClicked(object sender, Guid parameterIdentifier)
        {
            IScatterplotDisplaySet clickedDisplaySet = null;

            for (var i = DisplaySetProvider.DisplaySets.Count - 1; i >= 0; i--)
            {
                var found = false;
                var ds = DisplaySetProvider.DisplaySets[i];

                for (var j = ds.ParameterControllers.Count - 1; j >= 0; j--)
                {
                    var parameterController = ds.ParameterControllers[j];

                    if (parameterController != null && parameterController.InstanceIdentifier == parameterIdentifier)
                    {
                        clickedDisplaySet = ds;
                        parameterController.IsSelected = false;
                        parameterController.IsSelected = true;

                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    break;
                }
            }

            if (clickedDisplaySet == null)
            {
                logger.Warning("Failed to find the axis display set that was clicked:");
                logger.Warning("  {0, -20}: {1}", "Display", Title);
                logger.Warning("  {0, -20}: {1}", "Parameter Instance", parameterIdentifier);
            }
            else
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("Scatterplot axis clicked:");
                    logger.Trace("  {0, -20}: {1}", "Name", Title);
                    foreach (var parameterController in clickedDisplaySet.ParameterControllers)
                    {
                        if (parameterController != null)
                        {
                            logger.Trace("  {0, -20}: {1}", "Parameter", parameterController.Identifier);
                        }
                    }
                }

                for (var i = DisplaySetProvider.DisplaySets.Count - 1; i >= 0; i--)
                {
                    var ds = DisplaySetProvider.DisplaySets[i];
                    ds.IsSelected = ds == clickedDisplaySet;
                }

                Scene.Reset();
            }
        }

        /// <summary>
        /// A double click on an axis opens the parameter properties window for the parameters of
        /// that axis.
        /// </summary>
        private void HandleAxisDoubleClicked(object sender, IEnumerable<Guid> parameterIdentifiers)
        {
            ShowParameterPropertiesWindow(parameterIdentifiers);
        }

        /// <summary>
        /// Swaps x and y of the given sets, brings the provider's parameter set order back in line,
        /// and then tells every best fit line set that the axes were switched.
        /// </summary>
        private void HandleAxisParametersSwitched(object sender, IEnumerable<Guid> displaySetIds)
        {

            OnSwitchAxisParameters(displaySetIds.ToList());
            DisplaySetProvider.ReconcileParameterSetOrder();
            foreach (var bestfitLines in BestFitLineParameterSets)
            {
                bestfitLines.OnSwitchAxisParameters();
            }
        }

        private void HandleCanRedoZoomChanged(object sender, ZoomCapabilityChangedEventArgs e)
        {
            CanRedoZoom = e.ZoomCapability;
        }

        private void HandleCanUndoZoomChanged(object sender, ZoomCapabilityChangedEventArgs e)
        {
            CanUndoZoom = e.ZoomCapability;
        }

        /// <summary>
        /// Acts only when the selected scatterplot is visible and has exactly three parameters, the
        /// case in which a z colour map applies.
        /// </summary>
        private void HandleColorMapChanged(object sender, string colorBarTitle)
        {
            var selectedScatterplot = Scene.DisplayModel.SelectedScatterplot;
            if (selectedScatterplot == null || !selectedScatterplot.Visible || selectedScatterplot.DisplaySet.ParameterCount != 3)
            {
                return;
            }

            RefreshColorBarOnScatterplot(colorBarTitle, selectedScatterplot);
        }

        /// <summary>
        /// Enabling or disabling a session rebuilds every display set.
        /// </summary>
        private void HandleCompositeSessionEnabledChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            ClearAndSetupDisplaySets();
        }

        private void HandleContextMenuRequested(object sender, bool show)
        {
            IsContextMenuOpen = show;
        }

        /// <summary>
        /// Handled only when the sender is a scatterplot view model, as RaiseEvent supplies. The
        /// stored size is re-read, pushed to the scene, and a model property change is reported.
        /// </summary>
        private void HandleCustomGridSizeChanged(object sender, EventArgs e)
        {
            if (sender is IScatterplotViewModel vm)
            {
                CustomGridSize = vm.CustomGridSize;
                Scene.UpdateCustomGridSize(CustomGridSize);
                base.NotifyModelPropertyChanged(nameof(HandleCustomGridSizeChanged));
            }
        }

        /// <summary>
        /// A new set gets its per-set handlers before it is added to the scene, so its first data
        /// and limit events are caught.
        /// </summary>
        private void HandleDisplaySetAdded(object sender, IdentifierEventArgs<Guid> e)
        {
            var displaySet = DisplaySetProvider.GetDisplaySet(e.Identifier);
            if (displaySet != null)
            {
                SubscribeToEvents(displaySet);
                AddParameterDisplaySetToScene(displaySet);
            }
        }

        /// <summary>
        /// Copies the provider's new colour array into the model.
        /// </summary>
        private void HandleDisplaySetColorChanged(object sender, ValueChangedEventArgs<AtlasColor[]> e)
        {
            DisplaySetColors = e.NewValue;
        }

        /// <summary>
        /// After the provider renumbers its display sets, the scene updates the display set indexes
        /// that its best fit lines refer to.
        /// </summary>
        private void HandleDisplaySetIndexesRefreshed(object sender, EventArgs e)
        {
            Scene.DisplayModel.UpdateBestFitLineDisplaySetIndexes(DisplaySetProvider.DisplaySets.ToList());
        }

        /// <summary>
        /// Attaches the handlers that OnParameterClearing, OnParameterRemoving and disposal detach
        /// again. With the z axis in use, the colour map is shown for this set. RefreshData then
        /// requests the range with the new parameter.
        /// </summary>
        private void HandleDisplaySetParameterAdded(object sender, DisplaySetParameterAddedEventArgs e)
        {
            e.Parameter.IsHiddenChanged += HandleParameterControllerIsHiddenChanged;
            e.Parameter.FormatStringChanged += HandleParameterControllerFormatStringChanged;

            if (DisplaySetProvider.UseZAxis)
            {
                ShowColorMap(e.DisplaySet);
            }

            RefreshData();
        }

        /// <summary>
        /// Looks up the swapped set by identifier and removes its best fit lines, passing true; a
        /// set that is no longer in the provider is skipped.
        /// </summary>
        private void HandleDisplaySetParametersSwapped(object sender, EventArgs e)
        {
            var previousDisplaySet = DisplaySetProvider.DisplaySets.FirstOrDefault(ds =>
                ds.InstanceIdentifier == ((IScatterplotDisplaySet)sender).InstanceIdentifier);

            if (previousDisplaySet != null)
            {
                Scene.RemoveDisplaySetBestFitLines(previousDisplaySet.InstanceIdentifier, true);
            }
        }

        /// <summary>
        /// The scene removes the set by identifier even when the provider no longer finds it,
        /// though only a found set has its handlers detached.
        /// </summary>
        private void HandleDisplaySetRemoved(object sender, IdentifierEventArgs<Guid> e)
        {
            var displaySet = DisplaySetProvider.GetDisplaySet(e.Identifier);
            if (displaySet != null)
            {
                UnsubscribeFromEvents(displaySet);
            }

            Scene.RemoveDisplaySet(e.Identifier);
        }

        /// <summary>
        /// Every complete set re-links the saved best fit lines that match its x and y parameter
        /// names. The synchronised set is then added to the scene unless it is missing from the
        /// provider or already shown.
        /// </summary>
        private void HandleDisplaySetSynchronised(object sender, IdentifierEventArgs<Guid> e)
        {
            foreach (var displaySet in DisplaySetProvider.DisplaySets)
            {
                if (displaySet.IsComplete)
                {
                    ResyncBestFitLineParameterSetDisplaySetIdentifier(displaySet.ParameterControllers,
                        displaySet.InstanceIdentifier);
                }
            }

            var displaySet1 = DisplaySetProvider.GetDisplaySet(e.Identifier);
            if (displaySet1 == null || Scene.ContainsParameterDisplaySet(e.Identifier))
            {
                return;
            }

            Scene.AddScatterplotDisplaySet(displaySet1, SelectedColorBarName);
        }

        /// <summary>
        /// Scales the reported size by 1.25, so a 12-point font becomes 15.
        /// </summary>
        private void HandleFontChanged(object sender, FontSizeChangedEventArgs e)
        {
            FontSize = (float)e.NewFontSize * 1.25f;
        }

        /// <summary>
        /// Raised through the PropertyEvents entry registered in InitialiseModelPropertyEvents; the
        /// grid lines are re-read from the model with All as the default and applied.
        /// </summary>
        private void HandleGridLinesModelPropertyChanged(object sender, EventArgs e)
        {
            if (sender is IScatterplotViewModel)
            {
                var newGearLines = GetPropertyValue(GridLines.All, nameof(GridLines));
                Scene.UpdateGridLines(newGearLines);
            }
        }

        /// <summary>
        /// The same route as grid lines; the custom size is pushed before the grid size, as in the
        /// GridSize setter.
        /// </summary>
        private void HandleGridSizeModelPropertyChanged(object sender, EventArgs e)
        {
            if (sender is IScatterplotViewModel)
            {
                var newGridsize = GetPropertyValue(GridSize.Normal, nameof(GridSize));
                Scene.UpdateCustomGridSize(CustomGridSize);
                Scene.UpdateGridSize(newGridsize);
            }
        }

        /// <summary>
        /// The signal and the menu command both flip the cursor of the active display through
        /// SetCursorVisibility.
        /// </summary>
        private void HandleHideScatterplotCursor(HideDisplayCursor payload)
        {
            SetCursorVisibility();
        }

        private void HandleHideShowCursor(object sender, IInputInfo inputInfo)
        {
            SetCursorVisibility();
        }

        /// <summary>
        /// The key toggles the selected scatterplot's visibility on the active display only.
        /// </summary>
        private void HandleHideShowTrace(object sender, KeyInputInfo keyInputInfo)
        {
            if (!IsActive)
            {
                return;
            }

            Scene.ToggleSelectedScatterplotVisibility();
        }

        /// <summary>
        /// IsDragging is true only while a zoom box is drawn or a reference line is dragged, and it
        /// makes OnDataRangeChanged ignore range changes. Normal leaves zoom-box mode and restores
        /// the arrow; Zoom also sets inZoomBox for the context menu. The other listed modes set
        /// only the cursor, and unlisted modes change nothing except IsDragging.
        /// </summary>
        private void HandleInteractionModeChanged(object sender, InteractionMode interactionMode)
        {
            IsDragging = interactionMode == InteractionMode.ZoomingWithZoomBox || interactionMode == InteractionMode.DraggingReferenceLine;
            switch (interactionMode)
            {
                case InteractionMode.Normal:
                    inZoomBox = false;
                    // If we are drawing a zoom box - we cancel it...

                    ZoomBoxState = ZoomBoxState.Off;
                    Cursor = GraphicsCursor.Arrow;

                    break;
                case InteractionMode.Reference:
                    Cursor = GraphicsCursor.Reference;
                    break;

                case InteractionMode.Move:
                    Cursor = GraphicsCursor.MoveCross;
                    break;

                case InteractionMode.Zoom:
                    Cursor = GraphicsCursor.MoveCross;
                    inZoomBox = true;
                    break;

                case InteractionMode.LinearReference:
                    Cursor = GraphicsCursor.Pencil;
                    break;
            }
        }

        /// <summary>
        /// Keeps the paused live range that the scene reports until OnDataRangeChanged clears it on
        /// playback.
        /// </summary>
        private void HandleLivePausedTimebaseChanged(object sender, TimebaseChangedEventArgs pausedTimebase)
        {
            LivePausedDataRange = pausedTimebase.Timebase;
        }

        /// <summary>
        /// The interval chosen on the scene goes through the setter, which stores it in the display
        /// without a notification.
        /// </summary>
        private void HandleLivePrivateIntervalChanged(object sender, long interval)
        {
            LivePrivateTimebaseInterval = interval;
        }

        /// <summary>
        /// Both setters ignore unchanged values, so only a limit that actually changed is
        /// forwarded.
        /// </summary>
        private void HandleMaximumUpdateIntervalsChanged(object sender, MaximumUpdateIntervalsChangedEventArgs e)
        {
            DataRequestsMaximumUpdateInterval = e.MaximumUpdateIntervals.ScatterplotDataRequestsMaximumUpdateInterval;
            DisplayRefreshMaximumUpdateInterval = e.MaximumUpdateIntervals.ScatterplotDisplayRefreshMaximumUpdateInterval;
        }

        /// <summary>
        /// Refreshes the colour bar only for a visible selected scatterplot with three parameters,
        /// and only when the changed parameter is its z parameter at index 2. A sender that is not
        /// a parameter controller passes the check. A missing colour bar stops the refresh.
        /// </summary>
        private void HandleParameterControllerFormatStringChanged(object sender, ValueChangedEventArgs<string> e)
        {
            var selectedScatterplot = Scene.DisplayModel.SelectedScatterplot;
            if (selectedScatterplot == null || !selectedScatterplot.Visible || selectedScatterplot.DisplaySet.ParameterCount != 3)
            {
                return;
            }

            if (sender is IParameterController model && model.Identifier != selectedScatterplot.DisplaySet.ParameterControllers[2]?.Identifier)
            {
                return;
            }

            var colorBarViewModel = selectedScatterplot.GetColorBar();
            if (colorBarViewModel == null)
            {
                return;
            }

            RefreshColorBarOnScatterplot(colorBarViewModel.Title, selectedScatterplot);
        }

        /// <summary>
        /// Hiding or showing a parameter resets the scene so plots are rebuilt.
        /// </summary>
        private void HandleParameterControllerIsHiddenChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            Scene.Reset();
        }

        /// <summary>
        /// The scene takes the new data result of the set by its identifier.
        /// </summary>
        private void HandleParameterDisplaySetDataResultChanged(object sender, EventArgs eventArgs)
        {
            if (!(sender is IScatterplotDisplaySet displaySet))
            {
                return;
            }

            Scene.UpdateDisplaySetDataResult(displaySet.InstanceIdentifier);
        }

        /// <summary>
        /// Runs on the background dispatcher. Controllers without parameters are ignored; otherwise
        /// the controller becomes a display set using the current z-axis and colour settings, and
        /// the scene's active state is recomputed.
        /// </summary>
        private void HandleParameterSetProviderParameterSetControllerAdded(object sender, ParameterSetControllerEventArgs e)
        {
            Scheduler.Schedule(DispatcherSchedulerProvider.BackgroundDispatcher, () =>
            {
                if (e.ParameterSetController.ParameterControllers.Any())
                {
                    DisplaySetProvider.AddParameterSetController(e.ParameterSetController, UseZAxis, UseParameterColors);
                    UpdateSceneIsActive();
                }
            });
        }

        private void HandlePrimaryDrawStyleChanged()
        {
            Scene.PrimaryDrawStyle = PrimaryDrawStyle;
        }

        /// <summary>
        /// Redo acts on the active display only; the key overload builds the signal and calls here.
        /// </summary>
        private void HandleRedoZoomBox(RedoZoomBox zoomBox)
        {
            if (!IsActive)
            {
                return;
            }

            Scene.RedoZoomBox();
        }

        private void HandleRedoZoomBox(object sender, KeyInputInfo keyInputInfo)
        {
            if (!IsActive)
            {
                return;
            }

            HandleRedoZoomBox(new RedoZoomBox());
        }

        /// <summary>
        /// The scene reports the plot width in samples. It is always stored, but data is requested
        /// only when it is positive and a primary session exists, so a width of 0 requests nothing.
        /// </summary>
        private void HandleSampleCountChanged(object sender, int sampleCount)
        {
            SampleCount = sampleCount;

            if (SampleCount > 0)
            {
                if (CompositeSessionContainerController?.PrimaryCompositeSession != null)
                {
                    RefreshData();
                }
            }
        }

        /// <summary>
        /// Updates the base class limit when the configuration's maximum number of parameters
        /// changes.
        /// </summary>
        private void HandleScatterplotConfigurationServiceMaximumNumberOfParametersChanged(
            object sender, ValueChangedEventArgs<int> e)
        {
            SetMaximumNumberOfParameters(e.NewValue);
        }

        /// <summary>
        /// Moves the session point to the point picked on the scene.
        /// </summary>
        private void HandleScenePointChanged(object sender, long point)
        {
            CompositeSessionContainerController?.PrimaryCompositeSession?.SetPoint(point, false);
        }

        private void HandleSegmentVisibilityChanged(object sender, EventArgs e)
        {
            Scene.Reset();
        }

        /// <summary>
        /// A newly selected complete set gets its colour bar set up while the z axis is in use.
        /// </summary>
        private void HandleSelectedScatterplotChanged(object sender, SelectedScatterplotChangedEventArgs e)
        {
            var displaySet = e.Current.DisplaySet;
            if (displaySet.IsComplete && UseZAxis)
            {
                InitialiseColorBar(displaySet);
            }
        }

        /// <summary>
        /// Session colour changes reach the provider only after the scene has reported a positive
        /// width and while a primary session exists.
        /// </summary>
        private void HandleSessionServiceCompositeSessionColorChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            if (SampleCount > 0)
            {
                if (CompositeSessionContainerController?.PrimaryCompositeSession != null)
                {
                    DisplaySetProvider.OnCompositeSessionColorChanged(e.CompositeSessionController);
                }
            }
        }

        /// <summary>
        /// In print mode, loading or unloading a session disables the display so the preview no
        /// longer changes.
        /// </summary>
        private void HandleSessionServiceCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            if (IsInPrintMode)
            {
                Disable();
            }
        }

        private void HandleSessionServiceCompositeSessionUnloading(object sender, CompositeSessionControllerEventArgs e)
        {
            if (IsInPrintMode)
            {
                Disable();
            }
        }

        private void HandleShowDebug(object sender, KeyInputInfo keyInputInfo)
        {
            if (!IsActive)
            {
                return;
            }

            ShowDebug = !ShowDebug;
        }

        /// <summary>
        /// A timebase and point chosen on the scene are written back to a non-live primary session;
        /// a live session keeps its own range.
        /// </summary>
        private void HandleTimebaseChanged(object sender, TimebaseAndPointChangedEventArgs args)
        {
            if (CompositeSessionContainerController?.PrimaryCompositeSession == null)
            {
                return;
            }

            if (CompositeSessionContainerController.PrimaryCompositeSession.State != SessionState.Live)
            {
                CompositeSessionContainerController.PrimaryCompositeSession.SetTimebase(args.Timebase, true);
                CompositeSessionContainerController.PrimaryCompositeSession.SetPoint(args.Point, false);
            }
        }

        /// <summary>
        /// Uses the active display manager, not IsActive, and toggles the primary session's
        /// reference cursor only on the active display.
        /// </summary>
        private void HandleToggleReferenceCursor(object sender, IInputInfo inputInfo)
        {
            if (!(activeDisplayManager.IsActiveDisplay(ScopeIdentity)))
            {
                return;
            }

            if (CompositeSessionContainerController.PrimaryCompositeSession != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSession.IsReferenceCursorEnabled = !CompositeSessionContainerController.PrimaryCompositeSession.IsReferenceCursorEnabled;
            }
        }

        private void HandleUndoAllZooms(object sender, KeyInputInfo keyInputInfo)
        {
            if (!IsActive)
            {
                return;
            }

            HandleAllUndoZooms();
        }

        private void HandleUndoAllZoomsSignal(UndoZoomBox zoomBox)
        {
            if (!IsActive)
            {
                return;
            }

            Scene.UndoAllZooms();
        }

        private void HandleUndoZoomBox(UndoZoomBox zoomBox)
        {
            if (!IsActive)
            {
                return;
            }

            Scene.UndoZoomBox();
        }

        private void HandleUndoZoomBox(object sender, KeyInputInfo keyInputInfo)
        {
            if (!IsActive)
            {
                return;
            }

            HandleUndoZoomBox(new UndoZoomBox());
        }

        /// <summary>
        /// Applies only on the active display and only for a signal aimed at this scope; the scene
        /// is reset after the z-axis state changes.
        /// </summary>
        private void HandleUseZAxisChanged(UseZAxisChanged payload)
        {
            if (!IsActive)
            {
                return;
            }

            if (payload.Data.ScopeIdentity != ScopeIdentity)
            {
                return;
            }

            UseZAxis = payload.Data.UseZAxis;
            Scene.Reset();
        }

        /// <summary>
        /// Takes the requested zoom-box state from the signal on the active display.
        /// </summary>
        private void HandleZoomBoxModeActiveStatusChanged(ZoomBoxModeActiveStatusChanged payload)
        {
            if (!IsActive)
            {
                return;
            }

            ZoomBoxState = payload.Data;
        }

        /// <summary>
        /// Key handlers can fire for any display, so only input tagged with this instance's
        /// identifier zooms in.
        /// </summary>
        private void HandleZoomIn(object sender, KeyInputInfo keyInputInfo)
        {
            // only interested in myself
            if (keyInputInfo.ViewModelId != InstanceIdentifier)
            {
                return;
            }

            Scene.LiveZoom(false, true);
        }

        /// <summary>
        /// Stores the scene's new zoom level, which recomputes display limits for every set.
        /// </summary>
        private void HandleZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e)
        {
            CurrentZoomLevel = e.NewZoomItem;
        }

        /// <summary>
        /// Toggles Zoom Box mode based on the current <see cref="ZoomBoxState" />.  If it is active, then it is turned off.  It it is
        /// not active, then it is activated.  This is intended to support a 1-toggle system.
        /// </summary>
        private void HandleZoomModeActiveStatusChanged()
        {
            if (!IsActive)
            {
                return;
            }

            // Being in zoom-box mode already leaves ZoomBoxState unchanged and only re-sends the
            // current state to the scene.
            if (ZoomBoxState == ZoomBoxState.Active)
            {
                // If we are actively in ZoomBox mode, then we turn the overlay off.
                Scene.SetZoomBoxModeActiveStatus(ZoomBoxState);
                return;
            }

            // If not active, then we make this happen.
            ZoomBoxState = ZoomBoxState.Active;
        }

        private void HandleZoomOut(object sender, KeyInputInfo keyInputInfo)
        {
            // only interested in myself
            if (keyInputInfo.ViewModelId != InstanceIdentifier)
            {
                return;
            }

            Scene.LiveZoom(false, false);
        }

        /// <summary>
        /// Null-safe check used by the best fit and reference line commands: at least one set must
        /// have both x and y parameters.
        /// </summary>
        private bool HasAtLeastOneDisplaySetWithTwoOrMoreParameters()
        {
            if (DisplaySetProvider.DisplaySets != null)
            {
                return DisplaySetProvider.DisplaySets.Any(x => x.ParameterCount >= 2);
            }

            return false;
        }

        /// <summary>
        /// Detaches the colour bar handlers before dropping the control, so the dropped control no
        /// longer calls this view model.
        /// </summary>
        private void HideColorMap()
        {
            if (colorBarControlViewModel == null)
            {
                return;
            }

            ColorBarControlViewModel.ColorBarChanged -= HandleColorMapChanged;
            ColorBarControlViewModel.SegmentVisibilityChanged -= HandleSegmentVisibilityChanged;
            ColorBarControlViewModel = null;
        }

        /// <summary>
        /// Works only on complete sets whose z parameter controller is available. The colour bar is
        /// the one passed in, or else the one on the set's scatterplot, or else the selected
        /// scatterplot's. Its axis label becomes the z parameter's display name and the colour map
        /// is rebuilt from that parameter.
        /// </summary>
        private void InitialiseColorBar(IScatterplotDisplaySet displaySet, IColorBarViewModel viewModel = null)
        {
            // Null and incomplete sets are skipped here.
            if (displaySet == null || !displaySet.IsComplete)
            {
                return;
            }

            var zParameterController = displaySet.GetZParameterController();
            if (zParameterController is { IsAvailable: true})
            {
                var scatterplotRenderDetails = Scene.DisplayModel.Scatterplots.FirstOrDefault(a => a.DisplaySet == displaySet) ?? Scene.DisplayModel.SelectedScatterplot;
                var colorBarViewModel = viewModel ?? scatterplotRenderDetails.GetColorBar();
                ColorBarControlViewModel?.SetColorBarViewModel(colorBarViewModel);
                colorBarViewModel.AxisLabel = zParameterController.DisplayName;
                ColorBarControlViewModel?.CreateColorMap(zParameterController);
            }
        }

        /// <summary>
        /// Autoscale and reset both go through HandleAutoScaleChanged, and reset can run only after
        /// an autoscale. The best fit and reference line commands use the can-execute checks below.
        /// The undo, redo and cursor commands call the same handlers as the bus signals.
        /// </summary>
        private void InitialiseCommands()
        {
            AutoscaleCommand = new DelegateCommand(() => HandleAutoScaleChanged(new AutoScaleChanged(true)));
            ResetAutoscaleCommand = new DelegateCommand(() => HandleAutoScaleChanged(new AutoScaleChanged(false)), () => HasAutoScaledParameters);

            var zoomBoxModeActiveStatusChanged = new ZoomBoxModeActiveStatusChanged(ZoomBoxState == ZoomBoxState.Active
                ? ZoomBoxState.Off
                : ZoomBoxState.Active);
            ZoomBoxCommand = new DelegateCommand(() => HandleZoomBoxModeActiveStatusChanged(zoomBoxModeActiveStatusChanged));
            ZoomCommand = new DelegateCommand(HandleZoomModeActiveStatusChanged);

            BestFitLinesEditorCommand = new DelegateCommand(ShowBestFitLinesEditor, CanShowBestFitLinesEditor);

            CancelLinearReferenceCommand = new DelegateCommand(CancelLinearReferenceLine, CanCancelLinearReferenceLine);
            ConfirmLinearReferenceCommand = new DelegateCommand(ConfirmLinearReferenceLine, CanConfirmLinearReferenceLine);
            PlaceLinearReferenceCommand = new DelegateCommand(PlaceLinearReferenceLine, CanPlaceLinearReferenceLine);

            UndoAllZoomsCommand = new DelegateCommand(HandleAllUndoZooms);
            UndoZoomCommand = new DelegateCommand(() => HandleUndoZoomBox(new UndoZoomBox()));
            RedoZoomCommand = new DelegateCommand(() => HandleRedoZoomBox(new RedoZoomBox()));

            HideCursorCommand = new DelegateCommand(() => HandleHideScatterplotCursor(new HideDisplayCursor()));
            ShowHideSelectedScatterplotCommand = new DelegateCommand(ExecuteShowHideSelectedScatterplot, CanExecuteShowHideSelectedScatterplot);
        }

        /// <summary>
        /// Links the GridSize and GridLines model property names to handlers raised with this
        /// instance as sender.
        /// </summary>
        private void InitialiseModelPropertyEvents()
        {
            PropertyEvents.Add(nameof(GridSize), () => RaiseEvent(HandleGridSizeModelPropertyChanged));
            PropertyEvents.Add(nameof(GridLines), () => RaiseEvent(HandleGridLinesModelPropertyChanged));
        }

        /// <summary>
        /// Only controllers with at least one parameter become display sets, using the current
        /// z-axis and colour settings. The provider's order is reconciled once after at least one
        /// was added, and the result is logged.
        /// </summary>
        private void InitializeParametersFromModel(IEnumerable<IParameterSetController> parameterSetControllers, string loggingSource)
        {
            logger.Debug("Building displaysets for " + Title + " from " + loggingSource);

            var hasDisplaySets = false;
            foreach (var psc in parameterSetControllers.Where(psc => psc.ParameterControllers.Any()))
            {
                logger.Debug("Adding Parmeter " + psc.Name);
                DisplaySetProvider.AddParameterSetController(psc, UseZAxis, UseParameterColors);
                hasDisplaySets = true;
            }

            if (hasDisplaySets)
            {
                DisplaySetProvider.ReconcileParameterSetOrder();
            }

            LogDisplaySets();
        }

        /// <summary>
        /// False when nothing is selected, so the menu item is unchecked in that case.
        /// </summary>
        private bool IsSelectedScatterplotHidden()
        {
            var selectedScatterplot = Scene.DisplayModel.SelectedScatterplot;
            return selectedScatterplot != null && !selectedScatterplot.Visible;
        }

        /// <summary>
        /// Opens the display properties window only for input tagged with this instance's
        /// identifier.
        /// </summary>
        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            // only interested in myself
            if (keyInputInfo.ViewModelId != InstanceIdentifier)
            {
                return;
            }

            DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName);
        }

        /// <summary>
        /// Logs each parameter of each set with its set index and session key; an empty slot logs
        /// as "Empty" with CompositeSessionKey.Empty.
        /// </summary>
        private void LogDisplaySets()
        {
            logger.Debug($"Display Sets for {Title}");
            logger.Debug("--------------------------------------");

            var psIndex = 0;
            foreach (var displaySet in DisplaySetProvider.DisplaySets)
            {
                foreach (var parameterController in displaySet.ParameterControllers)
                {
                    logger.Debug($"Parameter {psIndex} - {parameterController?.Name ?? "Empty"} - {parameterController?.CompositeSessionKey ?? CompositeSessionKey.Empty}");
                }

                psIndex++;
            }

            logger.Debug($"Z-Axis is {(UseZAxis ? "enabled" : "not enabled")}");
        }

        private void LogParameterSets(IEnumerable<IParameterSetController> parameterSetControllers)
        {
            logger.Debug($"Parameter Sets for {Title}");
            logger.Debug("------------------------------------------");

            var psIndex = 0;
            foreach (var psc in parameterSetControllers)
            {
                logger.Debug($"{psIndex} - {psc.Name}");
                psIndex++;
            }


            logger.Debug($"Z-Axis is {(UseZAxis ? "enabled" : "not enabled")}");
            logger.Debug($"Use Parameter Colours is {(UseParameterColors ? "enabled" : "not enabled")}");
        }

        private void OnRenderingStatisticsChanged(object sender, IRenderingStatistics statistics)
        {
            DebugInfo = statistics.ToString();
        }

        /// <summary>
        /// Goes from last to first; each non-empty listed set swaps parameters 0 and 1, x and y,
        /// and the parameter set provider is reordered to match. The lowest index of a selected
        /// listed set is reselected after the loop: with sets 1 and 3 listed and set 1 selected,
        /// index 1 is reselected. The scene is reset and data requested again.
        /// </summary>
        private void OnSwitchAxisParameters(ICollection<Guid> displaySetIds)
        {
            var displaySets = DisplaySetProvider.DisplaySets;
            var selectAxis = -1;
            for (var i = displaySets.Count - 1; i >= 0; i--)
            {
                if (!displaySets[i].IsEmpty && displaySetIds.Contains(displaySets[i].InstanceIdentifier))
                {
                    if (displaySets[i].IsSelected)
                    {
                        selectAxis = i;
                    }

                    displaySets[i].SwapParameters(0, 1);
                    ParameterSetProvider.ReorderParameters(displaySets[i].InstanceIdentifier, displaySets[i].ParameterControllers);
                }
            }

            if (selectAxis >= 0)
            {
                displaySets[selectAxis].IsSelected = true;
            }

            Scene.Reset();
            RefreshData();
        }

        /// <summary>
        /// Skipped in print mode; otherwise it rebinds the session and requests data on the
        /// background dispatcher.
        /// </summary>
        private void PeformBackgroundRefresh()
        {
            if (IsInPrintMode)
            {
                return;
            }

            Scheduler.Schedule(DispatcherSchedulerProvider.BackgroundDispatcher, () =>
            {
                ResetSession();
                RefreshData();
            });
        }

        /// <summary>
        /// Enters placement mode and shows the placer; the confirm and cancel commands become
        /// available.
        /// </summary>
        private void PlaceLinearReferenceLine()
        {
            isInPlaceReferenceLineMode = true;
            Scene.ToggleReferenceLinePlacer(true);
        }

        /// <summary>
        /// Invokes the handler with this instance as sender, which is what the
        /// IScatterplotViewModel checks in the handlers accept.
        /// </summary>
        private void RaiseEvent(EventHandler eventHandler)
        {
            eventHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// An unknown title falls back to the default colour bar. Its title is saved as
        /// SelectedColorBarName, and a new view model is built and given to the colour map control
        /// and the scatterplot; the scene is then reset.
        /// </summary>
        private void RefreshColorBarOnScatterplot(string colorBarTitle, IScatterplotRenderDetails selectedScatterplot)
        {
            var colorBarModel = colorBarProvider.GetColorBarModel(colorBarTitle)
                                ?? colorBarProvider.GetColorBarModel(Resources.DefaultColorBarName);

            SelectedColorBarName = colorBarModel.Title;
            var colorBarViewModel = colorBarProvider.CreateColorBarViewModel(colorBarModel);
            InitialiseColorBar(selectedScatterplot.DisplaySet, colorBarViewModel);
            selectedScatterplot.UpdateColorBar(colorBarViewModel);
            Scene.Reset();
        }

        /// <summary>
        /// Binds key commands to their handlers. Most handlers then check IsActive or the input's
        /// ViewModelId, so only the intended display responds.
        /// </summary>
        private void RegisterApplicationHotKeys()
        {
            keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.ToggleReferenceCursor,
                HandleToggleReferenceCursor);
            keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.ShowDisplayProperties,
                LaunchDisplayProperties);
            keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.HideShowTrace,
                HandleHideShowTrace);
            keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.HideShowCursor,
                HandleHideShowCursor);
            keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.UndoAllZooms,
                HandleUndoAllZooms);
            keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.UndoZoom,
                HandleUndoZoomBox);
            keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.RedoZoom,
                HandleRedoZoomBox);
            keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.ShowDebug,
                HandleShowDebug);
            keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.ZoomIn,
                HandleZoomIn);
            keyHandlingService.RegisterKeyInputHandler(
                InputCommandId.ZoomOut,
                HandleZoomOut);
            keyHandlingService.RegisterSingleDisplayKeyInputHandler(
                InputCommandId.Print,
                (_, _) => ExecuteSystemPrintDialogCommand());
            keyHandlingService.RegisterSingleDisplayKeyInputHandler(
                InputCommandId.PrintPreview,
                (_, _) => ExecutePrintCommand());
        }

        /// <summary>
        /// A set with no x controller (index 0) or no y controller (index 1) loses its best fit
        /// lines; the flag is passed to the scene unchanged.
        /// </summary>
        private void RemoveBestFitLinesForIncompleteDisplaySets(bool parameterSetRemoved)
        {
            foreach (var displaySet in DisplaySetProvider.DisplaySets)
            {
                if (displaySet.ParameterControllers[0] == null || displaySet.ParameterControllers[1] == null)
                {
                    Scene.RemoveDisplaySetBestFitLines(displaySet.InstanceIdentifier, parameterSetRemoved);
                }
            }
        }

        /// <summary>
        /// Looks up the set holding the parameter; the scene drops that set from its axis renderer
        /// only when one is found.
        /// </summary>
        private void RemoveDisplaySetFromAxisRenderer(IParameterController parameterController)
        {
            var scatterplotDisplaySet = DisplaySetProvider.FindDisplaySetByParameterControllerIdentifier(parameterController.InstanceIdentifier);
            if (scatterplotDisplaySet != null)
            {
                Scene.RemoveDisplaySetFromAxisRenderer(scatterplotDisplaySet.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Moves CompositeSessionEnabledChanged from the scene's old container to the current one,
        /// so only one subscription is active. With a primary session, the scene gets its point,
        /// background colour, range, session and reference cursor state. Unsynchronised sets are
        /// then cleared and the scene is reset.
        /// </summary>
        private void ResetSession()
        {
            if (CompositeSessionContainerController == null)
            {
                return;
            }

            if (Scene == null)
            {
                return;
            }

            if (Scene.CompositeSessionContainerController != null)
            {
                Scene.CompositeSessionContainerController.CompositeSessionEnabledChanged -= HandleCompositeSessionEnabledChanged;
            }

            Scene.CompositeSessionContainerController = CompositeSessionContainerController;

            if (Scene.CompositeSessionContainerController != null)
            {
                Scene.CompositeSessionContainerController.CompositeSessionEnabledChanged += HandleCompositeSessionEnabledChanged;
            }

            var session = CompositeSessionContainerController.PrimaryCompositeSession;

            if (session == null)
            {
                return;
            }

            Scene.UpdatePoint(session.Point);

            Scene.UpdateBackgroundColor(BackgroundColor);

            if (session.Timebase != null)
            {
                Scene.UpdateRange(session.Timebase.Start, session.Timebase.End);
            }

            Scene.SetCurrentSession(session);
            Scene.SetReferenceCursorState(session.IsReferenceCursorEnabled);

            // The reference point is passed on only while the session's reference cursor is
            // enabled.
            if (session.IsReferenceCursorEnabled)
            {
                Scene.SetReferenceCursorPoint(session.ReferencePoint);
            }

            ClearDisplaySets();
            Scene.Reset();
        }

        /// <summary>
        /// Matches saved best fit lines by parameter name: a line saved with x named A and y named
        /// B is pointed at this set when its controllers at indexes 0 and 1 are named A and B.
        /// </summary>
        private void ResyncBestFitLineParameterSetDisplaySetIdentifier(
            IReadOnlyList<IParameterController> parameterControllers, Guid displayIdentifier)
        {
            var xName = parameterControllers[0].Name;
            var yName = parameterControllers[1].Name;

            foreach (var reference in BestFitLineParameterSets)
            {
                if (reference.XParameterName == xName && reference.YParameterName == yName)
                {
                    Scene.DisplayModel.UpdateBestFitLineParameterSetDisplaySetIdentifier(reference.InstanceIdentifier, displayIdentifier);
                }
            }
        }

        /// <summary>
        /// Flips the scene cursor's visibility on the active display and stores the state that the
        /// scene returns.
        /// </summary>
        private void SetCursorVisibility()
        {
            if (!IsActive)
            {
                return;
            }

            IsCursorHidden = Scene.SetCursorVisibility(!Scene.Cursor.Visible);
        }

        /// <summary>
        /// The same defaults as the GridSize, GridLines and CustomGridSize getters: Normal, All and
        /// 2.
        /// </summary>
        private void SetDefaultScatterplotValues()
        {
            Scene.UpdateGridSize(GridSize.Normal);
            Scene.UpdateGridLines(GridLines.All);
            Scene.UpdateCustomGridSize(2);
        }

        /// <summary>
        /// Before opening, best fit lines whose display set identifier is no longer among the
        /// provider's sets are logged and removed. The editor gets the lines, the sets with two or
        /// more parameters, a command that saves edits, and a command that computes coefficients
        /// for a set.
        /// </summary>
        private void ShowBestFitLinesEditor()
        {
            var invalidDisplaySets = BestFitLineParameterSets.Select(x => x.DisplaySetIdentifier).Distinct()
                .Where(id => DisplaySetProvider.DisplaySets.All(d => d.InstanceIdentifier != id)).ToList();

            foreach (var displaySetId in invalidDisplaySets)
            {
                logger.Error(
                    $"Removing best fit lines for scatterplot {Model.Title} on page {Display.ParentIdentity} for display set {displaySetId}. Reopen #68836 if there is no good reason why best fit lines should be out of sync with display sets.");
                Scene.RemoveDisplaySetBestFitLines(displaySetId, true);
            }

            viewService.OpenOrActivateWindow(ScatterplotResources.BestFitLinesEditorDialog,
                new Parameter<IEnumerable<IBestFitLineParameterSet>>(BestFitLineParameterSets),
                new Parameter<IReadOnlyList<IScatterplotDisplaySet>>(DisplaySetProvider.DisplaySets
                    .Where(s => s.ParameterCount >= 2)
                    .ToList()),
                new Parameter<DelegateCommand<List<IBestFitLineParameterSet>>>(new DelegateCommand<List<IBestFitLineParameterSet>>(UpdateBestFitLineParameterSetCollection)),
                new Parameter<DelegateCommand<Guid>>(new DelegateCommand<Guid>(GetBestFitCoefficientsForCurrentDataSet)));
        }

        /// <summary>
        /// Creates the colour map control and attaches its handlers only once; later calls reuse
        /// it. The colour bar is set up for the given set, or else the selected scatterplot's set.
        /// </summary>
        private void ShowColorMap(IScatterplotDisplaySet displaySet = null)
        {
            if (colorBarControlViewModel == null)
            {
                ColorBarControlViewModel = new ColorBarControlViewModel(DialogProvider, colorBarProvider, DispatcherSchedulerProvider);

                ColorBarControlViewModel.ColorBarChanged += HandleColorMapChanged;
                ColorBarControlViewModel.SegmentVisibilityChanged += HandleSegmentVisibilityChanged;
            }

            InitialiseColorBar(displaySet ?? Scene.DisplayModel.SelectedScatterplot?.DisplaySet);
        }

        /// <summary>
        /// Collects the controllers of every parameter set whose instance identifier is in the list
        /// and opens them together; a null list does nothing.
        /// </summary>
        private void ShowParameterPropertiesWindow(IEnumerable<Guid> parameters)
        {
            if (parameters == null)
            {
                return;
            }

            var parameterControllers = ParameterSetProvider
                .ParameterSetControllers
                .SelectMany(x => x.ParameterControllers)
                .Where(x => parameters.Contains(x.InstanceIdentifier))
                .ToList();

            ParameterPropertiesController.ShowParameterProperties(parameterControllers, ParameterPropertiesViewName);
        }

        /// <summary>
        /// Every handler attached here is detached in UnsubscribeFromDisplaySetManagerEvents.
        /// </summary>
        private void SubscribeToDisplaySetManagerEvents()
        {
            DisplaySetProvider.ScatterplotDisplaySetSynchronised += HandleDisplaySetSynchronised;
            DisplaySetProvider.ScatterplotDisplaySetAdded += HandleDisplaySetAdded;
            DisplaySetProvider.ScatterplotDisplaySetRemoved += HandleDisplaySetRemoved;
            DisplaySetProvider.ScatterplotDisplaySetParameterAdded += HandleDisplaySetParameterAdded;
            DisplaySetProvider.ScatterplotDisplaySetParametersSwapped += HandleDisplaySetParametersSwapped;
            DisplaySetProvider.ScatterplotDisplaySetIndexesRefreshed += HandleDisplaySetIndexesRefreshed;
            DisplaySetProvider.ScatterplotDisplaySetsColorsChanged += HandleDisplaySetColorChanged;
        }

        /// <summary>
        /// A change to BackgroundColor is forwarded to the scene, and the remaining handlers are
        /// detached in UnsubscribeFromEvents.
        /// </summary>
        private void SubscribeToEvents()
        {
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(BackgroundColor))
                {
                    Scene.UpdateBackgroundColor(BackgroundColor);
                }
            };

            activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayManagerActiveDisplayChanged;
            performanceSettingsProvider.MaximumUpdateIntervalsChanged += HandleMaximumUpdateIntervalsChanged;
            ParameterSetProvider.ParameterSetControllerAdded += HandleParameterSetProviderParameterSetControllerAdded;

            SessionService.CompositeSessionColorChanged += HandleSessionServiceCompositeSessionColorChanged;
            SessionService.CompositeSessionUnloading += HandleSessionServiceCompositeSessionUnloading;
            SessionService.CompositeSessionLoaded += HandleSessionServiceCompositeSessionLoaded;
        }

        /// <summary>
        /// Every display limit and visibility event of the set goes to HandleLimitsChanged, and
        /// data results go to HandleParameterDisplaySetDataResultChanged.
        /// </summary>
        private void SubscribeToEvents(IScatterplotDisplaySet scatterplotDisplaySet)
        {
            scatterplotDisplaySet.DataResultChanged += HandleParameterDisplaySetDataResultChanged;

            scatterplotDisplaySet.DisplayMinimumChanged += HandleLimitsChanged;
            scatterplotDisplaySet.DisplayMaximumChanged += HandleLimitsChanged;

            scatterplotDisplaySet.CriticalMinimumChanged += HandleLimitsChanged;
            scatterplotDisplaySet.CriticalMaximumChanged += HandleLimitsChanged;

            scatterplotDisplaySet.WarningMinimumChanged += HandleLimitsChanged;
            scatterplotDisplaySet.WarningMaximumChanged += HandleLimitsChanged;

            scatterplotDisplaySet.ShowWarningLimitsChanged += HandleLimitsChanged;
            scatterplotDisplaySet.ShowCriticalLimitsChanged += HandleLimitsChanged;

            scatterplotConfigurationService.MaximumNumberOfParamtersChanged += HandleScatterplotConfigurationServiceMaximumNumberOfParametersChanged;
        }

        private void SubscribeToSceneEvents()
        {
            Scene.SampleCountChanged += HandleSampleCountChanged;
            Scene.AxisClicked += HandleAxisClicked;
            Scene.AxisDoubleClicked += HandleAxisDoubleClicked;
            Scene.AxisParametersSwitched += HandleAxisParametersSwitched;
            Scene.PointChanged += HandleScenePointChanged;
            Scene.LivePrivateIntervalChanged += HandleLivePrivateIntervalChanged;
            Scene.LivePausedTimebaseChanged += HandleLivePausedTimebaseChanged;
            Scene.TimebaseChanged += HandleTimebaseChanged;
            Scene.InteractionModeChanged += HandleInteractionModeChanged;
            Scene.CanUndoZoomChanged += HandleCanUndoZoomChanged;
            Scene.CanRedoZoomChanged += HandleCanRedoZoomChanged;
            Scene.ZoomLevelChanged += HandleZoomLevelChanged;
            Scene.SelectedScatterplotChanged += HandleSelectedScatterplotChanged;
            Scene.FontChanged += HandleFontChanged;
            Scene.ContextMenuRequested += HandleContextMenuRequested;
        }

        /// <summary>
        /// The undo signal is handled by HandleUndoAllZoomsSignal and the redo signal by
        /// HandleRedoZoomBox; each handler checks IsActive.
        /// </summary>
        private void SubscribeToSignals()
        {
            Subscribe<AutoScaleChanged>(HandleAutoScaleChanged);
            Subscribe<ZoomBoxModeActiveStatusChanged>(HandleZoomBoxModeActiveStatusChanged);
            Subscribe<UndoZoomBox>(HandleUndoAllZoomsSignal);
            Subscribe<RedoZoomBox>(HandleRedoZoomBox);
            Subscribe<UseZAxisChanged>(HandleUseZAxisChanged);
            Subscribe<HideDisplayCursor>(HandleHideScatterplotCursor);
        }

        private void SynchroniseAvailableDisplaySet(IEnumerable<IParameterSetController> parameterSetControllers)
        {
            foreach (var parameterSetController in parameterSetControllers)
            {
                var scatterplotDisplaySet = DisplaySetProvider.DisplaySets?.FirstOrDefault(ds =>
                    ds.AreParametersSynchronised &&
                    ds.ParameterControllers[0] != null &&
                    parameterSetController.ParameterControllers.Any(p => p != null && p.InstanceIdentifier == ds.ParameterControllers[0].InstanceIdentifier));

                if (scatterplotDisplaySet is null)
                {
                    continue;
                }

                scatterplotDisplaySet.SyncCompositeSessionKey();
            }
        }

        private void SynchroniseCompareSetParameter(IParameterController parameterController)
        {
            if (parameterController.Model.IsCompareSetParameter)
            {
                foreach (var displaySet in DisplaySetProvider.DisplaySets)
                {
                    displaySet.SyncCompositeSessionKey();
                }
                RefreshData();
            }
        }

        /// <summary>
        /// Unregisters only when the loop is disabled and still registered, so an enabled loop
        /// keeps running.
        /// </summary>
        private void UnregisterUpdateLoop()
        {
            lock (updateLoopLock)
            {
                if (!isUpdateLoopEnabled && isUpdateLoopRegistered)
                {
                    updateLoop.Unregister(this);
                    isUpdateLoopRegistered = false;
                }
            }
        }

        private void UnsubscribeFromDisplaySetManagerEvents()
        {
            DisplaySetProvider.ScatterplotDisplaySetSynchronised -= HandleDisplaySetSynchronised;
            DisplaySetProvider.ScatterplotDisplaySetAdded -= HandleDisplaySetAdded;
            DisplaySetProvider.ScatterplotDisplaySetRemoved -= HandleDisplaySetRemoved;
            DisplaySetProvider.ScatterplotDisplaySetParameterAdded -= HandleDisplaySetParameterAdded;
            DisplaySetProvider.ScatterplotDisplaySetParametersSwapped -= HandleDisplaySetParametersSwapped;
            DisplaySetProvider.ScatterplotDisplaySetIndexesRefreshed -= HandleDisplaySetIndexesRefreshed;
            DisplaySetProvider.ScatterplotDisplaySetsColorsChanged -= HandleDisplaySetColorChanged;
        }

        /// <summary>
        /// Also detaches the colour bar handlers when a colour map control exists.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            UnsubscribeFromSceneEvents();
            UnsubscribeFromDisplaySetManagerEvents();

            activeDisplayManager.ActiveDisplayChanged -= HandleActiveDisplayManagerActiveDisplayChanged;
            performanceSettingsProvider.MaximumUpdateIntervalsChanged -= HandleMaximumUpdateIntervalsChanged;
            ParameterSetProvider.ParameterSetControllerAdded -= HandleParameterSetProviderParameterSetControllerAdded;

            SessionService.CompositeSessionColorChanged -= HandleSessionServiceCompositeSessionColorChanged;
            SessionService.CompositeSessionUnloading -= HandleSessionServiceCompositeSessionUnloading;
            SessionService.CompositeSessionLoaded -= HandleSessionServiceCompositeSessionLoaded;

            if (ColorBarControlViewModel != null)
            {
                ColorBarControlViewModel.ColorBarChanged -= HandleColorMapChanged;
                ColorBarControlViewModel.SegmentVisibilityChanged -= HandleSegmentVisibilityChanged;
            }
        }

        private void UnsubscribeFromEvents(IScatterplotDisplaySet scatterplotDisplaySet)
        {
            scatterplotDisplaySet.DataResultChanged -= HandleParameterDisplaySetDataResultChanged;

            scatterplotDisplaySet.DisplayMinimumChanged -= HandleLimitsChanged;
            scatterplotDisplaySet.DisplayMaximumChanged -= HandleLimitsChanged;

            scatterplotDisplaySet.CriticalMinimumChanged -= HandleLimitsChanged;
            scatterplotDisplaySet.CriticalMaximumChanged -= HandleLimitsChanged;

            scatterplotDisplaySet.WarningMinimumChanged -= HandleLimitsChanged;
            scatterplotDisplaySet.WarningMaximumChanged -= HandleLimitsChanged;

            scatterplotDisplaySet.ShowWarningLimitsChanged -= HandleLimitsChanged;
            scatterplotDisplaySet.ShowCriticalLimitsChanged -= HandleLimitsChanged;

            scatterplotConfigurationService.MaximumNumberOfParamtersChanged -= HandleScatterplotConfigurationServiceMaximumNumberOfParametersChanged;
        }

        /// <summary>
        /// Also detaches the session-enabled handler that ResetSession attached to the scene's
        /// container.
        /// </summary>
        private void UnsubscribeFromSceneEvents()
        {
            Scene.SampleCountChanged -= HandleSampleCountChanged;
            Scene.AxisClicked -= HandleAxisClicked;
            Scene.AxisDoubleClicked -= HandleAxisDoubleClicked;
            Scene.AxisParametersSwitched -= HandleAxisParametersSwitched;
            Scene.PointChanged -= HandleScenePointChanged;
            Scene.LivePrivateIntervalChanged -= HandleLivePrivateIntervalChanged;
            Scene.LivePausedTimebaseChanged -= HandleLivePausedTimebaseChanged;
            Scene.TimebaseChanged -= HandleTimebaseChanged;
            Scene.InteractionModeChanged -= HandleInteractionModeChanged;
            Scene.CanUndoZoomChanged -= HandleCanUndoZoomChanged;
            Scene.CanRedoZoomChanged -= HandleCanRedoZoomChanged;
            Scene.ZoomLevelChanged -= HandleZoomLevelChanged;
            Scene.SelectedScatterplotChanged -= HandleSelectedScatterplotChanged;
            Scene.FontChanged -= HandleFontChanged;
            Scene.ContextMenuRequested -= HandleContextMenuRequested;

            if (Scene.CompositeSessionContainerController != null)
            {
                Scene.CompositeSessionContainerController.CompositeSessionEnabledChanged -= HandleCompositeSessionEnabledChanged;
            }
        }

        /// <summary>
        /// The scene gets its own list built by ToList, and the model stores the edited list under
        /// the BestFitLineParameterSets key that ProcessModel reads.
        /// </summary>
        private void UpdateBestFitLineParameterSetCollection(List<IBestFitLineParameterSet> bestFitLineParameterSets)
        {
            Scene.UpdateBestFitLineParameterSetCollection(bestFitLineParameterSets.ToList());
            Display.SetValue(ScatterplotResources.BestFitLineParameterSets, bestFitLineParameterSets);
        }

        /// <summary>
        /// The scene is active only when a container has a visible session and at least one display
        /// set has two or more parameters; with visible sessions but one parameter in every set, it
        /// is inactive.
        /// </summary>
        private void UpdateSceneIsActive()
        {
            Scene.IsActive =
                CompositeSessionContainerController is { CompositeSessions: var compositeSessions } &&
                compositeSessions.Any(x => x.IsVisible == true) &&
                DisplaySetProvider.DisplaySets.Any(x => x.ParameterCount > 1);
        }

        #endregion
    }
}
