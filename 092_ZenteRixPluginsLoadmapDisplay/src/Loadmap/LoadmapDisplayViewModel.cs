/*
 * Turns up to two dropped or session-supplied parameters into display sets, hands them to a
 * loadmap scene, and drives data refreshes through a data controller. Parameters reach the
 * display-set provider through Drop or the base-class parameter hooks; the provider's events then
 * subscribe each display set and add it to the scene, and data results and limit changes flow from
 * display sets into the scene. ResetSession points the scene at the primary composite session and
 * moves the single LapsRebuilt subscription there, which feeds lastLapDataRange for per-lap
 * refreshes. Persisted settings are read and written through property storage, and their changes
 * are routed through PropertyChanged into UpdatePropertyRelatedItems. The controller and scene
 * receive update-loop ticks only while ShouldRetrieveData is true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
using ZenteRix.Plugins.LoadmapDisplay.Helpers;
using ZenteRix.Plugins.LoadmapDisplay.Input;
using ZenteRix.Plugins.LoadmapDisplay.Interfaces;
using ZenteRix.Plugins.LoadmapDisplay.Properties;
using ZenteRix.Plugins.LoadmapDisplay.Loadmap;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
using SciChart.Charting.Visuals.RenderableSeries;

namespace ZenteRix.Plugins.LoadmapDisplay.Loadmap
{
    /// <summary>
    /// Members such as ParameterSetProvider, CompositeSessionContainerController, Scheduler,
    /// SignalBus and the overridden On... hooks come from DisplayViewModelBase; this class reacts
    /// to those hooks and keeps the scene, provider and controller consistent with them.
    /// </summary>
    internal sealed class LoadmapDisplayViewModel : DisplayViewModelBase, ILoadmapDisplayViewModel
    {
        /// <summary>
        /// Passed to SetMaximumNumberOfParameters in the constructor; the axis click handlers read
        /// ParameterControllers[0] as the x-axis parameter and ParameterControllers[1] as the
        /// y-axis parameter.
        /// </summary>
        private const int MaximumNumberOfParameters = 2;
        /// <summary>
        /// Upper bound checked by the FixedSampleCount setter; 1000000 is accepted, 1000001 is
        /// rejected with a status message.
        /// </summary>
        private const int MaximumNumberOfFixedSamples = 1000000;
        /// <summary>
        /// Upper bound checked by the FixedFrequencyHertz setter; 1000 is accepted, while 1000.5
        /// and 0 are both rejected and the stored value stays as it was.
        /// </summary>
        private const int MaximumFixedFrequency = 1000;
        /// <summary>
        /// Exposed through DataTypes; Drop returns false for any payload that is not a
        /// DraggedParameters.
        /// </summary>
        private static readonly Type[] SupportedDragDropTypes =
        {
            typeof(DraggedParameters)
        };

        /// <summary>
        /// Supplies the colour bar model and its view model when SelectedColorBarName changes.
        /// </summary>
        private readonly IColorBarProvider colorBarProvider;
        private readonly IDisplaySetManager displaySetManager;
        private readonly IKeyHandlingService keyHandlingService;
        /// <summary>
        /// Created from the display-set provider and the parameter set provider. It receives the
        /// data point mode, fixed frequency and fixed sample count, and every RefreshData request
        /// goes through it.
        /// </summary>
        private readonly IDataController loadmapDataController;

        /// <summary>
        /// Shared with WPF through EnableCollectionSynchronization, so ContextMenuItems can be
        /// rebuilt under this lock while bound controls read it.
        /// </summary>
        private readonly object contextMenuItemsLock = new object();
        /// <summary>
        /// The controller and the scene are registered here only while ShouldRetrieveData is true,
        /// and they are unregistered again on dispose.
        /// </summary>
        private readonly IUpdateLoop updateLoop;
        private readonly IWindowLoader windowLoader;

        /// <summary>
        /// Backing field for ColorBarControlViewModel; HideColorMap checks this field for null
        /// before detaching handlers.
        /// </summary>
        private IColorBarControlViewModel colorBarControlViewModel;

        /// <summary>
        /// Rebuilt by UpdateColourMap from the minimum and maximum colours and the scene's colour
        /// bar limits.
        /// </summary>
        private HeatmapColorPalette colourMap;
        /// <summary>
        /// Range of the most recently completed lap, set in PrimaryCompositeSessionLapsRebuilt; it
        /// stays null until the primary session has at least two laps, and RefreshData skips the
        /// per-lap request while it is null.
        /// </summary>
        private DataRange lastLapDataRange;
        /// <summary>
        /// Session that currently holds the LapsRebuilt handler, so ResetSession and disposal can
        /// unhook that session even after the primary session has changed.
        /// </summary>
        private ICompositeSessionController subscribedCompositeSession;

        /// <summary>
        /// The display-set provider is built before the data controller because the controller
        /// takes it as an argument. Event subscriptions, hotkeys and commands are set up before the
        /// first ResetSession, which only takes effect if a session container is already present.
        /// </summary>
        public LoadmapDisplayViewModel(ILoadmapScene scene,
                                       IColorBarProvider colorBarProvider,
                                       IKeyHandlingServiceFactory keyHandlingServiceFactory,
                                       IDisplaySetManager displaySetManager,
                                       IDisplaySetProviderFactory displaySetProviderFactory,
                                       IDataControllerFactory loadmapDataControllerFactory,
                                       IUpdateLoop updateLoop,
                                       IDefaultXAxisMappingProvider defaultXAxisMappingProvider,
                                       IWindowLoader windowLoader,
                                       IComponentResolver componentResolver)
            : base(componentResolver)
        {
            Scene = scene;
            // Removed again in OnDisposeManagedResources before the scene is disposed.
            Scene.ColorBarLimitsChanged += HandleSceneColorBarLimitsChanged;

            this.colorBarProvider = colorBarProvider;
            this.displaySetManager = displaySetManager;
            this.updateLoop = updateLoop;
            this.windowLoader = windowLoader;
            DisplaySetProvider = displaySetProviderFactory.Create(ParameterSetProvider);
            loadmapDataController = loadmapDataControllerFactory.Create(DisplaySetProvider, ParameterSetProvider);
            ContextMenuItems = new ZenteRix.Api.DeferredNotificationObservableCollection<ZenteRix.Api.Presentation.Menu.IContextMenuItemViewModel>();
            // Lets the bound menu read ContextMenuItems while InitialiseContextMenu rebuilds it
            // under contextMenuItemsLock.
            BindingOperations.EnableCollectionSynchronization(ContextMenuItems, contextMenuItemsLock);
            
            SetMaximumNumberOfParameters(MaximumNumberOfParameters);

            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

            SubscribeToDisplaySetManagerEvents();
            RegisterApplicationHotKeys();
            InitialiseCommands();

            // The x-axis mapping is set before ResetSession, so the scene sees it when the session
            // is first attached.
            ParameterSetProvider.SetXAxisMappingInstance(defaultXAxisMappingProvider.DefaultXAxisMappingInstance);
            ResetSession();
            LoadedCommand = new DelegateCommand(OnLoaded);
            XAxisDoubleClickCommand = new DelegateCommand(OnXAxisDoubleClick);
            YAxisDoubleClickCommand = new DelegateCommand(OnYAxisDoubleClick);

            XAxisLeftClickCommand = new DelegateCommand(OnXAxisLeftClick);
            YAxisLeftClickCommand = new DelegateCommand(OnYAxisLeftClick);

            // Every later setting change, whether from the properties UI or from code, is handled
            // by UpdatePropertyRelatedItems.
            PropertyChanged += UpdatePropertyRelatedItems;
        }

        /// <summary>
        /// Migrates a legacy stored colour. The first read that finds a DisplayBackgroundColor
        /// value removes that key, writes the converted colour through the setter and returns it.
        /// Later reads find the default marker and fall through to the stored BackgroundColor,
        /// which defaults to black.
        /// </summary>
        public override AtlasColor BackgroundColor
        {
            get
            {
                // If this model still has a DisplayBackgroundColor value (instead of a BackgroundColor value), use it. The next property set will overwrite the stale value.
                var oldValue = DisplayBackgroundColor;
                // default(Color) is the getter's fallback for DisplayBackgroundColor, so it marks
                // that no legacy value is stored.
                if (oldValue != default(Color))
                {
                    Model.RemoveValue(nameof(DisplayBackgroundColor));
                    // An assignment expression yields the assigned value, so this returns the
                    // converted colour without reading it back from storage.
                    return BackgroundColor = oldValue.ToAtlasColor();
                }

                return GetPropertyValue(AtlasColors.Black);
            }
            set { SetPropertyValue(BackgroundColor, value); }
        }

        public IColorBarControlViewModel ColorBarControlViewModel
        {
            get { return colorBarControlViewModel; }
            set { SetProperty(ref colorBarControlViewModel, value); }
        }

        public Dock ColourBarPlacement
        {
            get { return GetPropertyValue(Dock.Left); }
            set { SetPropertyValue(ColourBarPlacement, value); }
        }

        /// <summary>
        /// Held in a field rather than in property storage; RefreshData runs only when SetProperty
        /// reports a change, so assigning an identical palette does nothing.
        /// </summary>
        public HeatmapColorPalette ColourMap
        {
            get { return colourMap; }
            set
            {
                // SetProperty returns true only when the value actually changes.
                if (SetProperty(ref colourMap, value))
                {
                    RefreshData();
                }
            }
        }

        /// <summary>
        /// Rebuilt on each ShowContextMenuCommand by InitialiseContextMenu.
        /// </summary>
        public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems { get; }

        /// <summary>
        /// Default AllSamples. A change reaches the data controller through
        /// UpdatePropertyRelatedItems, and OnInitialised pushes the stored value through
        /// ApplyModelProperties.
        /// </summary>
        public DataPointMode DataPointMode
        {
            get { return GetPropertyValue(DataPointMode.AllSamples); }
            set { SetPropertyValue(DataPointMode, value); }
        }

        public Type[] DataTypes
        {
            get { return SupportedDragDropTypes; }
        }

        /// <summary>
        /// Read-only access to the legacy key that the BackgroundColor getter migrates and removes.
        /// </summary>
        private Color DisplayBackgroundColor
        {
            get { return GetPropertyColorValue(default(Color)); }
        }

        /// <summary>
        /// Persisted colours pushed into the provider in OnInitialised and overwritten whenever the
        /// provider raises DisplaySetsColorsChanged.
        /// </summary>
        public AtlasColor[] DisplaySetColors
        {
            get { return GetPropertyValue(System.Array.Empty<AtlasColor>()); }
            set { SetPropertyValue(DisplaySetColors, value); }
        }

        public IDisplaySetProvider DisplaySetProvider { get; }

        public Point DropMousePosition { get; set; }

        /// <summary>
        /// Default 20 Hz. An unchanged value returns before validation. A value outside (0, 1000]
        /// leaves the stored value as it was and sends an error status. A valid value is stored,
        /// copied into the data controller, and a refresh is requested.
        /// </summary>
        public double FixedFrequencyHertz
        {
            get { return GetPropertyValue(20.0); }
            set
            {
                // Setting the current value again triggers neither a status message nor a refresh.
                if (FixedFrequencyHertz.Equals(value))
                    return;
                if (value <= 0 || value > MaximumFixedFrequency)
                {
                    SignalBus.SendStatusMessage(Resources.StatusBarMessageFixedFrequencyOutOfRange, StatusMessageState.Error);
                    return;
                }

                SetPropertyValue(value);
                loadmapDataController.FixedFrequencyHertz = value;
                RefreshData();
            }
        }

        /// <summary>
        /// Default 10000 samples. It follows the same pattern as FixedFrequencyHertz: an equal
        /// value is ignored, a value outside 1..1000000 is rejected with an error status, and a
        /// valid value is stored, pushed into the controller and followed by a refresh.
        /// </summary>
        public int FixedSampleCount
        {
            get { return GetPropertyValue(10000); }
            set
            {
                if (FixedSampleCount == value)
                    return;
                if (value <= 0 || value > MaximumNumberOfFixedSamples)
                {
                    SignalBus.SendStatusMessage(Resources.StatusBarMessageNumberOfFixedSamplesOutOfRange, StatusMessageState.Error);
                    return;
                }

                SetPropertyValue(value);
                loadmapDataController.FixedSampleCount = value;
                RefreshData();
            }
        }

        public ICommand LoadedCommand { get; }

        public Color MaximumColour
        {
            get { return GetPropertyColorValue(Colors.DeepPink); }
            set { SetPropertyColorValue(MaximumColour, value); }
        }

        public Color MinimumColour
        {
            get { return GetPropertyColorValue(Colors.Blue); }
            set { SetPropertyColorValue(MinimumColour, value); }
        }

        /// <summary>
        /// When true, RefreshData may use the last completed lap instead of the whole timebase (see
        /// ShouldOnlyReactToLapsChanges), and each lap rebuild requests data for that lap.
        /// </summary>
        public bool RefreshPerLap
        {
            get { return GetPropertyValue(false); }
            set { SetPropertyValue(RefreshPerLap, value); }
        }

        public ILoadmapScene Scene { get; set; }

        /// <summary>
        /// The setter calls InitialiseColorBar only when the stored name changes.
        /// InitialiseColorBar calls into ColorBarControlViewModel, so that property has to be
        /// assigned before a new name is set.
        /// </summary>
        public string SelectedColorBarName
        {
            get { return GetPropertyValue(ZenteRix.Api.Properties.Resources.DefaultColorBarName); }
            set
            {
                if (SetPropertyValue(SelectedColorBarName, value, nameof(SelectedColorBarName)))
                {
                    InitialiseColorBar(value);
                }
            }
        }

        public ICommand ShowContextMenuCommand { get; private set; }
        public ICommand XAxisDoubleClickCommand { get; }
        public ICommand XAxisLeftClickCommand { get; }

        /// <summary>
        /// Default 10. It is copied into Scene.XBucketCount in OnLoaded and, after a change, in
        /// UpdatePropertyRelatedItems, which also refreshes the data.
        /// </summary>
        public int XBucketCount
        {
            get { return GetPropertyValue(10); }
            set
            {
                SetPropertyValue(XBucketCount, value);
            }
        }

        public ICommand YAxisDoubleClickCommand { get; }
        public ICommand YAxisLeftClickCommand { get; }

        /// <summary>
        /// Default 10; handled like XBucketCount, but it drives Scene.YBucketCount.
        /// </summary>
        public int YBucketCount
        {
            get { return GetPropertyValue(10); }
            set { SetPropertyValue(YBucketCount, value); }
        }

        /// <summary>
        /// Returns true for any DraggedParameters payload and false for anything else. Only
        /// parameters dragged from a different display are added.
        /// </summary>
        public bool Drop(object data, IDropTarget dropTarget = null, bool removeSource = false)
        {
            var draggedParameters = data as DraggedParameters;

            if (draggedParameters == null)
            {
                return false;
            }

            // A drag that started in this same display adds no parameters.
            if (InstanceIdentifier == draggedParameters.SourceDisplayIdentifier)
            {
                if (DropMousePosition != default(Point))
                {
                    DropMousePosition = DropMousePosition;
                }
            }
            else
            {
                // The provider adds the sets, and the resulting display-set events and
                // OnParameterAdded calls bring the parameters into the scene.
                ParameterSetProvider.AddParameterSets(draggedParameters.ParameterSetModels);
            }

            return true;
        }

        /// <summary>
        /// Wired to both DisplayMinimumChanged and DisplayMaximumChanged of each subscribed display
        /// set; senders that are not an IDisplaySet are ignored.
        /// </summary>
        public void HandleLimitsChanged(object sender, EventArgs eventArgs)
        {
            var displaySet = sender as IDisplaySet;
            if (displaySet != null)
            {
                Scene.UpdateLimits(displaySet.InstanceIdentifier);
            }
        }

        public override string ToString()
        {
            // Scene is null after disposal, so this then returns an empty string.
            return Scene?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Keyboard shortcut items come first, followed by the base display items.
        /// </summary>
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            var menuItems = new List<IContextMenuItemViewModel>();
            menuItems.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(true));
            menuItems.AddRange(base.GetContextMenuItemsForDisplay());
            return menuItems;
        }

        /// <summary>
        /// Toggles the scene's updating and the update-loop registration of both the controller and
        /// the scene together. The IsDisposed check comes after the base call because Scene is null
        /// once the view model is disposed.
        /// </summary>
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            if (IsDisposed)
                return;

            Scene.ShouldUpdate = ShouldRetrieveData;

            if (ShouldRetrieveData)
            {
                // Names are built from Title, so the two registrations for one display are
                // distinguished by their suffixes.
                updateLoop.Register(loadmapDataController, Title + "_DataController");
                updateLoop.Register(Scene, Title + "_ILoadmapScene");
            }
            else
            {
                updateLoop.Unregister(loadmapDataController);
                updateLoop.Unregister(Scene);
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher. It first resyncs the session keys of existing display sets,
        /// then feeds every parameter controller of the synced sets into the provider, and finally
        /// queues a reset and refresh on the background dispatcher.
        /// </summary>
        protected override void OnAllParameterSetControllersSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () =>
            {
                // The view model may be disposed before the scheduled work runs; a disposed
                // provider must not be touched.
                if (DisplaySetProvider.IsDisposed)
                    return;

                // we need to cleanup any lingering empty display sets, potentially left after recovery sessions where the compositeSessionKey will have rebuilt from session name
                // and then a comparator parameter has been assigned. Or in replay sessions where a '1 and 2' display set gets created but then parameter 1 is changed with the
                // null option hence the left over empty result.
                foreach (var displaySet in DisplaySetProvider.DisplaySets.ToList())
                    if (displaySet.ParameterControllers.Any(x => (x != null && x.IsAvailable)))
                        displaySet.SyncCompositeSessionKey();

                // Every controller of every synced set is offered to the provider.
                foreach (var parameterSetController in e.ParameterSetControllers)
                    foreach (var parameterController in parameterSetController.ParameterControllers)
                        DisplaySetProvider.AddParameterController(parameterController);

                PeformBackgroundRefresh();
            });
        }

        /// <summary>
        /// The active flag, the data controller's container and the scene session are all updated
        /// for the new container, and in that order.
        /// </summary>
        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();
            UpdateSceneIsActive();
            loadmapDataController.CompositeSessionContainer = CompositeSessionContainerController;
            ResetSession();
        }

        /// <summary>
        /// Clears the scene's session when no container remains or when every remaining composite
        /// session is hidden; for example, removing the only visible session out of two leaves the
        /// scene with no session.
        /// </summary>
        protected override void OnCompositeSessionRemoved(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            base.OnCompositeSessionRemoved(compositeSessionInstanceIdentifier);

            if (CompositeSessionContainerController == null || !CompositeSessionContainerController.CompositeSessions.Any(x => x.IsVisible))
            {
                Scene.SetCurrentSession(null);
            }
        }

        /// <summary>
        /// The lap handler is detached from the current primary before the base removes the
        /// session, and ResetSession then attaches it to whichever session becomes primary.
        /// </summary>
        protected override void OnCompositeSessionRemoving(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            UnSubscribteToCompositeEvents(CompositeSessionContainerController.PrimaryCompositeSession);

            base.OnCompositeSessionRemoving(compositeSessionInstanceIdentifier);

            ResetSession();
        }

        /// <summary>
        /// Teardown order matters. Update-loop ticks are stopped first, then event handlers are
        /// detached, display sets are removed from the scene and the provider is deregistered, and
        /// the scene is disposed and nulled last. Code that checks Scene == null treats that state
        /// as disposed.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            updateLoop.Unregister(loadmapDataController);
            updateLoop.Unregister(Scene);

            if (subscribedCompositeSession != null)
                UnSubscribteToCompositeEvents(subscribedCompositeSession);

            // Detaches the hidden-state handler from every parameter controller of every parameter
            // set.
            foreach (var parameterController in ParameterSetProvider.ParameterSetControllers.SelectMany(c => c.ParameterControllers))
                parameterController.IsHiddenChanged -= HandleParameterControllerIsHiddenChanged;

            keyHandlingService.Dispose();

            UnsubscribeFromDisplaySetManagerEvents();

            DisposeParameters();

            displaySetManager.RemoveDisplaySetProvider(ScopeIdentity);

            HideColorMap();

            Scene.ColorBarLimitsChanged -= HandleSceneColorBarLimitsChanged;
            Scene.Dispose();
            Scene = null;

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Gives the scene this display's identity and registers the provider with the manager
        /// before pushing colours, controller settings and parameters into it, then recomputes
        /// whether the scene is active.
        /// </summary>
        protected override void OnInitialised()
        {
            base.OnInitialised();

            Scene.Identity = ScopeIdentity.Identity;
            // Parameter sampling is set to follow scene panning.
            ParameterSetProvider.SampleMode = SampleMode.ScenePanning;

            displaySetManager.InitialiseDisplaySetProvider(ScopeIdentity, DisplaySetProvider);

            DisplaySetProvider.SetDisplaySetColors(DisplaySetColors);
            // The property setters push values to the controller only when they change, so stored
            // values are copied here once at start-up.
            ApplyModelProperties();

            InitializeParametersFromModel(ParameterSetProvider.ParameterSetControllers);
            UpdateSceneIsActive();
        }

        /// <summary>
        /// The new compare-set parameter sets are added to the provider on the background
        /// dispatcher after the base handling.
        /// </summary>
        protected override void OnLoadCompareSetSessionCompleted(object sender, ParameterSetControllersEventArgs e)
        {
            base.OnLoadCompareSetSessionCompleted(sender, e);

            Scheduler.Schedule(DispatcherSchedulerProvider.BackgroundDispatcher, () =>
            {
                InitializeParametersFromModel(e.ParameterSetControllers);
            });
        }
        
        /// <summary>
        /// Parameter sets restored from the model are added to the provider on the background
        /// dispatcher.
        /// </summary>
        protected override void OnLoadParametersFromModelCompleted(object sender, ParameterSetControllersEventArgs e)
        {
            base.OnLoadParametersFromModelCompleted(sender, e);

            Scheduler.Schedule(DispatcherSchedulerProvider.BackgroundDispatcher, () =>
            { 
                InitializeParametersFromModel(e.ParameterSetControllers);
            });
        }

        /// <summary>
        /// Runs on the background dispatcher. Controllers flagged IsSynchronisedFromWorkbook are
        /// not added here; others are added to the provider, the scene's active state is
        /// recomputed, and compare-set parameters trigger a key resync and refresh.
        /// </summary>
        protected override void OnParameterAdded(IParameterController parameterController, IParameterSetController parameterSetController)
        {        
            Scheduler.Schedule(DispatcherSchedulerProvider.BackgroundDispatcher, () =>
            {
                if (parameterController.IsSynchronisedFromWorkbook)
                    return;
                DisplaySetProvider.AddParameterController(parameterController);
                UpdateSceneIsActive();

                // When adding a Comparator Parameter to a previously created '1 and 2' DisplaySet, to update the scene's available parameters and organise the overlay
                // visibilty, we need to refresh the DisplaySet's UniqueCompositeSessionKey and request a DataRefresh
                SynchroniseCompareSetParameter(parameterController);
            });
        }

        /// <summary>
        /// Detaches the hidden-state handler and clears the provider's display sets for the
        /// controller's composite session key.
        /// </summary>
        protected override void OnParameterClearing(IParameterController parameterController)
        {
            base.OnParameterClearing(parameterController);
            parameterController.IsHiddenChanged -= HandleParameterControllerIsHiddenChanged;
            DisplaySetProvider.Clear(parameterController.CompositeSessionKey);
        }

        /// <summary>
        /// Like clearing, but it also removes and unlinks the controller from the provider and
        /// recomputes the scene's active state, since a display set may have dropped below two
        /// parameters.
        /// </summary>
        protected override void OnParameterRemoving(IParameterController parameterController)
        {
            base.OnParameterRemoving(parameterController);
            parameterController.IsHiddenChanged -= HandleParameterControllerIsHiddenChanged;
            DisplaySetProvider.Clear(parameterController.CompositeSessionKey);
            DisplaySetProvider.RemoveAndUnlinkParameterController(parameterController);
            UpdateSceneIsActive();
        }

        /// <summary>
        /// Resyncs the display sets that belong to the synced parameter sets, on the UI dispatcher.
        /// </summary>
        protected override void OnParameterSetControllerSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () =>
            {
                SynchroniseAvailableDisplaySet(e.ParameterSetControllers);
            });
        }

        protected override void OnParameterSetControllerUnderlyingDataSourceChanged(IParameterSetController parameterSetController)
        {
            // Underlying data can change while teardown is running; after disposal no refresh is
            // requested.
            if (IsDisposed)
            {
                return;
            }

            RefreshData();
        }

        /// <summary>
        /// The scene and lap subscription are moved to the new primary session before data is
        /// requested for it.
        /// </summary>
        protected override void OnPrimarySessionChanged()
        {
            base.OnPrimarySessionChanged();
            ResetSession();
            RefreshData();
        }

        /// <summary>
        /// With no primary session nothing is requested. In per-lap mode only the last completed
        /// lap range is requested, and nothing while that range is unknown; otherwise the session's
        /// whole timebase is requested.
        /// </summary>
        protected override void RefreshData()
        {
            ICompositeSessionController compositeSessionController = CompositeSessionContainerController?.PrimaryCompositeSession;
            if (compositeSessionController == null)
            {
                return;
            }
            // For example, RefreshPerLap true, an Open session and a Locked panner lead to the lap
            // branch; an unlocked panner leads to the timebase branch.
            if (ShouldOnlyReactToLapsChanges(compositeSessionController))
            {
                if (lastLapDataRange != null)
                {
                    loadmapDataController.RequestDataRefresh(lastLapDataRange);
                }
            }
            else
            {
                IDataRange dataRange = compositeSessionController.Timebase;
                if (dataRange != null)
                {
                    loadmapDataController.RequestDataRefresh(dataRange);
                }
            }
        }

        /// <summary>
        /// Adds a display set to the scene only once, identified by its instance identifier.
        /// </summary>
        private void AddParameterDisplaySetToScene(IDisplaySet displaySet)
        {
            if (!Scene.ContainsParameterDisplaySet(displaySet.InstanceIdentifier))
            {
                //only auto-select the first thing that was opened
                if (displaySet.DisplayIndex == 0)
                {
                    displaySet.IsSelected = true;
                }
                Scene.AddLoadmapDisplaySet(displaySet);
            }
        }

        /// <summary>
        /// Copies the three stored data settings into the data controller.
        /// </summary>
        private void ApplyModelProperties()
        {
            loadmapDataController.DataPointMode = DataPointMode;
            loadmapDataController.FixedFrequencyHertz = FixedFrequencyHertz;
            loadmapDataController.FixedSampleCount = FixedSampleCount;
        }

        /// <summary>
        /// Resets data for this scope's display sets that belong to the scene's primary session and
        /// whose parameters are not synchronised; other display sets keep their data. Nothing
        /// happens without a scope identity or a primary session on the scene.
        /// </summary>
        private void ClearDisplaySets()
        {
            if (ScopeIdentity == null)
            {
                return;
            }
            if (Scene.CompositeSessionContainerController?.PrimaryCompositeSession != null)
            {
                ICompositeSessionController currentSceneCompositeSession = Scene.CompositeSessionContainerController.PrimaryCompositeSession;
                foreach (IDisplaySet displaySet in displaySetManager.GetDisplaySetsForScope(ScopeIdentity).Where(d => d.CompositeSessionKey == currentSceneCompositeSession.Key && !d.AreParametersSynchronised))
                {
                    // The data result is set to null before Clear is called on the display set.
                    displaySet.SetDataResult(null);
                    displaySet.Clear();
                }
            }
        }

        /// <summary>
        /// Detaches event handlers from every display set, then removes only the non-empty ones
        /// from the scene.
        /// </summary>
        private void DisposeParameters()
        {
            foreach (var loadmapDisplaySet in DisplaySetProvider.DisplaySets)
            {
                UnsubscribeFromEvents(loadmapDisplaySet);
            }
            var loadmapDisplayIdsToRemove = DisplaySetProvider.DisplaySets.Where(pds => !pds.IsEmpty).Select(vm => vm.InstanceIdentifier).ToList();
            Scene.RemoveDisplaySets(loadmapDisplayIdsToRemove);
        }

        private void HandleColorMapChanged(object sender, string e)
        {
        }

        /// <summary>
        /// Event handlers are attached before the display set enters the scene, so its later data
        /// result and limit changes reach the scene. An identifier that the provider no longer
        /// resolves is ignored.
        /// </summary>
        private void HandleDisplaySetAdded(object sender, IdentifierEventArgs<Guid> e)
        {
            var displaySet = DisplaySetProvider.GetDisplaySet(e.Identifier);
            if ((displaySet != null))
            {
                SubscribeToEvents(displaySet);
                AddParameterDisplaySetToScene(displaySet);
            }
        }

        /// <summary>
        /// Persists the provider's new colour array, so it is restored through DisplaySetColors
        /// next time.
        /// </summary>
        private void HandleDisplaySetColorChanged(object sender, ValueChangedEventArgs<AtlasColor[]> e)
        {
            DisplaySetColors = e.NewValue;
        }

        /// <summary>
        /// Each parameter added to a display set gets the hidden-state handler, and a refresh is
        /// requested so the new parameter receives data.
        /// </summary>
        private void HandleDisplaySetParameterAdded(object sender, ParameterControllerEventArgs e)
        {
            e.Parameter.IsHiddenChanged += HandleParameterControllerIsHiddenChanged;
            RefreshData();
        }

        /// <summary>
        /// The handlers are detached only if the provider still resolves the display set, but the
        /// scene entry is removed in both cases.
        /// </summary>
        private void HandleDisplaySetRemoved(object sender, IdentifierEventArgs<Guid> e)
        {
            var displaySet = DisplaySetProvider.GetDisplaySet(e.Identifier);
            if (displaySet != null) UnsubscribeFromEvents(displaySet);
            Scene.RemoveDisplaySet(e.Identifier);
        }

        /// <summary>
        /// Adds a synchronised display set to the scene if it is missing. Unlike
        /// HandleDisplaySetAdded, it attaches no event handlers and does not auto-select.
        /// </summary>
        private void HandleDisplaySetSynchronised(object sender, IdentifierEventArgs<Guid> e)
        {
            var displaySet = DisplaySetProvider.GetDisplaySet(e.Identifier);
            if (displaySet == null || Scene.ContainsParameterDisplaySet(e.Identifier)) return;
            Scene.AddLoadmapDisplaySet(displaySet);
        }

        /// <summary>
        /// Ignores the sender and the new value, and toggles the visibility of the scene's selected
        /// loadmap.
        /// </summary>
        private void HandleParameterControllerIsHiddenChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            Scene.ToggleSelectedLoadmapVisibility();
        }

        /// <summary>
        /// Tells the scene which display set has a new data result; senders that are not an
        /// IDisplaySet are ignored.
        /// </summary>
        private void HandleParameterDisplaySetDataResultChanged(object sender, EventArgs eventArgs)
        {
            var displaySet = sender as IDisplaySet;

            if (displaySet == null)
            {
                return;
            }
            Scene.UpdateDisplaySetDataResult(displaySet.InstanceIdentifier);
        }

        /// <summary>
        /// The palette rebuild is marshalled to the UI dispatcher. By the time it runs, the view
        /// model may be disposed and Scene nulled, so both are checked first.
        /// </summary>
        private void HandleSceneColorBarLimitsChanged(object sender, EventArgs e)
        {
            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () =>
            {
                if (IsDisposed || Scene == null)
                {
                    return;
                }
                ColourMap = UpdateColourMap();
            });
        }

        private void HandleSegmentVisibilityChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears the colour bar, detaches its handlers and drops the reference; it does nothing
        /// when no colour bar view model is set.
        /// </summary>
        private void HideColorMap()
        {
            if (colorBarControlViewModel == null)
            {
                return;
            }

            ColorBarControlViewModel.Clear();
            ColorBarControlViewModel.ColorBarChanged -= HandleColorMapChanged;
            ColorBarControlViewModel.SegmentVisibilityChanged -= HandleSegmentVisibilityChanged;
            ColorBarControlViewModel = null;
        }

        /// <summary>
        /// Looks up the named colour bar model, wraps it in a new view model and installs that view
        /// model in the existing control view model.
        /// </summary>
        private void InitialiseColorBar(string value)
        {
            var colourBarModel = colorBarProvider.GetColorBarModel(value);
            var colorBarViewModel = colorBarProvider.CreateColorBarViewModel(colourBarModel);

            ColorBarControlViewModel.SetColorBarViewModel(colorBarViewModel);
        }

        private void InitialiseCommands()
        {
            ShowContextMenuCommand = new DelegateCommand(InitialiseContextMenu);
        }

        /// <summary>
        /// Runs on each ShowContextMenuCommand, replacing the items under the lock shared with WPF.
        /// </summary>
        private void InitialiseContextMenu()
        {
            lock (contextMenuItemsLock)
            {
                ContextMenuItems.ClearAndAddRange(GetContextMenuItemsForDisplay());
            }
        }

        /// <summary>
        /// Adds each parameter set controller to the display-set provider, in order.
        /// </summary>
        private void InitializeParametersFromModel(IEnumerable<IParameterSetController> parameterSetControllers)
        {
            foreach (var parameterSetController in parameterSetControllers)
            {
                DisplaySetProvider.AddParameterSetController(parameterSetController);
            }
        }

        /// <summary>
        /// The key handler receives key input carrying a ViewModelId; the properties window opens
        /// only when that id is this display's InstanceIdentifier.
        /// </summary>
        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName, PropertyLevel.UserLevel);
            }
        }

        /// <summary>
        /// Builds the palette from the current colours and scene limits and pushes the stored
        /// bucket counts into the scene once the view has loaded.
        /// </summary>
        private void OnLoaded()
        {
            ColourMap = UpdateColourMap();
            Scene.XBucketCount = XBucketCount;
            Scene.YBucketCount = YBucketCount;
        }

        /// <summary>
        /// Clears the parameter selection and opens parameter properties. If the first display set
        /// is complete and has controllers, its first controller (the x-axis parameter) is then
        /// selected.
        /// </summary>
        private void OnXAxisDoubleClick()
        {
            ParameterSetProvider.DeselectSelectedParameters();
            windowLoader.ShowParameterProperties();
            
            if(DisplaySetProvider.DisplaySets.IsNotNullOrEmpty(Logger) && DisplaySetProvider.DisplaySets[0] is IDisplaySet primaryDisplaySet && primaryDisplaySet.IsComplete && primaryDisplaySet.ParameterControllers.IsNotNullOrEmpty(Logger))
            {
                // Select the x-axis parameter of the first display set
                ReadOnlyCollection<Guid> parametersToUpdate = new ReadOnlyCollection<Guid>((new [] { primaryDisplaySet.ParameterControllers[0].InstanceIdentifier }));
                ParameterSetProvider.SelectParameters(parametersToUpdate, ParameterSelectionMode.IsDragDrop);
            }
        }

        /// <summary>
        /// Same selection as OnXAxisDoubleClick, but without opening the parameter properties
        /// window.
        /// </summary>
        private void OnXAxisLeftClick()
        {
            ParameterSetProvider.DeselectSelectedParameters();

            if (DisplaySetProvider.DisplaySets.IsNotNullOrEmpty(Logger) && DisplaySetProvider.DisplaySets[0] is IDisplaySet primaryDisplaySet && primaryDisplaySet.IsComplete && primaryDisplaySet.ParameterControllers.IsNotNullOrEmpty(Logger))
            {
                // Select the x-axis parameter of the first display set
                ReadOnlyCollection<Guid> parametersToUpdate = new ReadOnlyCollection<Guid>((new [] { primaryDisplaySet.ParameterControllers[0].InstanceIdentifier }));
                ParameterSetProvider.SelectParameters(parametersToUpdate, ParameterSelectionMode.IsDragDrop);
            }
        }

        /// <summary>
        /// Like OnXAxisDoubleClick, but it selects the first display set's controller at index 1,
        /// the y-axis parameter.
        /// </summary>
        private void OnYAxisDoubleClick()
        {
            ParameterSetProvider.DeselectSelectedParameters();
            windowLoader.ShowParameterProperties();
            
            if(DisplaySetProvider.DisplaySets.IsNotNullOrEmpty(Logger) && DisplaySetProvider.DisplaySets[0] is IDisplaySet primaryDisplaySet && primaryDisplaySet.IsComplete && primaryDisplaySet.ParameterControllers.IsNotNullOrEmpty(Logger))
            {
                // Select the y-axis parameter of the first display set
                ReadOnlyCollection<Guid> parametersToUpdate = new ReadOnlyCollection<Guid>((new [] { primaryDisplaySet.ParameterControllers[1].InstanceIdentifier }));
                ParameterSetProvider.SelectParameters(parametersToUpdate, ParameterSelectionMode.IsDragDrop);
            }
        }
        
        /// <summary>
        /// Same y-axis selection as OnYAxisDoubleClick, but without opening the parameter
        /// properties window.
        /// </summary>
        private void OnYAxisLeftClick()
        {
            ParameterSetProvider.DeselectSelectedParameters();

            if(DisplaySetProvider.DisplaySets.IsNotNullOrEmpty(Logger) && DisplaySetProvider.DisplaySets[0] is IDisplaySet primaryDisplaySet && primaryDisplaySet.IsComplete && primaryDisplaySet.ParameterControllers.IsNotNullOrEmpty(Logger))
            {
                // Select the y-axis parameter of the first display set
                ReadOnlyCollection<Guid> parametersToUpdate = new ReadOnlyCollection<Guid>((new [] { primaryDisplaySet.ParameterControllers[1].InstanceIdentifier }));
                ParameterSetProvider.SelectParameters(parametersToUpdate, ParameterSelectionMode.IsDragDrop);
            }
        }

        /// <summary>
        /// Queues ResetSession followed by RefreshData on the background dispatcher, so the refresh
        /// sees the session the reset attached.
        /// </summary>
        private void PeformBackgroundRefresh()
        {
            Scheduler.Schedule(DispatcherSchedulerProvider.BackgroundDispatcher, () =>
            {
                ResetSession();
                RefreshData();
            });
        }

        /// <summary>
        /// Takes the lap before the last entry in Laps as the last completed lap; with 5 laps it
        /// uses index 3. With one lap or none, lastLapDataRange keeps its previous value. In
        /// per-lap mode the stored range is requested immediately.
        /// </summary>
        private void PrimaryCompositeSessionLapsRebuilt(object sender, EventArgs e)
        {
            ICompositeSessionController compositeSessionController = CompositeSessionContainerController.PrimaryCompositeSession;
            int lapCount = compositeSessionController.Laps.Count;
            if (lapCount > 1)
            {
                var lastLap = compositeSessionController.Laps[lapCount - 2];
                var ldr = new DataRange(lastLap.StartTime, lastLap.EndTime.Value);
                lastLapDataRange = ldr;
            }

            if (RefreshPerLap)
            {
                loadmapDataController.RequestDataRefresh(lastLapDataRange);
            }
        }

        /// <summary>
        /// Binds the show-display-properties input to LaunchDisplayProperties, which filters on
        /// this display's identifier.
        /// </summary>
        private void RegisterApplicationHotKeys()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties, LaunchDisplayProperties);
        }

        /// <summary>
        /// Points the scene at the current container, even when there is no primary session yet.
        /// When a primary exists, the lap handler moves to it, the scene's current session is set,
        /// and unsynchronised display sets for that session are cleared before the scene is reset.
        /// </summary>
        private void ResetSession()
        {
            if (CompositeSessionContainerController == null)
            {
                return;
            }

            // Scene is null after disposal, so later session events cannot reach a disposed scene.
            if (Scene == null) return;

            Scene.CompositeSessionContainerController = CompositeSessionContainerController;

            var primaryCompositeSession = CompositeSessionContainerController.PrimaryCompositeSession;
            if (primaryCompositeSession == null)
            {
                return;
            }

            // The handler is moved from the previously subscribed session to the current primary
            // session, so repeated resets keep a single subscription.
            if (subscribedCompositeSession != null)
                UnSubscribteToCompositeEvents(subscribedCompositeSession);
            subscribedCompositeSession = primaryCompositeSession;
            SubscribeToCompositeEvents(primaryCompositeSession);

            Scene.SetCurrentSession(primaryCompositeSession);

            ClearDisplaySets();
            Scene.Reset();
        }

        /// <summary>
        /// Returns true only when RefreshPerLap is set, the session is Open and the panner is
        /// Locked. An Opening session, any other state, or RefreshPerLap being false gives false,
        /// and RefreshData then uses the whole timebase.
        /// </summary>
        private bool ShouldOnlyReactToLapsChanges(ICompositeSessionController compositeSessionController)
        {
            if (RefreshPerLap)
            {
                if (compositeSessionController.State == SessionState.Open)
                {
                    // Refresh if we're in compareset, otherwise don't
                    return CompositeSessionContainerController.PannerState() == PanningState.Locked;
                }
                if (compositeSessionController.State == SessionState.Opening)
                {
                    // Don't refresh if sceneviewer is sitting at time 0
                    if (CompositeSessionContainerController.PannerState() == PanningState.Initial)
                        return false;
                    if (CompositeSessionContainerController.PannerState() == PanningState.Sliding)
                        return false;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Attaches the lap handler to one session; ResetSession tracks that session in
        /// subscribedCompositeSession.
        /// </summary>
        private void SubscribeToCompositeEvents(ICompositeSessionController primaryCompositeSession)
        {
            primaryCompositeSession.LapsRebuilt += PrimaryCompositeSessionLapsRebuilt;
        }

        /// <summary>
        /// The constructor attaches these provider handlers, and
        /// UnsubscribeFromDisplaySetManagerEvents detaches the same five on dispose.
        /// </summary>
        private void SubscribeToDisplaySetManagerEvents()
        {
            DisplaySetProvider.DisplaySetSynchronised += HandleDisplaySetSynchronised;
            DisplaySetProvider.DisplaySetAdded += HandleDisplaySetAdded;
            DisplaySetProvider.DisplaySetRemoved += HandleDisplaySetRemoved;
            DisplaySetProvider.DisplaySetParameterAdded += HandleDisplaySetParameterAdded;
            DisplaySetProvider.DisplaySetsColorsChanged += HandleDisplaySetColorChanged;
        }

        /// <summary>
        /// Per display set, the data result feeds the scene, and both limit events feed
        /// HandleLimitsChanged.
        /// </summary>
        private void SubscribeToEvents(IDisplaySet loadmapDisplaySet)
        {
            loadmapDisplaySet.DataResultChanged += HandleParameterDisplaySetDataResultChanged;
            loadmapDisplaySet.DisplayMinimumChanged += HandleLimitsChanged;
            loadmapDisplaySet.DisplayMaximumChanged += HandleLimitsChanged;
        }

        /// <summary>
        /// For each synced parameter set, finds the first display set with synchronised parameters
        /// whose first controller belongs to that set and resyncs its composite session key. Sets
        /// without such a display set are skipped.
        /// </summary>
        private void SynchroniseAvailableDisplaySet(IEnumerable<IParameterSetController> parameterSetControllers)
        {
            foreach (var parameterSetController in parameterSetControllers)
            {
                var associatedDisplaySet = DisplaySetProvider.DisplaySets?.FirstOrDefault(ds => ds.AreParametersSynchronised && ds.ParameterControllers[0] != null && parameterSetController.ParameterControllers.Any(p => p != null && p.InstanceIdentifier == ds.ParameterControllers[0].InstanceIdentifier));
                if (associatedDisplaySet is null)
                    continue;

                // When we add a parameterset, registered displaysets need refreshed (so they can be correctly assigned MDR vs non-MDR samples)
                associatedDisplaySet.SyncCompositeSessionKey();
            }
        }

        /// <summary>
        /// Only compare-set parameters trigger a resync of every display set's key and a refresh;
        /// other parameters change nothing here.
        /// </summary>
        private void SynchroniseCompareSetParameter(IParameterController parameterController)
        {
            if (parameterController.Model.IsCompareSetParameter)
            {
                foreach(var displaySet in DisplaySetProvider.DisplaySets)
                {
                    displaySet.SyncCompositeSessionKey();
                }
                RefreshData();
            }
        }

        /// <summary>
        /// Mirrors SubscribeToDisplaySetManagerEvents, handler for handler.
        /// </summary>
        private void UnsubscribeFromDisplaySetManagerEvents()
        {
            DisplaySetProvider.DisplaySetSynchronised -= HandleDisplaySetSynchronised;
            DisplaySetProvider.DisplaySetAdded -= HandleDisplaySetAdded;
            DisplaySetProvider.DisplaySetRemoved -= HandleDisplaySetRemoved;
            DisplaySetProvider.DisplaySetParameterAdded -= HandleDisplaySetParameterAdded;
            DisplaySetProvider.DisplaySetsColorsChanged -= HandleDisplaySetColorChanged;
        }

        /// <summary>
        /// Mirrors SubscribeToEvents, so each display set's handlers can be detached individually.
        /// </summary>
        private void UnsubscribeFromEvents(IDisplaySet loadmapDisplaySet)
        {
            loadmapDisplaySet.DataResultChanged -= HandleParameterDisplaySetDataResultChanged;
            loadmapDisplaySet.DisplayMinimumChanged -= HandleLimitsChanged;
            loadmapDisplaySet.DisplayMaximumChanged -= HandleLimitsChanged;
        }

        /// <summary>
        /// Detaches the lap handler from the given session.
        /// </summary>
        private void UnSubscribteToCompositeEvents(ICompositeSessionController primaryCompositeSession)
        {
            primaryCompositeSession.LapsRebuilt -= PrimaryCompositeSessionLapsRebuilt;
        }

        /// <summary>
        /// Builds a two-stop gradient, with MinimumColour at 0.0 and MaximumColour at 1.0. The
        /// palette takes its limits from the scene's colour bar, and without a scene the limits are
        /// not set.
        /// </summary>
        private HeatmapColorPalette UpdateColourMap()
        {
            var palette = new HeatmapColorPalette();
            var gradientStops = new ObservableCollection<GradientStop>
            {
                new GradientStop(MinimumColour, 0.0),
                new GradientStop(MaximumColour, 1.0)
            };

            palette.GradientStops = gradientStops;

            if (Scene == null)
            {
                return palette;
            }

            palette.Maximum = Scene.ColorBarMaximum;
            palette.Minimum = Scene.ColorBarMinimum;

            return palette;
        }

        /// <summary>
        /// Every handled setting ends with a data refresh. The data point mode, colours and bucket
        /// counts are first copied into the controller, the palette or the scene, and other
        /// property names are ignored.
        /// </summary>
        private void UpdatePropertyRelatedItems(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ColourBarPlacement):
                case nameof(RefreshPerLap):
                    RefreshData();
                break;
                case nameof(DataPointMode):
                    loadmapDataController.DataPointMode = DataPointMode;
                    RefreshData();
                    break;
                case nameof(MinimumColour):
                case nameof(MaximumColour):
                    ColourMap = UpdateColourMap();
                    RefreshData();
                    break;
                case nameof(YBucketCount):
                    Scene.YBucketCount = YBucketCount;
                    RefreshData();
                    break;
                case nameof(XBucketCount):
                    Scene.XBucketCount = XBucketCount;
                    RefreshData();
                    break;
            }
        }

        /// <summary>
        /// The scene is active only with a session container and at least one display set holding
        /// more than one parameter; a display set holding only its x parameter leaves the scene
        /// inactive.
        /// </summary>
        private void UpdateSceneIsActive()
        {
            Scene.IsActive = CompositeSessionContainerController != null &&
                             DisplaySetProvider.DisplaySets.Any(x => x.ParameterCount > 1);
        }
    }
}
