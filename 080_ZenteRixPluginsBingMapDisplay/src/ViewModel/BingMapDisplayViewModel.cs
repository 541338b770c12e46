/*
 * Shows a live GPS position on a map by reading a latitude parameter and a longitude parameter
 * from the current session and passing the result to an IBingMapDisplayView. Session,
 * parameter-set and data-point events all funnel into GetParameterValuesAndUpdateDisplay, which
 * reads the latest sample of each parameter, converts the pair according to SessionDataGpsFormat,
 * and either moves the location pin or recentres the map. Ordinary data-point changes go through a
 * throttle whose interval follows AutoDataRefreshRateHz, while panning bypasses it so the pin
 * tracks the cursor at once. The map centre and zoom are read in InitialiseModel and written back
 * by SaveSettings at shutdown, both using the same three property keys.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.BingMapDisplay.Helpers;
using ZenteRix.Plugins.BingMapDisplay.Input;
using ZenteRix.Plugins.BingMapDisplay.Interfaces;
using ZenteRix.Plugins.BingMapDisplay.Properties;
using SELNEVO.Core;
using Microsoft.Maps.MapControl.WPF;

namespace ZenteRix.Plugins.BingMapDisplay.ViewModel
{
    internal sealed class BingMapDisplayViewModel : DisplayViewModelBase, IBingMapDisplayViewModel
    {
        /// <summary>
        /// Default map centre used by InitialiseModel when no saved centre exists; latitude and
        /// longitude are in decimal degrees.
        /// </summary>
        private const double MapCenterLongitudeMTCDefault = -0.547952;
        private const double MapCenterLatitudeMTCDefault = 51.346124;
        /// <summary>
        /// Added to the session point before searching backwards for a sample.
        /// </summary>
        private const int PreviousSampleForwardTimeOffset = 1;
        /// <summary>
        /// Fallback update rate used by UpdateUiThrottleRate when AutoDataRefreshRateHz matches
        /// none of its cases.
        /// </summary>
        private const double DefaultUiUpdateRateHz = 5.0;
        private const double MapZoomLevelDefault = 16;
        /// <summary>
        /// Passed to SetMaximumNumberOfParameters in the constructor; only the first parameter of
        /// each of the first two parameter sets is read.
        /// </summary>
        private const int MaximumNumberOfParameters = 3;

        private readonly IContextMenuManager contextMenuManager;
        private readonly IInvalidateThrottleFactory invalidateThrottleFactory;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly IParameterSetProvider parameterSetProvider;
        private readonly ISessionService sessionService;
        /// <summary>
        /// Lock object registered with WPF collection synchronization for the context menu items.
        /// </summary>
        private readonly object contextMenuItemsLock = new();
        private Visibility contextMenuVisiblity;
        private bool isContextMenuOpen;
        /// <summary>
        /// Created lazily on the first throttled update or rate change; null until then, so every
        /// use checks for null.
        /// </summary>
        private IInvalidateThrottle<EventArgs> throttleUpdateUi;

        public BingMapDisplayViewModel(IParameterSetProviderCacheService parameterSetProviderCacheService, IParameterPropertiesController parameterPropertiesController, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IDisplayPropertiesController displayPropertiesController, IInvalidateThrottleFactory invalidateThrottleFactory, IKeyHandlingServiceFactory keyHandlingServiceFactory, IShutdownProcessRegistry shutdownProcessRegistry, IActiveDisplayManager activeDisplayManager, IParameterSetProvider parameterSetProvider, IContextMenuManager contextMenuManager, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IWindowLoader windowLoader, IWorkbookService workbookService, IDialogProvider dialogProvider, ISessionService sessionService, IAtlasMetrics metrics, ISignalBus signalBus, ILogger logger)
            : base(logger, signalBus, metrics, atlasEnvironmentInfoProvider, dialogProvider, contextMenuManager, shutdownProcessRegistry, activeDisplayManager, dispatcherSchedulerProvider, sessionService, workbookService, displayPropertiesController, parameterSetProvider, parameterSetProviderCacheService, parameterPropertiesController, windowLoader)
        {
            // These fields must be set before SubscribeToSignalsAndCommands runs, because it
            // attaches handlers to sessionService and parameterSetProvider.
            this.invalidateThrottleFactory = invalidateThrottleFactory;
            this.parameterSetProvider = parameterSetProvider;
            this.sessionService = sessionService;

            SetMaximumNumberOfParameters(MaximumNumberOfParameters);

            // The key handling service is scoped to this instance and must exist before
            // RegisterApplicationHotKeys uses it.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);
            this.contextMenuManager = contextMenuManager;

            // Lets WPF read the context menu collection under contextMenuItemsLock when it is
            // touched from a thread other than the UI thread.
            BindingOperations.EnableCollectionSynchronization(ContextMenuItems, contextMenuItemsLock);

            RegisterApplicationHotKeys();

            // SaveSettings runs at application shutdown for this instance so the current map
            // centre and zoom persist.
            shutdownProcessRegistry.Register(InstanceIdentifier, SaveSettings);

            SubscribeToSignalsAndCommands();
        }

        public ICommand ContextMenuGotoCurrentLocationCommand { get; private set; }

        /// <summary>
        /// Builds a new list on each read through GetContextMenuItemsForDisplay.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> ContextMenuItems
        {
            get
            {
                return GetContextMenuItemsForDisplay();
            }
        }

        public bool MapLockLocationToCenter
        {
            get
            {
                // Stored as a display property with a default of false, so the map does not follow
                // the position until this is turned on.
                return GetPropertyValue(false);
            }
            set
            {
                if (MapLockLocationToCenter == value)
                {
                    return;
                }

                SetPropertyValue(value);

                // Redraws at once so the new lock mode takes effect without waiting for the next
                // data point.
                GetParameterValuesAndUpdateDisplay(null);
            }
        }

        public ICommand ShowContextMenuCommand { get; private set; }

        public IBingMapDisplayView View { get; set; }

        /// <summary>
        /// Full redraw used when data retrieval is toggled or the session container changes: pin
        /// colour first, then the saved centre and zoom, then the current position on top of that
        /// view.
        /// </summary>
        public void RefreshDisplayData()
        {
            if (!ShouldDisplayUpdate())
            {
                return;
            }

            GetCompareSetColourAndUpdateDisplay();

            // Restores the stored centre and zoom without the location icon; if
            // MapLockLocationToCenter is set, the next step recentres the map on the current
            // position.
            View.SetCenterLocationAndZoomLevel(MapCenterLatitude, MapCenterLongitude, MapZoomLevel, false);

            GetParameterValuesAndUpdateDisplay(null);
        }

        /// <summary>
        /// Colours the location pin with the compare-set colour of the current composite session
        /// container.
        /// </summary>
        private void GetCompareSetColourAndUpdateDisplay()
        {
            // The container is read once into a local so the null check and later use see the same
            // reference.
            ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
            if (!ShouldDisplayUpdate() || !IsPrimaryCompositeSessionAvailable(compositeSessionContainerController))
            {
                return;
            }

            View.SetCurrentLocationPinColour(CompositeSessionContainerController.SetColor);
        }

        /// <summary>
        /// Core update path: any missing session, parameter set, parameter or sample clears the
        /// display rather than leaving a stale pin. The args parameter is ignored, so the method
        /// can be used directly as the throttle callback.
        /// </summary>
        private void GetParameterValuesAndUpdateDisplay(EventArgs args)
        {
            if (!ShouldDisplayUpdate())
            {
                return;
            }

            ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
            if (!IsPrimaryCompositeSessionAvailable(compositeSessionContainerController) || !AreParametersSetControllersAvailable())
            {
                View.ClearDisplay();
                return;
            }

            // Set 0 supplies latitude and set 1 supplies longitude;
            // AreParametersSetControllersAvailable has already ensured both indexes exist.
            IParameterSetController parameterSetController0 = parameterSetProvider.ParameterSetControllers[0];
            IParameterSetController parameterSetController1 = parameterSetProvider.ParameterSetControllers[1];

            if (parameterSetController0 == null || parameterSetController0.ParameterControllers.Count == 0)
            {
                View.ClearDisplay();
                return;
            }

            if (parameterSetController1 == null || parameterSetController1.ParameterControllers.Count == 0)
            {
                View.ClearDisplay();
                return;
            }


            // Only the first parameter of each set is used as the coordinate source.
            IParameterController parameterController0 = parameterSetProvider.ParameterSetControllers[0].ParameterControllers[0];
            IParameterController parameterController1 = parameterSetProvider.ParameterSetControllers[1].ParameterControllers[0];

            if (!parameterController1.IsAvailable || !parameterController0.IsAvailable)
            {
                View.ClearDisplay();
                return;
            }

            // For example, a session point of 1000 gives a lookup point of 1001; the Previous
            // search below then runs back from there.
            long point = compositeSessionContainerController.PrimaryCompositeSession.Point + PreviousSampleForwardTimeOffset;

            // Both parameters are moved to the same point so latitude and longitude come from the
            // same moment.
            parameterController0.Point = point;
            parameterController1.Point = point;

            // Zero is kept when no sample is found, so a missing sample on both parameters falls
            // into the no-fix check below.
            double gpsLatitude = 0;
            double gpsLongitude = 0;

            ISampleDataResult sampleDataResult0 = parameterController0.TryGetSampleInDataRequestRange(SampleDirection.Previous, IsLive);
            if (sampleDataResult0 != null)
            {
                // Only the first value of the sample data is used as the coordinate.
                gpsLatitude = (sampleDataResult0.Result).Data[0];
            }

            ISampleDataResult sampleDataResult1 = parameterController1.TryGetSampleInDataRequestRange(SampleDirection.Previous, IsLive);
            if (sampleDataResult1 != null)
            {
                gpsLongitude = (sampleDataResult1.Result).Data[0];
            }

            // A reading of 0,0 on both axes is treated as no position and clears the display; a
            // zero on one axis alone is still plotted.
            if (gpsLatitude == 0 && gpsLongitude == 0)
            {
                View.ClearDisplay();
                return;
            }

            Location currentLocation = null;
            // Elbetia values are plain decimal degrees here; any other format gives no location and
            // leaves the display unchanged.
            switch (SessionDataGpsFormat)
            {
                case GpsValueConverterHelper.GpsDataFormat.DecimalDegrees:
                case GpsValueConverterHelper.GpsDataFormat.Elbetia:
                    currentLocation = GpsValueConverterHelper.ConvertToLocation(gpsLatitude, gpsLongitude);
                    break;
                case GpsValueConverterHelper.GpsDataFormat.F1MS:
                    currentLocation = GpsValueConverterHelper.ConvertF1MSData(gpsLatitude, gpsLongitude);
                    break;
                default:
                    break;
            }

            // Reached only through the default branch above; the display is left as it was.
            if (currentLocation == null)
            {
                return;
            }

            // When locked, recentring with the icon shown replaces the SetCurrentLocation call.
            if (MapLockLocationToCenter)
            {
                View.SetCenterLocationAndZoomLevel(currentLocation.Latitude, currentLocation.Longitude, MapZoomLevel, true);
                return;
            }

            View.SetCurrentLocation(currentLocation);
        }

        /// <summary>
        /// Writes the same three keys that InitialiseModel reads; renaming one on either side would
        /// lose the saved value.
        /// </summary>
        private void SaveSettings()
        {
            if (Display == null || IsDisposed)
            {
                return;
            }

            Display.SetValue("MapCenterLatitude", MapCenterLatitude);
            Display.SetValue("MapCenterLongitude", MapCenterLongitude);
            Display.SetValue("MapZoomLevel", MapZoomLevel);
        }

        /// <summary>
        /// Entry point for data-point and data-source changes; returns early unless a view, a
        /// primary session and two parameter sets are all present.
        /// </summary>
        private void UpdateUi()
        {
            ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }

            // While panning, the update runs directly instead of through the throttle, so the pin
            // follows each panned point.
            if (compositeSessionContainerController.PannerState() == PanningState.Panning)
            {
                GetParameterValuesAndUpdateDisplay(null);
                return;
            }

            if (throttleUpdateUi == null)
            {
                UpdateUiThrottleRate();
            }

            // Posting hands the update to the throttle, which calls
            // GetParameterValuesAndUpdateDisplay no more often than its interval allows.
            throttleUpdateUi.Post(null);
        }

        /// <summary>
        /// Turns AutoDataRefreshRateHz into a throttle interval, creating the throttle on first use
        /// and otherwise only changing its interval.
        /// </summary>
        private void UpdateUiThrottleRate()
        {
            // Inferred as double from the constant, so the division below is floating-point; for
            // example TwoHertz gives 1 / 2 = 0.5 seconds and FiveHertz gives 0.2 seconds.
            var updateUiRateHz = DefaultUiUpdateRateHz;
            switch (AutoDataRefreshRateHz)
            {
                case AutoDataRefreshRatesHz.OneHertz:
                    updateUiRateHz = 1;
                    break;
                case AutoDataRefreshRatesHz.TwoHertz:
                    updateUiRateHz = 2;
                    break;
                case AutoDataRefreshRatesHz.FiveHertz:
                    updateUiRateHz = 5;
                    break;
                case AutoDataRefreshRatesHz.TenHertz:
                    updateUiRateHz = 10;
                    break;
                default:
                    break;
            }

            if (throttleUpdateUi == null)
            {
                // The throttle calls GetParameterValuesAndUpdateDisplay, so throttled updates run
                // through the same checks as direct ones.
                throttleUpdateUi = invalidateThrottleFactory.Create<EventArgs>(GetParameterValuesAndUpdateDisplay, TimeSpan.FromSeconds(1 / updateUiRateHz));
                return;
            }

            throttleUpdateUi.UpdateInterval(TimeSpan.FromSeconds(1 / updateUiRateHz));
        }

        /// <summary>
        /// Set to Visible by ShowContextMenu; raises a change notification only when the value
        /// actually changes.
        /// </summary>
        public Visibility ContextMenuVisiblity
        {
            get
            {
                return contextMenuVisiblity;
            }
            set
            {
                if (contextMenuVisiblity == value)
                {
                    return;
                }

                contextMenuVisiblity = value;
                NotifyPropertyChanged(nameof(ContextMenuVisiblity));
            }
        }

        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public bool IsContextMenuOpen
        {
            get
            {
                return isContextMenuOpen;
            }
            set
            {
                if (isContextMenuOpen == value)
                {
                    return;
                }

                isContextMenuOpen = value;
                NotifyPropertyChanged(nameof(IsContextMenuOpen));
            }
        }

        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get
            {
                // Defaults to FiveHertz when no value is stored, which matches the 5 Hz fallback
                // in UpdateUiThrottleRate.
                return GetPropertyValue(AutoDataRefreshRatesHz.FiveHertz);
            }
            set
            {
                if (AutoDataRefreshRateHz == value)
                {
                    return;
                }

                SetPropertyValue(value);

                // Applies the new rate straight away, creating the throttle if it does not exist
                // yet.
                UpdateUiThrottleRate();
            }
        }

        /// <summary>
        /// Menu order is the current-location command, a separator, keyboard shortcuts, display
        /// options, then the base class items.
        /// </summary>
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            List<IContextMenuItemViewModel> list = new List<IContextMenuItemViewModel>()
            {
                contextMenuManager.CreateMenuItem( "Goto Current Location", false, ContextMenuGotoCurrentLocationCommand), contextMenuManager.CreateMenuSeparator()
            };

            list.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(false));
            list.AddRange(GetContextMenuOptionsForDisplay("Bing Map Display", true));
            list.AddRange(base.GetContextMenuItemsForDisplay());
            return list;
        }

        private void ShowContextMenu()
        {
            ContextMenuVisiblity = Visibility.Visible;
            IsContextMenuOpen = true;
        }

        private void HandleGotoCurrentLocationFromContextMenu()
        {
            // Does nothing when no view is attached.
            View?.GotoCurrentLocation();
        }

        /// <summary>
        /// Handles the <see cref="IParameterController.Disposed" /> event.
        /// </summary>
        /// <param name="sender"> The sender of the event. </param>
        /// <param name="e"> The <see cref="EventArgs" /> instance containing the event data. </param>
        private void HandleParameterControllerDisposed(object sender, EventArgs e)
        {
            ((IParameterController)sender).Disposed -= HandleParameterControllerDisposed;
        }

        /// <summary>
        /// Redraws because a change to the display indexes can change which parameters supply the
        /// coordinates.
        /// </summary>
        private void HandleParameterSetProviderDisplayIndexesRefreshed(object sender, EventArgs e)
        {
            GetParameterValuesAndUpdateDisplay(null);
        }

        /// <summary>
        /// Detaches every handler from the provider that is being disposed, using the sender rather
        /// than the field.
        /// </summary>
        private void HandleParameterSetProviderDisposed(object sender, EventArgs e)
        {
            IParameterSetProvider parameterSetProvider = (IParameterSetProvider)sender;
            parameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            parameterSetProvider.ParameterControllerCleared -= HandleParameterSetProviderParameterControllerCleared;
            parameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
        }

        /// <summary>
        /// Every added parameter gets a Disposed handler, which is removed again when the parameter
        /// is removed or disposed.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            e.Parameter.Disposed += HandleParameterControllerDisposed;
        }

        /// <summary>
        /// Redraws so that clearing the parameters removes the pin through the missing-parameter
        /// checks.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerCleared(object sender, ParameterControllerEventArgs e)
        {
            GetParameterValuesAndUpdateDisplay(null);
        }

        private void HandleParameterSetProviderParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            e.Parameter.Disposed -= HandleParameterControllerDisposed;
        }

        private void HandleSessionServiceCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            GetParameterValuesAndUpdateDisplay(null);
        }

        /// <summary>
        /// Clears only when no primary session is left; if another primary session is still
        /// available the display is kept.
        /// </summary>
        private void HandleSessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
            if (!ShouldDisplayUpdate() || IsPrimaryCompositeSessionAvailable(compositeSessionContainerController))
            {
                return;
            }

            View.ClearDisplay();
        }

        /// <summary>
        /// The command is created here, before any event can ask for the context menu items that
        /// use it.
        /// </summary>
        private void SubscribeToSignalsAndCommands()
        {
            ContextMenuGotoCurrentLocationCommand = new DelegateCommand(HandleGotoCurrentLocationFromContextMenu);

            sessionService.CompositeSessionUnloaded += HandleSessionServiceCompositeSessionUnloaded;
            sessionService.CompositeSessionParametersChanged += HandleSessionServiceCompositeSessionParametersChanged;

            parameterSetProvider.Disposed += HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed += HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterControllerAdded += HandleParameterSetProviderParameterControllerAdded;
            parameterSetProvider.ParameterControllerCleared += HandleParameterSetProviderParameterControllerCleared;
            parameterSetProvider.ParameterControllerRemoved += HandleParameterSetProviderParameterControllerRemoved;

        }

        /// <summary>
        /// Removes the same handlers that SubscribeToSignalsAndCommands attached; called during
        /// disposal.
        /// </summary>
        private void UnsubscribeFromEventsAndSignals()
        {
            sessionService.CompositeSessionUnloaded -= HandleSessionServiceCompositeSessionUnloaded;
            sessionService.CompositeSessionParametersChanged -= HandleSessionServiceCompositeSessionParametersChanged;

            parameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            parameterSetProvider.ParameterControllerCleared -= HandleParameterSetProviderParameterControllerCleared;
            parameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
        }

        /// <summary>
        /// Determines if there are any parameter set controllers. This value is used to determine whether to display a previous sample
        /// </summary>
        private bool AreParametersSetControllersAvailable()
        {
            // At least two sets are required because latitude and longitude are read from indexes
            // 0 and 1.
            if (parameterSetProvider?.ParameterSetControllers == null || parameterSetProvider.ParameterSetControllers.Count < 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines whether the object provided the composite session is not null and its primary session is present
        /// </summary>
        private static bool IsPrimaryCompositeSessionAvailable(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (compositeSessionContainerController == null)
            {
                return false;
            }

            return compositeSessionContainerController.IsPrimaryCompositeSessionAvailable();
        }

        /// <summary>
        /// Combines the view and retrieval check, the primary-session check and the
        /// two-parameter-set check that UpdateUi needs before it can update.
        /// </summary>
        private bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (!ShouldDisplayUpdate())
            {
                return false;
            }

            if (!IsPrimaryCompositeSessionAvailable(compositeSessionContainerController))
            {
                return false;
            }

            if (!AreParametersSetControllersAvailable())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// False while there is no view, after disposal, or while data retrieval is off; every
        /// update path checks this before touching View.
        /// </summary>
        private bool ShouldDisplayUpdate()
        {
            if (View == null || IsDisposed || !ShouldRetrieveData)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Redraws fully when retrieval is switched, so a display that is turned back on catches up
        /// at once.
        /// </summary>
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            RefreshDisplayData();
        }

        /// <summary>
        /// A new session container may bring a different compare-set colour and position, so the
        /// whole display is refreshed.
        /// </summary>
        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();

            RefreshDisplayData();
        }

        /// <summary>
        /// Moving the data point goes through UpdateUi, which throttles unless panning.
        /// </summary>
        protected override void OnDataPointChanged(ICompositeSessionController session)
        {
            base.OnDataPointChanged(session);

            UpdateUi();
        }

        /// <summary>
        /// Range changes cause no redraw, and the base implementation is not called.
        /// </summary>
        protected override void OnDataRangeChanged(ICompositeSessionController session)
        {
        }

        protected override void OnParameterSetControllerUnderlyingDataSourceChanged(IParameterSetController parameterSetController)
        {
            base.OnParameterSetControllerUnderlyingDataSourceChanged(parameterSetController);

            UpdateUi();
        }

        public GpsValueConverterHelper.GpsDataFormat SessionDataGpsFormat
        {
            get
            {
                // Defaults to F1MS when no format is stored; changing the format redraws straight
                // away with the new conversion.
                return GetPropertyValue(GpsValueConverterHelper.GpsDataFormat.F1MS);
            }
            set
            {
                if (SessionDataGpsFormat == value)
                {
                    return;
                }

                SetPropertyValue(value);

                GetParameterValuesAndUpdateDisplay(null);
            }
        }

        /// <summary>
        /// Map centre and zoom are loaded in InitialiseModel, applied in RefreshDisplayData and
        /// saved in SaveSettings.
        /// </summary>
        public double MapCenterLatitude { get; set; }

        public double MapCenterLongitude { get; set; }

        public double MapZoomLevel { get; set; }

        public override string Key
        {
            get
            {
                return "BingMapDisplay";
            }
        }

        /// <summary>
        /// Reads the saved centre and zoom, falling back to the class defaults when none are
        /// stored.
        /// </summary>
        public override void InitialiseModel()
        {
            MapCenterLatitude = GetPropertyValue(MapCenterLatitudeMTCDefault, "MapCenterLatitude");
            MapCenterLongitude = GetPropertyValue(MapCenterLongitudeMTCDefault, "MapCenterLongitude");
            MapZoomLevel = GetPropertyValue(MapZoomLevelDefault, "MapZoomLevel");
        }

        /// <summary>
        /// The throttle may never have been created, hence the null check; events are detached
        /// before the base class cleans up.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            throttleUpdateUi?.Dispose();
            UnsubscribeFromEventsAndSignals();
            keyHandlingService.Dispose();

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Ignores key input whose ViewModelId is not this instance, so only the targeted display
        /// opens its properties.
        /// </summary>
        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            if (keyInputInfo.ViewModelId != InstanceIdentifier)
            {
                return;
            }

            DisplayPropertiesController.ShowDisplayProperties(Resources.DisplayPropertiesViewName, PropertyLevel.GlobalSetting);
        }

        private void RegisterApplicationHotKeys()
        {
            // Binds the show-display-properties command id to LaunchDisplayProperties for this
            // instance's key handling service.
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties, LaunchDisplayProperties, false);
        }

        public override string DisplayPropertiesViewName => Resources.DisplayPropertiesViewName;
    }
}
