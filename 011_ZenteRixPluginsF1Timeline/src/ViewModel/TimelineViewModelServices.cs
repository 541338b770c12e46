/*
 * Bundles the fourteen services a timeline view model uses into one object, so they can be passed
 * as a single ITimelineViewModelServices dependency. The constructor stores each argument
 * unchanged in a get-only property. Nothing is checked, so a null argument is exposed as null.
 * This class never calls the services; it only holds them for its consumers.
 */
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems;
using ZenteRix.Plugins.F1Timeline.Interfaces;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    internal class TimelineViewModelServices : ITimelineViewModelServices
    {
        /// <summary>
        /// Parameter order differs from property order, and each property is set from the argument
        /// of its type. Adding a service therefore takes a new parameter, a new property and a new
        /// assignment.
        /// </summary>
        public TimelineViewModelServices(
            IDialogProvider dialogProvider, 
            IDispatcherSchedulerProvider schedulerProvider, 
            ISessionService sessionService, 
            ISessionUnloadRequestFactory sessionUnloadRequestFactory, 
            ISignalBus signalBus, 
            ILogger logger, IActiveDisplayManager activeDisplayManager,
            IXAxisMappingsController xAxisMappingsController,
            ILapMarkerViewModelFactory lapMarkerViewModelFactory,
            ISetCompareService setCompareService,
            ICompareSetItemViewModelFactory compareSetItemViewModelFactory,
            ISessionDetailsDefaultsConfigurationService sessionDetailsDefaultsConfigurationService,
            ICompositeSessionItemViewModelFactory compositeSessionItemViewModelFactory,
            ICompositeSessionItemFactory compositeSessionItemFactory)
        {
            DialogProvider = dialogProvider;
            SchedulerProvider = schedulerProvider;
            SessionService = sessionService;
            SessionUnloadRequestFactory = sessionUnloadRequestFactory;
            SignalBus = signalBus;
            Logger = logger;
            ActiveDisplayManager = activeDisplayManager;
            XAxisMappingsController = xAxisMappingsController;
            LapMarkerViewModelFactory = lapMarkerViewModelFactory;
            SetCompareService = setCompareService;
            CompareSetItemViewModelFactory = compareSetItemViewModelFactory;
            // The session details defaults configuration service is exposed under the shorter name
            // ConfigurationService, not under a name matching its type.
            ConfigurationService = sessionDetailsDefaultsConfigurationService;
            CompositeSessionItemViewModelFactory = compositeSessionItemViewModelFactory;
            CompositeSessionItemFactory = compositeSessionItemFactory;
        }

        /// <summary>
        /// With every property get-only, the set of services is fixed for the lifetime of the
        /// object.
        /// </summary>
        public ICompositeSessionItemFactory CompositeSessionItemFactory { get; }
        public ICompositeSessionItemViewModelFactory CompositeSessionItemViewModelFactory { get; }
        public ICompareSetItemViewModelFactory CompareSetItemViewModelFactory { get; }
        public ISessionDetailsDefaultsConfigurationService ConfigurationService { get; }
        public IDialogProvider DialogProvider { get; }
        public IDispatcherSchedulerProvider SchedulerProvider { get; }
        public ISessionService SessionService { get; }
        public ISetCompareService SetCompareService { get; }
        public ISessionUnloadRequestFactory SessionUnloadRequestFactory { get; }
        public ISignalBus SignalBus { get; }
        public ILogger Logger { get; }
        public IActiveDisplayManager ActiveDisplayManager { get; }
        public IXAxisMappingsController XAxisMappingsController { get; }
        public ILapMarkerViewModelFactory LapMarkerViewModelFactory { get; }
    }
}
