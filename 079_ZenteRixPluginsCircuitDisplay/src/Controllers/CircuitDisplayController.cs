/*
 * Drives a circuit map display for the selected session container: it works out which circuit to
 * show for the primary composite session, loads, rotates and redraws it, and sets up a background
 * distance parameter from the workbook's X-axis mapping. It then colours the track by the values
 * of the first foreground parameter, using a colour bar. Almost every event handler and Request
 * helper only enqueues a work ID, and CreateProcessors binds each ID to a Process method on the
 * dispatcher, the task pool or a long-running slot, with filters that drop or requeue work until
 * the circuit view, circuit file and mapping instance exist. The flags xAxisMappingInstanceSet and
 * circuitResolved stop the mapping set-up and circuit resolution from being redone on every event.
 * Initialise must supply the work queue and throttler before events arrive, because most handlers
 * enqueue through this.workQueue without a null check.
 */
namespace ZenteRix.Plugins.CircuitDisplay.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using ZenteRix.Api;
    using DisplayPropertyOptions = ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
    using ZenteRix.Api.Extensions;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Core;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Work;
    using ZenteRix.Api.Data;
    using ZenteRix.Api.Data.Panning;
    using ZenteRix.Api.Data.Parameters;
    using ZenteRix.Api.Data.Request;
    using ZenteRix.Api.Data.Sessions;
    using ZenteRix.Api.Model;
    using ZenteRix.Api.Core.Sessions;
    using ZenteRix.Api.Core.System;
    using ZenteRix.Api.Data.ParameterDataAccess;
    using ZenteRix.Api.Presentation.CommonDisplayProperties;
    using ZenteRix.Api.Presentation.Dialogs;
    using ZenteRix.Api.Presentation.Extensions;
    using ZenteRix.Api.Presentation.ViewModels;
    using ZenteRix.Api.Presentation.Windows;
    using ZenteRix.Api.Presentation.Workbooks;
    using ZenteRix.Api.AxisMapping;

    using ZenteRix.Plugins.Circuit.Common;
    using ZenteRix.Plugins.CircuitDisplay.Interfaces;
    using ZenteRix.Plugins.CircuitDisplay.Models;
    using ZenteRix.Plugins.CircuitDisplay.Properties;
    using ZenteRix.Plugins.CircuitDisplay.Services;
    using ZenteRix.Plugins.CircuitDisplay.ViewModels;
    using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;
    using ZenteRix.Platform.Presentation.Wpf.UserControls.VerticalColorBar;
    using SELNEVO.Core;

    /// <summary>
    /// Derives from DisposableBase; its teardown is in OnDisposeManagedResources, which detaches
    /// the colour bar, the distance parameter set and the container events it subscribed to.
    /// </summary>
    internal sealed class CircuitDisplayController : DisposableBase
    {
        /// <summary>
        /// Used only when a new parameter set arrives before any X-axis mapping parameter name is
        /// known, to decide whether that set should be flagged as a background parameter.
        /// </summary>
        private const string DefaultLapDistanceParameterIdentifier = "sLap:Chassis";
        /// <summary>
        /// A single timestamp unit, used to build the one-unit sample window in
        /// ProcessRefreshDataWork and to keep a jump target strictly inside a lap in
        /// ProcessExecuteMoveToPointOnCircuitCommandWork.
        /// </summary>
        private const int PreviousSampleForwardTimeOffset = 1;
        private const string DefaultCircuitName = "Circuit";
        /// <summary>
        /// Work IDs are created with Guid.NewGuid() in static initialisers, so each is unique per
        /// process and shared by every instance of the class; these internal ones are visible to
        /// other types in the assembly.
        /// </summary>
        internal static readonly Guid SetCircuitFileWorkId = Guid.NewGuid();
        internal static readonly Guid UpdateFrequencyHertzWorkId = Guid.NewGuid();
        internal static readonly Guid AllParameterSetControllersSyncedToSessionWorkId = Guid.NewGuid();
        internal static readonly Guid CircuitCollectionChangedWorkId = Guid.NewGuid();
        internal static readonly Guid CircuitInformationProviderCircuitInformationRefreshedWorkId = Guid.NewGuid();
        internal static readonly Guid CircuitInformationProviderCircuitInformationResetWorkId = Guid.NewGuid();
        internal static readonly Guid CircuitInformationProviderCircuitUnresolvedWorkId = Guid.NewGuid();
        internal static readonly Guid CompositeSessionContainerControllerSetWorkId = Guid.NewGuid();
        internal static readonly Guid ExecuteAutoGenerateCircuitWorkId = Guid.NewGuid();
        internal static readonly Guid ExecuteMoveToPointOnCircuitCommandWorkId = Guid.NewGuid();
        internal static readonly Guid ExecuteRestartPannerCommandWorkId = Guid.NewGuid();
        internal static readonly Guid HandleWorkbookDisplayPropertyChangedWorkId = Guid.NewGuid();
        internal static readonly Guid NotifyShouldRetrieveDataWorkId = Guid.NewGuid();
        internal static readonly Guid OnCompositeSessionContainerChangedWorkId = Guid.NewGuid();
        internal static readonly Guid OnCompositeSessionEnabledChangedWorkId = Guid.NewGuid();
        internal static readonly Guid OnDataPointChangedWorkId = Guid.NewGuid();
        internal static readonly Guid OnInitialisedWorkId = Guid.NewGuid();
        internal static readonly Guid OnParameterAddedWorkId = Guid.NewGuid();
        internal static readonly Guid OnParameterClearedWorkId = Guid.NewGuid();
        internal static readonly Guid ParameterSetProviderParameterSetControllerAddedWorkId = Guid.NewGuid();
        internal static readonly Guid PrimarySessionChangedWorkId = Guid.NewGuid();
        internal static readonly Guid RotateCircuitWorkId = Guid.NewGuid();
        internal static readonly Guid SelectedCircuitChangedWorkId = Guid.NewGuid();
        internal static readonly Guid SessionServiceCompositeSessionLoadedWorkId = Guid.NewGuid();
        internal static readonly Guid SessionServiceCompositeSessionParametersChangedWorkId = Guid.NewGuid();
        internal static readonly Guid SessionServiceCompositeSessionUnloadedWorkId = Guid.NewGuid();
        internal static readonly Guid SetUseGlobalCircuitDefinitionWorkId = Guid.NewGuid();
        internal static readonly Guid WorkbookXAxisMappingChangedWorkId = Guid.NewGuid();
        internal static readonly Guid SetCircuitRotationAngleWorkId = Guid.NewGuid();
        internal static readonly Guid SetCircuitViewModelWorkId = Guid.NewGuid();
        internal static readonly Guid SetColorBarControlViewModelWorkId = Guid.NewGuid();
        internal static readonly Guid SetIsAutoWorkId = Guid.NewGuid();
        internal static readonly Guid SetSectorsViewModelWorkId = Guid.NewGuid();
        internal static readonly Guid SetSectorsVisibleWorkId = Guid.NewGuid();
        internal static readonly Guid SetSegmentsViewModelWorkId = Guid.NewGuid();
        internal static readonly Guid SetSegmentsVisibleWorkId = Guid.NewGuid();
        internal static readonly Guid SetSelectedColorBarNameWorkId = Guid.NewGuid();
        internal static readonly Guid SetXAxisMappingInstanceWorkId = Guid.NewGuid();
        internal static readonly Guid SetXAxisMappingInstanceErrorVisibleWorkId = Guid.NewGuid();
        internal static readonly Guid UpdateCircuitDataWorkId = Guid.NewGuid();
        /// <summary>
        /// Private work IDs are enqueued only from inside this class, by its own handlers and
        /// Request helpers.
        /// </summary>
        private static readonly Guid ColorBarChangedWorkId = Guid.NewGuid();
        private static readonly Guid ColorMapUpdateWorkId = Guid.NewGuid();
        private static readonly Guid CompositeSessionControllerOffsetChangedWorkId = Guid.NewGuid();
        private static readonly Guid ClearDistanceParameterWorkId = Guid.NewGuid();
        private static readonly Guid GenerateCircuitWorkId = Guid.NewGuid();
        private static readonly Guid HideColorMapWorkId = Guid.NewGuid();
        private static readonly Guid ParameterControllerIsAvailableChangedWorkId = Guid.NewGuid();
        private static readonly Guid ParameterControllerSampleDataResultChangedWorkId = Guid.NewGuid();
        private static readonly Guid ParameterSetControllerRefreshCompletedWorkId = Guid.NewGuid();
        private static readonly Guid ProcessIsLiveChangedWorkId = Guid.NewGuid();
        private static readonly Guid RedrawMapWorkId = Guid.NewGuid();
        private static readonly Guid RefreshDataWorkId = Guid.NewGuid();
        private static readonly Guid RemoveParameterWorkId = Guid.NewGuid();
        private static readonly Guid ResolveCircuitNameWorkId = Guid.NewGuid();
        private static readonly Guid SetCircuitColorMapWorkId = Guid.NewGuid();
        private static readonly Guid SetCircuitDataWorkId = Guid.NewGuid();
        private static readonly Guid SetCurrentPointWorkId = Guid.NewGuid();
        private static readonly Guid SetXAxisMappingWorkId = Guid.NewGuid();
        private static readonly Guid SegmentVisibilityChangedWorkId = Guid.NewGuid();
        private static readonly Guid UpdateColorBarWorkId = Guid.NewGuid();
        private static readonly Guid UpdateMapColoringWorkId = Guid.NewGuid();

        /// <summary>
        /// Services resolved once in the constructor and held for the lifetime of the controller.
        /// </summary>
        private readonly ICircuitConfigurationService circuitConfigurationService;
        private readonly CircuitGenerationService circuitGenerationService;
        private readonly ICircuitInformationProvider circuitInformationProvider;
        private readonly ICircuitService circuitService;
        private readonly IColorBarProvider colorBarProvider;
        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly IModelController modelController;
        private readonly IParameterControllerFactory parameterControllerFactory;
        private readonly IParameterSetProvider parameterSetProvider;
        private readonly IPdaService pdaService;
        private readonly IWorkbookService workbookService;
        private readonly IXAxisMappingsController xAxisMappingsController;

        /// <summary>
        /// Built during ProcessRedrawMapWork from the loaded circuit and used to turn distances and
        /// clicked points into track positions; it stays null until a redraw has found both a
        /// circuit file and composite sessions.
        /// </summary>
        private CircuitDataProvider circuitDataProvider;
        /// <summary>
        /// When true, RequestResolveCircuitName skips resolution and only asks for a redraw; any
        /// change of session, circuit collection or global setting sets it back to false.
        /// </summary>
        private bool circuitResolved;
        /// <summary>
        /// Boundary values produced by the colour bar for the colouring parameter; while null,
        /// FilterUpdateMapColoringWork discards map colouring work.
        /// </summary>
        private double[] colourMap;
        private ICompositeSessionContainerController compositeSessionContainerController;
        private ILap currentLap;
        /// <summary>
        /// The background parameter set that supplies distance-into-lap samples; its
        /// RefreshSampleDataCompleted event is what moves the car markers.
        /// </summary>
        private IParameterSetController distanceParameterSetController;
        /// <summary>
        /// Mirrors whether the primary composite session is live; it is updated only through
        /// ProcessIsLiveChangedWork or when the container changes.
        /// </summary>
        private bool isLive;
        private CircuitProperties model;
        /// <summary>
        /// Run-length list of (fraction of lap, colour section index) pairs produced by
        /// UpdateCircuitIndexMap and converted to colours by ApplyColorMapToCircuit.
        /// </summary>
        private IReadOnlyList<OffsetIndex> offsetIndexMap;
        /// <summary>
        /// Built on the task pool by ProcessSetXAxisMappingInstanceWork and copied into
        /// model.Parameters by RefreshParameters once that work item has finished.
        /// </summary>
        private List<ParameterViewModel> parameterViewModels;
        /// <summary>
        /// Snapshot of the primary car, taken while live and the panner is playing: position as a
        /// fraction of the circuit distance, its timestamp and its lap, used to freeze the view
        /// when the panner pauses.
        /// </summary>
        private double pausedCarPosition;
        private long pausedCarTimestamp;
        private ILap pausedLap;
        private IScopeIdentity scopeIdentity;
        private IWorkQueue workQueue;
        private IWorkThrottler workThrottler;
        /// <summary>
        /// Set true only at the end of a successful ProcessSetXAxisMappingInstanceWork; while
        /// false, RequestSetXAxisMappingInstance enqueues a full rebuild and
        /// FilterRequestDistanceParameterSamplesWork discards refreshes.
        /// </summary>
        private bool xAxisMappingInstanceSet;
        /// <summary>
        /// Identifier of the first input parameter of the workbook's X-axis mapping; it is used to
        /// find or create the distance parameter set.
        /// </summary>
        private string xAxisMappingParameterName;

        /// <summary>
        /// Only resolves services and builds the model; the work queue, throttler and scope
        /// identity are not available until Initialise is called.
        /// </summary>
        internal CircuitDisplayController(IComponentResolver componentResolver, ILogger logger,
                                                 IParameterSetProvider parameterSetProvider,
                                                 ICircuitInformationProvider circuitInformationProvider,
                                                 ICircuitProperties circuitProperties)
        {
            this.logger = logger;
            this.circuitService = componentResolver.Resolve<ICircuitService>();
            this.workbookService = componentResolver.Resolve<IWorkbookService>();
            this.modelController = componentResolver.Resolve<IModelController>();
            this.colorBarProvider = componentResolver.Resolve<IColorBarProvider>();
            this.xAxisMappingsController = componentResolver.Resolve<IXAxisMappingsController>();
            this.parameterControllerFactory = componentResolver.Resolve<IParameterControllerFactory>();
            this.circuitConfigurationService = componentResolver.Resolve<ICircuitConfigurationService>();
            this.pdaService = componentResolver.Resolve<IPdaService>();
            this.fileSystemProvider = componentResolver.Resolve<IFileSystemProvider>();
            this.parameterSetProvider = parameterSetProvider;
            this.dialogProvider = componentResolver.Resolve<IDialogProvider>();
            this.circuitInformationProvider = circuitInformationProvider;
            this.dispatcherSchedulerProvider =
                componentResolver.Resolve<IDispatcherSchedulerProvider>();

            // Model
            this.model = new CircuitProperties(circuitProperties);
            // Services
            this.circuitGenerationService = new CircuitGenerationService();
        }

        /// <summary>
        /// Calls ProcessHideColorMapWork directly rather than enqueuing it, so the colour bar
        /// handlers are removed during disposal itself instead of by a queued item that could run
        /// later.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            // Ensure that the color bar is removed when the control is disposed.
            this.ProcessHideColorMapWork();

            // The distance set is disposed here as well as unsubscribed, because this controller
            // either created it or took it over in AddOrUpdateDistanceParameterSet.
            if (this.distanceParameterSetController != null)
            {
                this.distanceParameterSetController.RefreshSampleDataCompleted -=
                    this.HandleParameterSetControllerRefreshCompleted;
                this.distanceParameterSetController.Dispose();
            }
            // These are the three handlers attached in
            // SubscribeToCompositeSessionContainerControllerEvents.
            if (this.compositeSessionContainerController != null)
            {
                this.compositeSessionContainerController.PrimaryCompositeSessionStateChanged -=
                    this.HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged;
                this.compositeSessionContainerController.PrimaryCompositeSessionChanged -=
                    this.HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
                this.compositeSessionContainerController.CompositeSessionRemoved -=
                    this.HandleCompositeSessionContainerControllerCompositeSessionRemoved;
            }
        }

        /// <summary>
        /// Binds every work ID to its handler. Dispatcher processors are used for work that touches
        /// view models or shows dialogs, task-pool processors for heavier lookups, and the filter
        /// lambdas decide per item whether to process, requeue or discard it.
        /// </summary>
        internal void CreateProcessors(IWorkQueue workQueue,
                                              IWorkThrottlerFactory workThrottlerFactory)
        {
            // Redraw builds new view models, so it runs on the dispatcher.
            workQueue.AddDispatcherProcessor(
                RedrawMapWorkId,
                _ => this.ProcessRedrawMapWork());

            // Long-running processor: the slot stays busy until
            // HandleParameterSetControllerRefreshCompleted calls LongRunningWorkCompleted, and it
            // is rate-limited by this.workThrottler, whose interval follows the auto data refresh
            // rate.
            workQueue.AddLongRunningProcessor<long>(
                RefreshDataWorkId,
                (_, point) => this.ProcessRefreshDataWork(point),
                this.workThrottler,
                (_,__) => this.FilterRequestDistanceParameterSamplesWork());

            // Colour bar updates wait, through Requeue, until a circuit view model and circuit
            // file exist.
            workQueue.AddTaskPoolProcessor<IParameterController, string>(
                UpdateColorBarWorkId,
                (_, parameterController, title) => ProcessUpdateColorBarWork(parameterController, title),
                (_, __, ___) => this.FilterUpdateColorBarWork());

            // Map colouring is discarded outright when no colour map has been built, and requeued
            // while the circuit view is missing.
            workQueue.AddTaskPoolProcessor<IParameterController>(
                UpdateMapColoringWorkId,
                (_, parameterController) => this.ProcessUpdateMapColoringWork(parameterController),
                (_, __) => this.FilterUpdateMapColoringWork());

            workQueue.AddDispatcherProcessor(
                HideColorMapWorkId,
                _ => this.ProcessHideColorMapWork());

            workQueue.AddTaskPoolProcessor(
                ResolveCircuitNameWorkId,
                _ => this.ProcessResolveCircuitNameWork());

            // Once the task-pool work has rebuilt parameterViewModels, the end-processing action
            // RefreshParameters publishes them to model.Parameters.
            workQueue.AddTaskPoolProcessor(
                SetXAxisMappingWorkId,
                _ => this.ProcessSetXAxisMappingInstanceWork(),
                endProcessingAction: this.RefreshParameters);

            workQueue.AddProcessor<DisplayPropertyOptions.AutoDataRefreshRatesHz>(
                UpdateFrequencyHertzWorkId,
                (_, rate) => this.ProcessSetUpdateFrequencyHertzWork(rate));

            workQueue.AddTaskPoolProcessor(
                AllParameterSetControllersSyncedToSessionWorkId,
                _ => this.ProcessAllParameterSetControllersSyncedToSessionWork());

            workQueue.AddTaskPoolProcessor(
                CircuitCollectionChangedWorkId,
                _ => this.ProcessCircuitCollectionChangedWork());

            workQueue.AddProcessor<CircuitData, CompositeSessionKey>(
                CircuitInformationProviderCircuitInformationRefreshedWorkId,
                (_, data, key) => this.ProcessCircuitInformationProviderCircuitInformationRefreshedWork(data, key));

            workQueue.AddDispatcherProcessor<CircuitData>(
                SetCircuitDataWorkId,
                (_, data) => this.ProcessSetCircuitDataWork(data));

            workQueue.AddProcessor(
                CircuitInformationProviderCircuitInformationResetWorkId,
                _ => this.ProcessCircuitInformationProviderCircuitInformationResetWork());

            workQueue.AddProcessor(
                CircuitInformationProviderCircuitUnresolvedWorkId,
                _ => this.ProcessCircuitInformationProviderCircuitUnresolvedWork());

            workQueue.AddTaskPoolProcessor<string>(
                ColorBarChangedWorkId,
                (_, title) => this.ProcessColorBarChangedWork(title));

            workQueue.AddProcessor(
                CompositeSessionContainerControllerSetWorkId,
                _ => this.ProcessCompositeSessionContainerControllerSetWork());

            // Offset changes can arrive in bursts, so this processor gets its own throttler with a
            // 50 ms interval, separate from the data refresh throttler.
            workQueue.AddDispatcherProcessor(
                CompositeSessionControllerOffsetChangedWorkId,
                _ => this.ProcessCompositeSessionControllerOffsetChangedWork(),
                workThrottlerFactory.CreateWorkThrottler(TimeSpan.FromMilliseconds(50)));

            workQueue.AddProcessor(
                ColorMapUpdateWorkId,
                _ => this.ProcessColourMapUpdateWork());

            workQueue.AddProcessor<string>(
                ParameterControllerSampleDataResultChangedWorkId,
                (_, id) => this.ProcessParameterControllerSampleDataResultChangedWork(id));

            workQueue.AddTaskPoolProcessor(
                ParameterSetControllerRefreshCompletedWorkId,
                _ => this.ProcessParameterSetControllerRefreshCompletedWork());

            workQueue.AddDispatcherProcessor<string, string>(
                SetCurrentPointWorkId,
                (_, distance, value) => this.ProcessSetCurrentPointWork(distance, value));

            workQueue.AddTaskPoolProcessor<IParameterController>(
                ParameterControllerIsAvailableChangedWorkId,
                (_ , parameter) => this.ProcessParameterController(parameter));

            workQueue.AddTaskPoolProcessor<IParameterSetController>(
                ParameterSetProviderParameterSetControllerAddedWorkId,
                (_, psc) => this.ProcessParameterSetProviderParameterSetControllerAddedWork(psc));

            workQueue.AddProcessor(
                PrimarySessionChangedWorkId,
                _ => this.ProcessPrimarySessionChangedWork());

            workQueue.AddTaskPoolProcessor(
                SegmentVisibilityChangedWorkId,
                _ => this.ProcessSegmentVisibilityChangedWork());

            // Assigning the colour map to the circuit view model happens on the dispatcher.
            workQueue.AddDispatcherProcessor<List<OffsetColor>>(
                SetCircuitColorMapWorkId,
                (_, offsetColors) => this.ProcessSetCircuitColorMapWork(offsetColors));

            workQueue.AddProcessor<Guid?, string>(
                SelectedCircuitChangedWorkId,
                (_, id, file) => this.ProcessSelectedCircuitChangedWork(id, file));

            workQueue.AddTaskPoolProcessor<CompositeSessionContainerIdentifier, ICompositeSessionController>(
                SessionServiceCompositeSessionLoadedWorkId,
                (_, id, compositeSession) =>
                    this.ProcessSessionServiceCompositeSessionLoadedWork(id, compositeSession));

            workQueue.AddProcessor<CompositeSessionContainerIdentifier>(
                SessionServiceCompositeSessionParametersChangedWorkId,
                (_, identifier) =>
                    this.ProcessSessionServiceCompositeSessionParametersChangedWork(identifier));

            // Removal from model.Parameters runs on the dispatcher, after
            // RemoveAndDisposeParameters has already disposed the view model.
            workQueue.AddDispatcherProcessor<ParameterViewModel>(
                RemoveParameterWorkId,
                (_, parameterViewModel) => this.model.Parameters.Remove(parameterViewModel));

            workQueue.AddProcessor<CompositeSessionKey, CompositeSessionContainerIdentifier>(
                SessionServiceCompositeSessionUnloadedWorkId,
                (_, key, identifier) =>
                    this.ProcessSessionServiceCompositeSessionUnloadedWork(key, identifier));

            workQueue.AddProcessor(
                WorkbookXAxisMappingChangedWorkId,
                _ => this.ProcessWorkbookXAxisMappingChangedWork());

            workQueue.AddTaskPoolProcessor<CircuitData>(
                RotateCircuitWorkId,
                (_, data) => this.ProcessRotateCircuitWork(data));

            workQueue.AddProcessor<string>(
                SetCircuitFileWorkId,
                (_, fileName) => this.ProcessSetCircuitFileWork(fileName));

            workQueue.AddProcessor<bool>(
                SetUseGlobalCircuitDefinitionWorkId,
                (_, value) => this.ProcessSetUseGlobalCircuitDefinitionWork(value));

            workQueue.AddProcessor<string>(
                HandleWorkbookDisplayPropertyChangedWorkId,
                (_, name) => this.ProcessHandleWorkbookDisplayPropertyChangedWork(name));

            workQueue.AddTaskPoolProcessor(
                NotifyShouldRetrieveDataWorkId,
                _ => this.ProcessNotifyShouldRetrieveDataWork());

            workQueue.AddDispatcherProcessor<ICompositeSessionContainerController>(
                OnCompositeSessionContainerChangedWorkId,
                (_, set) => this.ProcessOnCompositeSessionContainerChangedWork(set));

            workQueue.AddProcessor(
                OnCompositeSessionEnabledChangedWorkId,
                _ => this.ProcessOnCompositeSessionEnabledChangedWork());

            workQueue.AddTaskPoolProcessor(
                OnDataPointChangedWorkId,
                _ => this.ProcessOnDataPointChangedWork());

            workQueue.AddTaskPoolProcessor(
                OnInitialisedWorkId,
                _ => this.ProcessOnInitialisedWork());

            workQueue.AddTaskPoolProcessor<IParameterController, IParameterSetController>(
                OnParameterAddedWorkId,
                (_, parameter, parameterSet) =>
                    this.ProcessOnParameterAddedWork(parameter, parameterSet));

            workQueue.AddProcessor<IParameterController>(
                OnParameterClearedWorkId,
                (_, parameter) => this.ProcessOnParameterClearedWork(parameter));

            workQueue.AddDispatcherProcessor(
                ExecuteAutoGenerateCircuitWorkId,
                _ => this.ProcessExecuteAutoGenerateCircuitWork());

            // Runs on the dispatcher because it shows a Yes/No dialog before saving the generated
            // circuit.
            workQueue.AddDispatcherProcessor<string, string, string, double, IList<AutoGeneratePoint>>(
                GenerateCircuitWorkId,
                (_, path, file, newFile, distance, result) => this.ProcessGenerateCircuitWork(path, file, newFile, distance, result));

            workQueue.AddTaskPoolProcessor<Point>(
                ExecuteMoveToPointOnCircuitCommandWorkId,
                (_, point) => this.ProcessExecuteMoveToPointOnCircuitCommandWork(point));

            workQueue.AddTaskPoolProcessor(
                ExecuteRestartPannerCommandWorkId,
                _ => this.ProcessExecuteRestartPannerCommandWork());

            workQueue.AddProcessor<CircuitData>(
                UpdateCircuitDataWorkId,
                (_, value) => this.ProcessUpdateCircuitDataWork(value));

            workQueue.AddProcessor<double>(
                SetCircuitRotationAngleWorkId,
                (_, value) => this.ProcessSetCircuitRotationAngleWork(value));

            workQueue.AddProcessor<CircuitViewModel>(
                SetCircuitViewModelWorkId,
                (_, value) => this.ProcessSetCircuitViewModelWork(value));

            workQueue.AddProcessor<IColorBarControlViewModel>(
                SetColorBarControlViewModelWorkId,
                (_, value) => this.ProcessSetColorBarControlViewModelWork(value));

            workQueue.AddProcessor<bool>(
                SetIsAutoWorkId,
                (_, value) => this.ProcessSetIsAutoWork(value));

            workQueue.AddProcessor<SectorsViewModel>(
                SetSectorsViewModelWorkId,
                (_, value) => this.ProcessSetSectorViewModelWork(value));

            workQueue.AddProcessor<bool>(
                SetSectorsVisibleWorkId,
                (_, value) => this.ProcessSetSectorsVisibilityWork(value));

            workQueue.AddProcessor<bool>(
                SetSegmentsVisibleWorkId,
                (_, value) => this.ProcessSetSegmentsVisibilityWork(value));

            workQueue.AddProcessor<SegmentsViewModel>(
                SetSegmentsViewModelWorkId,
                (_, value) => this.ProcessSetSegmentsViewModelWork(value));

            workQueue.AddProcessor<string>(
                SetSelectedColorBarNameWorkId,
                (_, value) => this.ProcessSetSelectedColorBarNameWork(value));

            workQueue.AddProcessor<IXAxisMappingInstance>(
                SetXAxisMappingInstanceWorkId,
                (_, value) => this.ProcessSetXAxisMappingInstanceWork(value));

            workQueue.AddProcessor<bool>(
                SetXAxisMappingInstanceErrorVisibleWorkId,
                (_, value) => this.ProcessSetXAxisMappingInstanceErrorVisibleWork(value));

            // Clearing the distance text and the parameter list is done on the dispatcher, so
            // ClearDistanceParameter enqueues it rather than doing it inline.
            workQueue.AddDispatcherProcessor(
                ClearDistanceParameterWorkId,
                _ => this.ProcessClearDistanceParameterWork());

            workQueue.AddProcessor<bool>(
                ProcessIsLiveChangedWorkId,
                (_, isLive) => this.ProcessIsLiveChangedWork(isLive));
        }

        /// <summary>
        /// Must run before any event reaches the controller: it supplies the queue used by the
        /// handlers, the throttler whose interval ProcessSetUpdateFrequencyHertzWork changes, and
        /// the scope identity passed to new parameter controllers.
        /// </summary>
        internal void Initialise(CommonCircuitProperties model, IWorkQueue workQueue,
                                 IWorkThrottler workThrottler, IScopeIdentity scopeIdentity)
        {
            this.model.Model = model;
            this.workQueue = workQueue;
            this.workThrottler = workThrottler;
            this.scopeIdentity = scopeIdentity;
        }

        /// <summary>
        /// Points distanceParameterSetController at the background set for the mapping parameter,
        /// reusing an existing set when one is found and adding one otherwise, then re-attaches the
        /// refresh-completed handler so exactly one subscription exists on the current set.
        /// </summary>
        private void AddOrUpdateDistanceParameterSet(IParameter primaryParameter)
        {
            // Detach from the current distance parameter event so we can update the controller when the new one is added.
            if (this.distanceParameterSetController != null)
            {
                // Detaching first means that finding the same set again does not leave two
                // subscriptions, which would double every car position update.
                this.distanceParameterSetController.RefreshSampleDataCompleted -=
                    this.HandleParameterSetControllerRefreshCompleted;
            }

            // The distance parameter set controller - this may have been added in a previous controller, so attempt to find it first.
            var controller = this.parameterSetProvider.ParameterSetControllers.FirstOrDefault(
                p => p.Identifier == this.xAxisMappingParameterName && p.IsBackgroundParameter);

            // Records whether the limit was raised, so it can be lowered again at the end.
            var numberReduced = false;

            if (controller == null)
            {
                // When the foreground sets already fill the limit, the limit is raised by one
                // around the add; for example, a limit of 4 with 4 foreground sets becomes 5
                // during AddParameter and returns to 4 afterwards.
                if (this.parameterSetProvider.ParameterSetControllers.Count(
                                                 p => p.IsBackgroundParameter == false) >= this.parameterSetProvider.MaximumNumberOfParameters)
                {
                    this.parameterSetProvider.MaximumNumberOfParameters++;
                    numberReduced = true;
                }
            }
            // If no controller has been found, add the distance parameter.
            if (controller == null)
            {
                // The second argument adds the set as a background parameter; the container
                // parameters are then synchronised, and the set's first available controller goes
                // through ProcessParameterController, which takes the mapping-request path when
                // its identifier matches the set's.
                this.distanceParameterSetController = this.parameterSetProvider.AddParameter(primaryParameter, true);
                this.parameterSetProvider.SynchroniseCompositeSessionContainerParameters();
                this.ProcessParameterController(this.distanceParameterSetController.FirstAvailableParameterController);
            }
            // Otherwise use the existing set.
            else
            {
                this.distanceParameterSetController = controller;
            }

            // Subscribed only after the choice is made, so the handler follows whichever set ends
            // up current.
            this.distanceParameterSetController.RefreshSampleDataCompleted +=
                this.HandleParameterSetControllerRefreshCompleted;

            if (numberReduced)
            {
                this.parameterSetProvider.MaximumNumberOfParameters--;
            }
        }

        /// <summary>
        /// Converts offsetIndexMap into absolute colours using the colour bar's segment colours and
        /// hands the list to the dispatcher; it does nothing until a circuit view exists and at
        /// least one offset entry has been computed.
        /// </summary>
        private void ApplyColorMapToCircuit()
        {
            // Check that the map has been drawn and ensure it has valid data before assigning to the view model.
            if (this.model.CircuitViewModel == null)
            {
                return;
            }

            if (this.offsetIndexMap == null || this.offsetIndexMap?.Count == 0)
            {
                return;
            }

            var offsetColorList = new List<OffsetColor>(this.offsetIndexMap.Count);

            foreach (var map in this.offsetIndexMap)
            {
                // Each entry keeps its lap fraction and takes the colour of its section index from
                // the current colour bar view model.
                var colour = this.model.ColorBarControlViewModel.GetSegmentColor(this.model.ColorBarControlViewModel.ColorBarViewModel, map.Index);
                var offset = new OffsetColor(map.Offset, colour);
                offsetColorList.Add(offset);
            }

            // The assignment itself is queued to the dispatcher processor, because the circuit
            // view model is UI-bound.
            this.workQueue.Enqueue(SetCircuitColorMapWorkId, offsetColorList);
        }

        /// <summary>
        /// Puts the display into the no-distance state: the parameter list and distance text are
        /// cleared on the dispatcher, the mapping instance is nulled at once so filters and
        /// ShouldDisplayProcessingExecute block further refreshes, and the colour map is hidden.
        /// </summary>
        private void ClearDistanceParameter()
        {
            this.workQueue.Enqueue(ClearDistanceParameterWorkId);
            this.model.XAxisMappingInstance = null;
            this.RequestHideColorMap();
        }

        /// <summary>
        /// Builds a parameter controller for the workbook that is current at call time, with a new
        /// AtlasColor and this controller's scope identity.
        /// </summary>
        private IParameterController CreateParameterController(IParameter parameter)
        {
            var parameterModel = this.modelController.CreateParameterModel(parameter);

            var controller =
                this.parameterControllerFactory.Create(parameter,
                                                       this.scopeIdentity,
                                                       this.modelController,
                                                       new AtlasColor(),
                                                       this.workbookService.CurrentWorkbook,
                                                       parameterModel);

            // The composite session key is copied across so that samples can later be matched to
            // parameter view models by session key.
            controller.CompositeSessionKey = parameter.CompositeSessionKey;

            return controller;
        }

        /// <summary>
        /// Binds the view model to the primary composite session; in compare mode the caller
        /// re-binds it to its own session with SetCompositeSessionController. The container
        /// controller must be non-null here.
        /// </summary>
        private ParameterViewModel CreateParameterViewModel(IParameter parameter)
        {
            return new ParameterViewModel(this.CreateParameterController(parameter),
                                          this.compositeSessionContainerController,
                                          this.compositeSessionContainerController.PrimaryCompositeSession);
        }

        /// <summary>
        /// Discard means there is nothing to refresh for (no container, no distance controller, or
        /// mapping not yet built); Requeue means the mapping exists but the circuit view, circuit
        /// file or mapping instance is not ready yet, so the refresh waits for them.
        /// </summary>
        private ProcessorFilterResult FilterRequestDistanceParameterSamplesWork()
        {
            if (this.compositeSessionContainerController == null
                || this.distanceParameterSetController?.FirstAvailableParameterController == null
                || !this.xAxisMappingInstanceSet)
            {
                return ProcessorFilterResult.Discard;
            }

            if (this.model.CircuitViewModel == null || string.IsNullOrEmpty(this.model.CircuitData?.File)
                || this.model.XAxisMappingInstance == null)
            {
                return ProcessorFilterResult.Requeue;
            }

            return ProcessorFilterResult.Process;
        }

        /// <summary>
        /// Colour bar updates only wait for the circuit view and file; they are never discarded
        /// here.
        /// </summary>
        private ProcessorFilterResult FilterUpdateColorBarWork()
        {
            if (this.model.CircuitViewModel == null || string.IsNullOrEmpty(this.model.CircuitData?.File))
            {
                return ProcessorFilterResult.Requeue;
            }

            return ProcessorFilterResult.Process;
        }

        /// <summary>
        /// Without a colour map there is nothing to colour with, so the item is dropped; otherwise
        /// it waits for the circuit to be loaded.
        /// </summary>
        private ProcessorFilterResult FilterUpdateMapColoringWork()
        {
            if (this.colourMap == null)
            {
                return ProcessorFilterResult.Discard;
            }

            if (this.model.CircuitViewModel == null || string.IsNullOrEmpty(this.model.CircuitData?.File))
            {
                return ProcessorFilterResult.Requeue;
            }

            return ProcessorFilterResult.Process;
        }

        /// <summary>
        /// Builds a unique circuit name from the resolved location name, or "Circuit" when
        /// unresolved, plus the current year, adding _1, _2 and so on until no existing circuit has
        /// that name; if "X_year" and "X_year_1" exist, "X_year_2" is returned.
        /// </summary>
        private string GetCircuitLocationName(ICompositeSessionController compositeSession)
        {
            var resolved = this.circuitInformationProvider.TryGetCircuitNameForCompositeSession(compositeSession, "Auto", out var displayName);
            var circuitName = resolved ? displayName : DefaultCircuitName;

            var currentTime = DateTime.Today;
            var baseCircuitName = $"{circuitName}_{currentTime:yyyy}";
            var testCircuitName = baseCircuitName;
            var i = 1;
            // GetCircuits is queried again on every iteration, so each candidate is checked
            // against the current collection.
            while (this.circuitService.GetCircuits().FirstOrDefault(c => c.Name == testCircuitName) !=
                   null)
            {
                testCircuitName = baseCircuitName + $"_{i}";
                i++;
            }

            return testCircuitName;
        }

        /// <summary>
        /// Colour bar selection changes from the view are funnelled through the queue so that the
        /// name is stored and the colouring rebuilt off the event thread.
        /// </summary>
        private void HandleColorBarChanged(object sender, string title)
        {
            this.workQueue.Enqueue(ColorBarChangedWorkId, title);
        }

        /// <summary>
        /// Live state is only forced to false when no composite sessions are left; removing one of
        /// several sessions leaves it unchanged.
        /// </summary>
        private void HandleCompositeSessionContainerControllerCompositeSessionRemoved(object sender, CompositeSessionRemovedEventArgs e)
        {
            if (!this.compositeSessionContainerController.CompositeSessions.Any())
            {
                // If the composite session is removed, the composite session container can become active but stop loading sessions.  View in overview in this instance.
                this.workQueue.Enqueue(ProcessIsLiveChangedWorkId, false);
            }
        }

        /// <summary>
        /// A null new primary session gives a null state, which is not Live, so the flag becomes
        /// false.
        /// </summary>
        private void HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
        {
            this.workQueue.Enqueue(ProcessIsLiveChangedWorkId, e.NewPrimaryCompositeSessionController?.State == SessionState.Live);
        }

        private void HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged(object sender, SessionStateChangedEventArgs e)
        {
            this.workQueue.Enqueue(ProcessIsLiveChangedWorkId, e.NewState == SessionState.Live);
        }

        /// <summary>
        /// Session offset changes shift which samples fall under the point, so they trigger the
        /// throttled recomputation of the lap and samples.
        /// </summary>
        private void HandleCompositeSessionControllerOffsetChanged(object sender, OffsetChangedEventArgs offsetChangedEventArgs)
        {
            this.workQueue.Enqueue(CompositeSessionControllerOffsetChangedWorkId);
        }

        /// <summary>
        /// Changes to display range, format string and unit display all lead to the same
        /// ColorMapUpdate work, which recolours the track with the existing colour map; the display
        /// maximum is the top section boundary in UpdateCircuitIndexMap.
        /// </summary>
        private void HandleParameterControllerDisplayMaximumChanged(object sender,
                                                                    ValueChangedEventArgs<double> e)
        {
            this.workQueue.Enqueue(ColorMapUpdateWorkId);
        }

        private void HandleParameterControllerDisplayMinimumChanged(object sender,
                                                                    ValueChangedEventArgs<double> e)
        {
            this.workQueue.Enqueue(ColorMapUpdateWorkId);
        }

        private void HandleParameterControllerFormatStringChanged(object sender,
                                                                  ValueChangedEventArgs<string> e)
        {
            this.workQueue.Enqueue(ColorMapUpdateWorkId);
        }

        /// <summary>
        /// The sender is the parameter controller itself; the queued work re-runs
        /// ProcessParameterController for it.
        /// </summary>
        private void HandleParameterControllerIsAvailableChanged(object sender,
                                                                 IsAvailableChangedEventArgs e)
        {
            this.workQueue.Enqueue(ParameterControllerIsAvailableChangedWorkId, (IParameterController)sender);
        }

        /// <summary>
        /// Only the identifier is queued, so the processor can ignore sample changes that come from
        /// the distance parameter.
        /// </summary>
        private void HandleParameterControllerSampleDataResultChanged(object sender, EventArgs e)
        {
            this.workQueue.Enqueue(ParameterControllerSampleDataResultChangedWorkId,
                                   ((IParameterController)sender).Identifier);
        }

        private void HandleParameterControllerShowUnitsChanged(object sender,
                                                               ValueChangedEventArgs<bool> e)
        {
            this.workQueue.Enqueue(ColorMapUpdateWorkId);
        }

        private void HandleParameterSetControllerRefreshCompleted(
            object sender,
            AsyncCompletedEventArgs asyncCompletedEventArgs)
        {
            // Mark this processing as completed as we require data to perform the map, this is as long-running as if it is slower than
            // map updates, we end up queuing a lot of requests and CPU is pushed up to max and freezes.
            this.workQueue.LongRunningWorkCompleted(RefreshDataWorkId);
            // After releasing the long-running slot, processing of the newly received distance
            // samples is queued to move the car markers.
            this.workQueue.Enqueue(ParameterSetControllerRefreshCompletedWorkId);
        }

        /// <summary>
        /// Segment visibility only changes which colours apply, so the existing offset map is
        /// re-applied without recomputing it.
        /// </summary>
        private void HandleSegmentVisibilityChanged(object sender, EventArgs e)
        {
            this.workQueue.Enqueue(SegmentVisibilityChangedWorkId);
        }

        /// <summary>
        /// False when no container is set as well as when it has no sessions.
        /// </summary>
        private bool HasCompositeSessions()
        {
            return this.compositeSessionContainerController?.CompositeSessions.Any() ?? false;
        }

        /// <summary>
        /// Does nothing when no colour bar view model exists; otherwise it loads the colour bar
        /// model by name and replaces the view model's colour bar.
        /// </summary>
        private void InitialiseColorBar(string value)
        {
            if (this.model.ColorBarControlViewModel == null)
            {
                return;
            }

            var colorBarModel = this.colorBarProvider.GetColorBarModel(value);
            var viewModel = this.colorBarProvider.CreateColorBarViewModel(colorBarModel);
            this.model.ColorBarControlViewModel.SetColorBarViewModel(viewModel);
        }

        /// <summary>
        /// Work raised for other container instances is ignored by comparing instance identifiers.
        /// </summary>
        private bool IsCurrentlySelectedContainerInstance(CompositeSessionContainerIdentifier identifier)
        {
            return this.compositeSessionContainerController != null &&
                   this.compositeSessionContainerController.InstanceIdentifier == identifier;
        }

        /// <summary>
        /// Counts enabled sessions against parameter view models; for example, two enabled sessions
        /// in compare mode with only one view model gives false, which forces the mapping to be
        /// rebuilt.
        /// </summary>
        private bool ParameterViewModelSyncedWithSession()
        {
            if (this.compositeSessionContainerController?.CompositeSessions == null)
            {
                return false;
            }

            var enabledCount =
                this.compositeSessionContainerController.CompositeSessions.Count(s => s.Enabled);

            return this.model.Parameters.Count == enabledCount;
        }

        private void ProcessAllParameterSetControllersSyncedToSessionWork()
        {
            this.UpdateOnDataChange(this.isLive);
        }

        /// <summary>
        /// The provider cache is reset first; in auto mode the error is hidden before
        /// ResetCircuitFile so that its resolution step is not suppressed, and in global mode the
        /// global circuit is loaded only when no circuit data is present yet.
        /// </summary>
        private void ProcessCircuitCollectionChangedWork()
        {
            this.circuitInformationProvider.Reset();
            if (this.IsConfiguredForAutoCircuitResolution())
            {
                this.model.XAxisMappingInstanceErrorVisible = false;

                this.ResetCircuitFile();
            }
            else if (this.model.UseGlobalCircuitDefinition && this.model.CircuitData == null)
            {
                this.ResetCircuitFile(this.circuitInformationProvider.GetCircuitPathByDisplayName(this.circuitInformationProvider.GlobalCircuitDefinition));
            }
        }

        /// <summary>
        /// Refreshed circuit information for a session that is not the primary one is ignored.
        /// </summary>
        private void ProcessCircuitInformationProviderCircuitInformationRefreshedWork(CircuitData circuitData, CompositeSessionKey compositeSessionKey)
        {
            if (this.compositeSessionContainerController?.PrimaryCompositeSession?.Key != compositeSessionKey)
            {
                return;
            }

            this.RequestSetXAxisMappingInstance();
            // The data is cloned on the dispatcher and then rotated, so the provider's instance is
            // not the one shown.
            this.workQueue.Enqueue(SetCircuitDataWorkId, circuitData);
        }

        /// <summary>
        /// A reset clears the error text as well, whereas an unresolved notification leaves the
        /// current error in place; both force resolution to run again.
        /// </summary>
        private void ProcessCircuitInformationProviderCircuitInformationResetWork()
        {
            this.SetXAxisError(null);
            this.circuitResolved = false;
            this.RequestResolveCircuitName();
        }

        private void ProcessCircuitInformationProviderCircuitUnresolvedWork()
        {
            this.circuitResolved = false;
            this.RequestResolveCircuitName();
        }

        /// <summary>
        /// Dispatcher side of ClearDistanceParameter.
        /// </summary>
        private void ProcessClearDistanceParameterWork()
        {
            this.model.DistanceValue = null;
            this.model.Parameters.ClearRange();
        }

        /// <summary>
        /// Empty titles are ignored; the name is stored so that later redraws rebuild the same
        /// colour bar.
        /// </summary>
        private void ProcessColorBarChangedWork(string title)
        {
            if (string.IsNullOrEmpty(title))
            {
                return;
            }

            this.model.SelectedColorBarName = title;
            this.RequestColourBarUpdate(title);
        }

        /// <summary>
        /// Picks the first available controller of the first foreground set and queues colouring
        /// for it; nothing happens without a distance set or without such a controller.
        /// </summary>
        private void ProcessColourMapUpdateWork()
        {
            if (this.distanceParameterSetController == null)
            {
                return;
            }

            // If the data isn't sufficient to perform the processing then retry it
            if (!this.ShouldDisplayProcessingExecute(this.compositeSessionContainerController))
            {
                this.RequestDataRefresh();
                return;
            }

            var parameterController =
                this.parameterSetProvider.ParameterSetControllers.Where(psc => psc.IsBackgroundParameter == false)
                    .SelectMany(p => p.AvailableParameterControllers).FirstOrDefault();
            if (parameterController == null)
            {
                return;
            }
            this.workQueue.Enqueue(UpdateMapColoringWorkId, parameterController);
        }

        /// <summary>
        /// A new container controller needs the mapping, circuit and data to be worked out again;
        /// each request helper skips steps that are already done.
        /// </summary>
        private void ProcessCompositeSessionContainerControllerSetWork()
        {
            this.RequestSetXAxisMappingInstance();
            this.RequestResolveCircuitName();
            this.RequestDataRefresh();
        }

        private void ProcessCompositeSessionControllerOffsetChangedWork()
        {
            this.UpdateOnDataChange(this.isLive);
        }

        /// <summary>
        /// Generates a circuit file from the lap under the current point; the checks run in order
        /// (circuit folder, folder creation, write access, session, panner not zoomed, speed
        /// parameter, lateral G parameter, mapping instance, lap not last and significant), and the
        /// first failure shows an error and stops.
        /// </summary>
        private void ProcessExecuteAutoGenerateCircuitWork()
        {
            var circuitPath = this.circuitConfigurationService.GetCircuitsPath();

            if (string.IsNullOrEmpty(circuitPath))
            {
                this.dialogProvider.ShowErrorMessageBox(Resources.InvalidCircuitLocationMessage, null, null, false);
                return;
            }

            // If the directory does not exist, attempt to create it.
            if (!this.fileSystemProvider.FolderExists(circuitPath))
            {
                // A failure to create the folder is reported with the exception message appended
                // on a new line, and generation stops.
                try
                {
                    this.fileSystemProvider.CreateFolder(circuitPath);
                }
                catch (Exception e)
                {
                    this.dialogProvider.ShowErrorMessageBox(Resources.CannotCreateCircuitFolderMessage + Environment.NewLine + e.Message, null, null, false);
                    return;
                }
            }

            // Check that we can write to the folder
            if (!this.fileSystemProvider.CanWriteToFolder(circuitPath))
            {
                this.dialogProvider.ShowErrorMessageBox(Resources.CannotAccessCircuitFolderMessage, null, null, false);
                return;
            }

            // Without a primary session the command ends silently, unlike the other checks.
            var session = this.compositeSessionContainerController?.PrimaryCompositeSession;

            if (session == null)
            {
                return;
            }

            // Generation is refused while the panner is zoomed or zoomed out.
            if (this.compositeSessionContainerController.PannerState() == PanningState.Zoomed || this.compositeSessionContainerController.PannerState() == PanningState.ZoomedOut)
            {
                this.dialogProvider.ShowErrorMessageBox(Resources.InvalidLapMessage, null, null,
                                                   false);
                return;
            }

            var carSpeedParameterName = this.circuitConfigurationService.GetCarSpeedParameter();
            var carSpeedParameter = session.GetParameterByIdentifier(carSpeedParameterName);
            if (carSpeedParameter == null)
            {
                this.dialogProvider.ShowErrorMessageBox("The configured speed parameter (" + carSpeedParameterName +
                                                   "), does not exist in this session.", null, null,
                                                   false);
                return;
            }

            var gLatParameterName = this.circuitConfigurationService.GetGLatParameter();
            var gLatParameter = session.GetParameterByIdentifier(gLatParameterName);
            if (gLatParameter == null)
            {
                this.dialogProvider.ShowErrorMessageBox("The configured lateral G parameter (" +
                                                   gLatParameterName + "), does not exist in this session.",
                                                   null, null, false);
                return;
            }

            if (this.model.XAxisMappingInstance == null)
            {
                this.dialogProvider.ShowErrorMessageBox(
                    "The configured X-Axis mapping parameter does not exist in this session. This can be configured from the Tools->Options->X Axis Mapping page.",
                    null, null, false);
                return;
            }

            // The selected lap is the one under the current point; the last lap of the session and
            // laps not marked significant are both rejected.
            var selectedLap = session.GetLapUnderCurrentPoint();
            var finalLap = session.Laps.Last();
            if (Equals(selectedLap, finalLap))
            {
                this.dialogProvider.ShowErrorMessageBox(Resources.LastLapGeneratorMessage, null, null, false);
                return;
            }

            if (!selectedLap.IsSignificantLap)
            {
                this.dialogProvider.ShowErrorMessageBox(Resources.NonSignificantLapMessage, null, null, false);
                return;
            }

            // Generation settings are read from the circuit configuration service at the time of
            // the command.
            var invertCircuit = this.circuitConfigurationService.GetInvertCircuit();
            var circuitGain = this.circuitConfigurationService.GetCircuitGain();
            var circuitOffset = this.circuitConfigurationService.GetCircuitOffset();
            var circuitShape = this.circuitConfigurationService.GetCircuitShape();
            var circuitRotation = this.circuitConfigurationService.GetCircuitRotation();
            try
            {
                // The generator returns the point list and the lap distance; an ArgumentException
                // from it is shown to the user instead of being propagated.
                var result = this.circuitGenerationService.GenerateCircuit(
                    session, selectedLap, carSpeedParameterName, gLatParameterName, carSpeedParameter.Units,
                    this.model.XAxisMappingInstance, this.pdaService, invertCircuit, circuitGain, circuitOffset,
                    circuitShape, circuitRotation, out var lapDistance);

                // The name is only chosen after generation succeeds, and ".cktx" is appended to
                // form the file name; saving is left to ProcessGenerateCircuitWork on the
                // dispatcher.
                var circuitLocation = this.GetCircuitLocationName(session);
                var newCircuitFileName = circuitLocation + ".cktx";
                this.workQueue.Enqueue(GenerateCircuitWorkId, circuitPath, circuitLocation, newCircuitFileName, lapDistance, result);
            }
            catch (System.ArgumentException e)
            {
                this.dialogProvider.ShowErrorMessageBox(e.Message, null, null, false);
            }
        }

        /// <summary>
        /// Moves the session point to where the user clicked: the click becomes a distance on the
        /// circuit, the mapping converts that distance into a time inside the lap under the current
        /// point, and the time is clamped into the lap before it is set.
        /// </summary>
        private void ProcessExecuteMoveToPointOnCircuitCommandWork(Point point)
        {
            if (this.model.XAxisMappingInstance == null)
            {
                return;
            }

            // In live mode, a press of the left button while zoomed or zoomed out pauses the
            // panner before the point is moved.
            if (this.isLive && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                if ((this.compositeSessionContainerController.PannerState() == PanningState.ZoomedOut) || (this.compositeSessionContainerController.PannerState() == PanningState.Zoomed))
                {
                    this.compositeSessionContainerController.PausePanner();
                }
            }

            var position = this.circuitDataProvider.GetCircuitPositionData(point);
            var lap = this.compositeSessionContainerController.PrimaryCompositeSession.GetLapUnderCurrentPoint();

            // The search starts one unit after the lap start and moves right until the mapped
            // value reaches the clicked distance.
            var newPointTime = this.model.XAxisMappingInstance.CalculateTimeFromValue(
                this.compositeSessionContainerController.PrimaryCompositeSession,
                lap.StartTime + PreviousSampleForwardTimeOffset, 
                PanningDirection.Right,
                position.Distance);

            // Clamped to just inside the lap; with a lap from 1000 to 5000, a result of 900
            // becomes 1001 and 6000 becomes 4999. When EndTime is null the upper comparison is
            // false and no upper clamp applies.
            if (newPointTime <= lap.StartTime)
            {
                newPointTime = lap.StartTime + PreviousSampleForwardTimeOffset;
            }

            if (newPointTime >= lap.EndTime)
            {
                newPointTime = (long)(lap.EndTime - 1);
            }

            this.compositeSessionContainerController.PrimaryCompositeSession.SetPoint(newPointTime);
        }

        /// <summary>
        /// The panner is restarted only when live and paused; in every other state the command does
        /// nothing.
        /// </summary>
        private void ProcessExecuteRestartPannerCommandWork()
        {
            if (this.isLive && (this.compositeSessionContainerController.PannerState() == PanningState.Paused))
            {
                this.compositeSessionContainerController.PlayPanner();
            }
        }

        /// <summary>
        /// Asks whether to load the generated circuit; only on Yes is a Circuit built from the
        /// points, with a new Id and the location name, saved to the circuits folder and added to
        /// the collection, and on No nothing is written.
        /// </summary>
        private void ProcessGenerateCircuitWork(string circuitPath, string circuitFileName, string newCircuitFileName, double lapDistance, IList<AutoGeneratePoint> result)
        {
            var res = this.dialogProvider.ShowYesNoMessageBox(
                "Circuit " + newCircuitFileName + " was created would you like to load it?");
            if (res == DialogResult.Yes)
            {
                var circuitFilePath = System.IO.Path.Combine(circuitPath, newCircuitFileName);
                var circuit = new ZenteRix.Plugins.Circuit.Common.Circuit
                {
                    DataPoints = result.Select(c =>
                                                   new Point(c.X,
                                                             c.Y)).ToList(),
                    Distance = lapDistance,
                    Id = Guid.NewGuid(),
                    Name = circuitFileName,
                };

                this.circuitService.Save(circuitFilePath, circuit);
                this.circuitService.AddCircuit(circuitFilePath, false);
            }
        }

        /// <summary>
        /// Only two workbook properties matter: a new circuit file reloads the circuit, and a new
        /// rotation angle re-rotates the current data.
        /// </summary>
        private void ProcessHandleWorkbookDisplayPropertyChangedWork(string propertyName)
        {
            if (propertyName == "CircuitFile")
            {
                this.ResetCircuitFile();
            }

            if (propertyName == "CircuitRotationAngle")
            {
                this.workQueue.Enqueue(RotateCircuitWorkId, this.model.CircuitData);
            }
        }

        /// <summary>
        /// Removes the colour overlay completely: the parameter text, the colour bar view model
        /// together with its handlers, and the circuit's colour map. It is used both as queued work
        /// and directly from disposal.
        /// </summary>
        private void ProcessHideColorMapWork()
        {
            this.model.ParameterValue = null;

            if (this.model.ColorBarControlViewModel != null)
            {
                this.model.ColorBarControlViewModel.Clear();
                this.model.ColorBarControlViewModel.ColorBarChanged -= this.HandleColorBarChanged;
                this.model.ColorBarControlViewModel.SegmentVisibilityChanged -= this.HandleSegmentVisibilityChanged;
                this.model.ColorBarControlViewModel = null;
            }

            if (this.model.CircuitViewModel != null)
            {
                this.model.CircuitViewModel.CircuitColorMap = null;
            }
        }

        /// <summary>
        /// The only queued writer of isLive; container changes also set it directly in
        /// ProcessOnCompositeSessionContainerChangedWork.
        /// </summary>
        private void ProcessIsLiveChangedWork(bool isLive)
        {
            this.isLive = isLive;
        }

        /// <summary>
        /// Forces everything to be recomputed: the cached lap and both flags are cleared, so the
        /// mapping and circuit are requested again before the lap and its samples are fetched.
        /// </summary>
        private void ProcessNotifyShouldRetrieveDataWork()
        {
            this.currentLap = null;
            this.xAxisMappingInstanceSet = false;
            this.RequestSetXAxisMappingInstance();
            this.circuitResolved = false;
            this.RequestResolveCircuitName();
            this.UpdateOnDataChange(this.isLive);
            this.RequestSampleDataForCurrentLap();
        }

        /// <summary>
        /// Handlers are moved from the old container to the new one before any other work, so
        /// events from the previous container stop arriving.
        /// </summary>
        private void ProcessOnCompositeSessionContainerChangedWork(ICompositeSessionContainerController compositeSessionContainerController)
        {
            this.UnsubscribeFromCompositeSessionContainerControllerEvents();

            this.compositeSessionContainerController = compositeSessionContainerController;
            this.isLive = compositeSessionContainerController?.PrimaryCompositeSession?.State == SessionState.Live;

            this.SubscribeToCompositeSessionContainerControllerEvents();

            // Only allow this to run when the composite session container actually is set, this is so during invalidation in the
            // workbook override effects, the parameters don't get repopulated.
            if (this.compositeSessionContainerController != null)
            {
                this.circuitResolved = false;
                this.xAxisMappingInstanceSet = false;
                this.RequestSetXAxisMappingInstance();
                this.RequestResolveCircuitName();
                this.RequestDataRefresh();
            }
            else
            {
                // Without a container, an auto circuit is replaced by the placeholder Auto data,
                // and the distance parameter and displayed value are cleared.
                if (this.model.IsAuto)
                {
                    this.workQueue.Enqueue(RotateCircuitWorkId, CircuitData.Auto);
                }

                this.ClearDistanceParameter();
                this.model.ParameterValue = null;
            }
        }

        /// <summary>
        /// Enabling or disabling a session can change which compare-mode parameters exist, so the
        /// mapping is rebuilt.
        /// </summary>
        private void ProcessOnCompositeSessionEnabledChangedWork()
        {
            this.xAxisMappingInstanceSet = false;
            this.RequestSetXAxisMappingInstance();
        }

        private void ProcessOnDataPointChangedWork()
        {
            this.UpdateOnDataChange(this.isLive);
        }

        /// <summary>
        /// The first pass after initialisation: draws the circuit, applies the stored refresh rate
        /// to the throttler, then resolves the circuit and builds the mapping.
        /// </summary>
        private void ProcessOnInitialisedWork()
        {
            this.RequestCircuitRedraw();
            this.workQueue.Enqueue(UpdateFrequencyHertzWorkId, this.model.AutoDataRefreshRateHz);
            this.RequestResolveCircuitName();
            this.RequestSetXAxisMappingInstance();
        }

        /// <summary>
        /// Background sets, such as the distance and location parameters, are excluded before any
        /// subscription, so they never drive the colouring.
        /// </summary>
        private void ProcessOnParameterAddedWork(IParameterController parameterController,
                                                 IParameterSetController parameterSetController)
        {
            // Don't add parameters that are defined as background parameters.
            if (parameterSetController.IsBackgroundParameter)
            {
                return;
            }

            // Subscription happens before the empty-identifier check, so empty controllers are
            // still marked selected and observed.
            this.SubscribeToParameterControllerEvents(parameterController);

            // Don't process empty parameters.
            if (string.IsNullOrEmpty(parameterController.Identifier))
            {
                return;
            }

            this.ProcessParameterController(parameterController);
        }

        /// <summary>
        /// Clearing the distance parameter is ignored here; any other cleared parameter loses its
        /// handlers and the colour overlay is hidden.
        /// </summary>
        private void ProcessOnParameterClearedWork(IParameterController parameterController)
        {
            if (parameterController.Identifier == this.distanceParameterSetController?.Identifier)
            {
                return;
            }

            this.UnsubscribeFromParameterControllerEvents(parameterController);
            this.RequestHideColorMap();
        }

        /// <summary>
        /// The distance parameter, or any parameter arriving before a distance set exists, leads to
        /// a mapping request; an available colouring parameter refreshes the colour bar while
        /// keeping its title, and reloads the current lap's samples.
        /// </summary>
        private void ProcessParameterController(IParameterController parameterController)
        {
            if (parameterController.Identifier == this.distanceParameterSetController?.Identifier ||
                this.distanceParameterSetController == null)
            {
                this.RequestSetXAxisMappingInstance();
                return;
            }

            if (parameterController.IsAvailable)
            {
                this.RequestColourBarUpdate(null);
                this.RequestSampleDataForCurrentLap();
            }
        }

        /// <summary>
        /// Sample changes from the distance parameter are skipped because they are handled through
        /// the refresh-completed event; others recolour the track.
        /// </summary>
        private void ProcessParameterControllerSampleDataResultChangedWork(string parameterControllerIdentifier)
        {
            if (parameterControllerIdentifier == this.distanceParameterSetController?.Identifier)
            {
                return;
            }

            this.workQueue.Enqueue(ColorMapUpdateWorkId);
        }

        /// <summary>
        /// Moves each car marker to the newest distance sample: for each available controller in
        /// the distance set, the locked sample result is read, its first value is used as the
        /// distance, and it is matched to the parameter view model with the same composite session
        /// key.
        /// </summary>
        private void ProcessParameterSetControllerRefreshCompletedWork()
        {
            if (this.model.CircuitData == null)
            {
                return;
            }

            // ToList takes a snapshot, so changes to the set's controllers during the loop do not
            // affect the enumeration.
            foreach (var availableParameterController in this.distanceParameterSetController.AvailableParameterControllers.ToList())
            {
                var sampleDataResult = availableParameterController.GetSampleDataResultLocked();

                if (sampleDataResult != null)
                {
                    try
                    {
                        // Empty results are skipped, but the finally block still unlocks them.
                        if (sampleDataResult.Result == null || sampleDataResult.Result.Data.Length == 0)
                        {
                            continue;
                        }

                        this.UpdateCarPosition(sampleDataResult.Result.Data[0],
                                               this.model.Parameters.FirstOrDefault(p => p.CompositeSessionController.Key == availableParameterController.CompositeSessionKey),
                                               availableParameterController.Point,
                                               this.isLive);
                    }
                    finally
                    {
                        sampleDataResult.Unlock();
                    }
                }
            }
        }

        /// <summary>
        /// Sets for the mapping parameter (or the default lap distance parameter before a mapping
        /// is known) and for the circuit location parameter are flagged as background, which keeps
        /// them out of every IsBackgroundParameter == false query used for colouring.
        /// </summary>
        private void ProcessParameterSetProviderParameterSetControllerAddedWork(
            IParameterSetController parameterSetController)
        {
            if (parameterSetController.Identifier == (this.xAxisMappingParameterName ?? DefaultLapDistanceParameterIdentifier) ||
                parameterSetController.Name == this.circuitConfigurationService.GetCircuitsLocationParameter())
            {
                parameterSetController.IsBackgroundParameter = true;
            }
        }

        /// <summary>
        /// Rotating null clears the shown circuit, and both flags are reset so the new primary
        /// session gets its own circuit and mapping.
        /// </summary>
        private void ProcessPrimarySessionChangedWork()
        {
            this.workQueue.Enqueue(RotateCircuitWorkId, (CircuitData)null);
            this.circuitResolved = false;
            this.xAxisMappingInstanceSet = false;
            this.RequestSetXAxisMappingInstance();
            this.RequestResolveCircuitName();
            this.RequestDataRefresh();
        }

        /// <summary>
        /// Rebuilds the circuit, sector and segment view models from the current circuit data, or
        /// clears them when there is no circuit file or no session, and then asks for fresh data
        /// and a colour bar matching the stored name.
        /// </summary>
        private void ProcessRedrawMapWork()
        {
            // A configured file with no loaded data is reloaded first; that reload arrives as
            // rotate work, which requests another redraw.
            if (!string.IsNullOrEmpty(this.model.CircuitFile) && this.model.CircuitData == null)
            {
                this.ResetCircuitFile();
            }

            // Ensure that we have a valid circuit file to process.
            if (!string.IsNullOrEmpty(this.model.CircuitData?.File) && this.HasCompositeSessions())
            {
                this.circuitDataProvider = new CircuitDataProvider(this.model.CircuitData.Circuit);
                this.model.Size = this.circuitDataProvider.Size;
                this.model.CircuitViewModel = new CircuitViewModel(this.model.CircuitData.Circuit);
                this.model.SectorsViewModel = new SectorsViewModel(this.circuitDataProvider, false);
                this.model.SegmentsViewModel = new SegmentsViewModel(this.circuitDataProvider, false);
                // Newly created sector and segment view models take the stored visibility flags.
                this.ProcessSetSectorsAndSegmentsVisibilityWork();
                this.model.DistanceVisible = true;
            }
            else
            {
                this.model.CircuitViewModel = null;
                this.model.SectorsViewModel = null;
                this.model.SegmentsViewModel = null;
                this.model.ColorBarControlViewModel = null;
                this.model.DistanceVisible = false;
            }

            this.RequestDataRefresh();
            this.RequestColourBarUpdate(this.model.SelectedColorBarName);
        }

        /// <summary>
        /// Requests a one-unit sample window of the distance parameter ending at point; because
        /// RequestDataRefresh adds one, a session point of 5000 is enqueued as 5001 and gives Start
        /// 5000 and End 5001.
        /// </summary>
        private void ProcessRefreshDataWork(long point)
        {
            this.distanceParameterSetController.Start = (point - PreviousSampleForwardTimeOffset);
            this.distanceParameterSetController.End = point;

            // Request the data from the parameter controller
            this.distanceParameterSetController.RefreshSampleDataAsync(
                this.compositeSessionContainerController.Key,
                this.isLive,
                DataRequestFlags.FillGaps,
                Guid.NewGuid());
        }

        /// <summary>
        /// Decides which circuit to show. Outside auto mode the global or configured file is
        /// loaded; in auto mode the circuit is looked up from the primary session and then from the
        /// session summary, and failure shows an error for the two location-related reasons.
        /// </summary>
        private void ProcessResolveCircuitNameWork()
        {
            if (this.compositeSessionContainerController == null)
            {
                return;
            }

            // Outside auto mode, resolution is marked done without any lookup.
            if (!this.IsConfiguredForAutoCircuitResolution())
            {
                this.circuitResolved = true;
                if (this.model.UseGlobalCircuitDefinition)
                {
                    this.ResetCircuitFile(this.circuitInformationProvider.GetCircuitPathByDisplayName(this.circuitInformationProvider.GlobalCircuitDefinition));
                }
                else
                {
                    this.ResetCircuitFile();
                }
                this.SetXAxisError(null);
                this.RequestCircuitRedraw();
                return;
            }

            // Car markers are cleared before lookup so that stale positions are not drawn on a
            // different circuit.
            foreach (var parameterViewModel in this.model.Parameters)
            {
                parameterViewModel.Position = null;
            }
            string displayName;
            if (this.model.UseGlobalCircuitDefinition)
            {
                displayName = CircuitInformationProvider.GlobalCircuitResolutionMode;
            }
            else if (this.IsConfiguredForAutoCircuitResolution())
            {
                displayName = CircuitData.Auto.Name;
            }
            else
            {
                displayName = this.model.CircuitData?.DisplayName ?? CircuitData.Auto.Name;
            }

            CircuitData circuit = null;
            IList<CircuitResolutionErrors> circuitResolutionErrors = new List<CircuitResolutionErrors>();

            // The session summary is tried only when lookup by composite session fails; both add
            // their reasons to the same error list.
            if (!this.circuitInformationProvider.TryGetCircuitForCompositeSession(this.compositeSessionContainerController.PrimaryCompositeSession, displayName, out circuit, ref circuitResolutionErrors) &&
                !this.circuitInformationProvider.TryGetCircuitForSessionSummary(this.compositeSessionContainerController.PrimaryCompositeSession, out circuit, ref circuitResolutionErrors))
            {
                // Only the first error is inspected; for errors other than the two handled here
                // the method returns and leaves the display and circuitResolved unchanged, so
                // resolution is attempted again on the next request.
                if (circuitResolutionErrors.Any())
                {
                    var response = circuitResolutionErrors.First();

                    switch (response)
                    {
                        case CircuitResolutionErrors.NoMatchingSessionCircuits:
                        case CircuitResolutionErrors.NoSessionLocationParameter:
                            // Both location errors name the configured location parameter, show a
                            // message, hide the colour map and distance, and clear the circuit.
                            this.SetXAxisError(circuitResolutionErrors.First() == CircuitResolutionErrors.NoSessionLocationParameter
                                                    ? string.Format(Resources.NoCircuitLocationParameterAvailable, this.circuitConfigurationService.GetCircuitsLocationParameter())
                                                    : string.Format(Resources.NoCircuitMatchesLocationParameter, this.circuitConfigurationService.GetCircuitsLocationParameter()));
                            this.RequestHideColorMap();
                            this.model.DistanceVisible = false;
                            this.workQueue.Enqueue(RotateCircuitWorkId, (CircuitData)null);
                            break;
                    }
                }

                return;
            }

            this.SetXAxisError(null);
            this.circuitResolved = true;
            // The resolved circuit is cloned before it is rotated and stored in the model.
            this.workQueue.Enqueue(RotateCircuitWorkId, circuit.Clone() as CircuitData);
            this.RequestCircuitRedraw();
        }

        /// <summary>
        /// Stores the given data, which may be null to clear the circuit, rotates it by the stored
        /// angle and asks for a redraw; callers that take data from a shared source pass Clone()
        /// results.
        /// </summary>
        private void ProcessRotateCircuitWork(CircuitData data)
        {
            this.model.CircuitData = data;
            this.model.CircuitData?.Circuit.RotateCircuit(this.model.CircuitRotationAngle);
            this.RequestCircuitRedraw();
        }

        private void ProcessSegmentVisibilityChangedWork()
        {
            this.ApplyColorMapToCircuit();
        }

        /// <summary>
        /// Reacts to an edit in the circuit collection only when both the shown circuit and the
        /// changed circuit have ids.
        /// </summary>
        private void ProcessSelectedCircuitChangedWork(Guid? circuitId, string circuitFile)
        {
            if (this.model.CircuitData?.Circuit?.Id == null || circuitId == null)
            {
                return;
            }

            // If the displayed circuit has been renamed, reset the model with the updated name.
            if (this.model.CircuitData.File == circuitFile)
            {
                this.ResetCircuitFile(circuitFile);
            }
            // If the old selected circuit has been updated, one of the properties must have changed so update the model.
            else if (this.model.CircuitData.Circuit.Id == circuitId)
            {
                this.ProcessSetCircuitFileWork(circuitFile);
            }
        }

        /// <summary>
        /// Only the selected container reacts; the loaded session's offset changes are observed
        /// from here on and detached in the unload handler.
        /// </summary>
        private void ProcessSessionServiceCompositeSessionLoadedWork(
            CompositeSessionContainerIdentifier identifier,
            ICompositeSessionController compositeSessionController)
        {
            if (!this.IsCurrentlySelectedContainerInstance(identifier))
            {
                return;
            }

            this.xAxisMappingInstanceSet = false;
            this.RequestSetXAxisMappingInstance();
            this.RequestResolveCircuitName();

            compositeSessionController.OffsetChanged += this.HandleCompositeSessionControllerOffsetChanged;
        }

        /// <summary>
        /// The mapping is rebuilt only when the parameter view models no longer match the enabled
        /// sessions; otherwise the request only refreshes data.
        /// </summary>
        private void ProcessSessionServiceCompositeSessionParametersChangedWork(
            CompositeSessionContainerIdentifier identifier)
        {
            if (!this.IsCurrentlySelectedContainerInstance(identifier))
            {
                return;
            }

            if (!this.ParameterViewModelSyncedWithSession())
            {
                this.xAxisMappingInstanceSet = false;
            }

            this.RequestSetXAxisMappingInstance();
            this.RequestResolveCircuitName();
        }

        /// <summary>
        /// Tears down everything tied to the unloaded session and rebuilds the mapping for whatever
        /// remains; a session no longer present in the container is ignored, and its offset handler
        /// is then left attached.
        /// </summary>
        private void ProcessSessionServiceCompositeSessionUnloadedWork(
            CompositeSessionKey compositeSessionKey, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            if (!this.IsCurrentlySelectedContainerInstance(compositeSessionContainerIdentifier))
            {
                return;
            }

            var compositeSession = this.compositeSessionContainerController?.CompositeSessions
                                       .FirstOrDefault(s => s.Key == compositeSessionKey);

            if (compositeSession == null)
            {
                return;
            }

            // This will ensure that the remaining parameters and the distance parameter is removed from the
            // workbook.
            this.RemoveAndDisposeParameters(compositeSession.Key);

            // If this is the last session to be unloaded and we are no longer in compare mode, ensure that
            // the parameter is cleared.
            if (this.distanceParameterSetController != null
                && !this.distanceParameterSetController.IsAtLeastOneParameterAvailable)
            {
                this.distanceParameterSetController = null;
            }

            compositeSession.OffsetChanged -= this.HandleCompositeSessionControllerOffsetChanged;

            // Require x axis instance to be re-set.
            this.xAxisMappingInstanceSet = false;
            this.RequestSetXAxisMappingInstance();
            this.ResetCircuitFile();
        }

        /// <summary>
        /// Runs on the dispatcher; a colour map arriving after the circuit view was removed is
        /// dropped.
        /// </summary>
        private void ProcessSetCircuitColorMapWork(List<OffsetColor> colorMap)
        {
            if (this.model.CircuitViewModel != null)
            {
                this.model.CircuitViewModel.CircuitColorMap = colorMap;
            }
        }

        /// <summary>
        /// The data is cloned before rotation, for the reason given in ResetCircuitFile.
        /// </summary>
        private void ProcessSetCircuitDataWork(CircuitData data)
        {
            this.workQueue.Enqueue(RotateCircuitWorkId, data.Clone() as CircuitData);
        }

        /// <summary>
        /// The provider cache is cleared so that a following auto resolution does not reuse a stale
        /// result.
        /// </summary>
        private void ProcessSetCircuitFileWork(string fileName)
        {
            this.model.CircuitFile = fileName;
            this.circuitInformationProvider.ClearCache();
            this.ResetCircuitFile(fileName);
        }

        /// <summary>
        /// The new angle is stored before the current data is re-rotated through the same path as
        /// other loads.
        /// </summary>
        private void ProcessSetCircuitRotationAngleWork(double value)
        {
            this.model.CircuitRotationAngle = value;
            this.workQueue.Enqueue(RotateCircuitWorkId, this.model.CircuitData);
        }

        private void ProcessSetCircuitViewModelWork(CircuitViewModel value)
        {
            this.model.CircuitViewModel = value;
        }

        private void ProcessSetColorBarControlViewModelWork(IColorBarControlViewModel value)
        {
            this.model.ColorBarControlViewModel = value;
        }

        private void ProcessSetCurrentPointWork(string localDistanceValue, string localParameterValue)
        {
            this.model.DistanceValue = localDistanceValue;
            this.model.ParameterValue = localParameterValue;
        }

        private void ProcessSetIsAutoWork(bool value)
        {
            this.model.IsAuto = value;
        }

        /// <summary>
        /// Re-applies the stored sector and segment visibility to whichever view models exist.
        /// </summary>
        private void ProcessSetSectorsAndSegmentsVisibilityWork()
        {
            if (this.model.SectorsViewModel != null)
            {
                this.model.SectorsViewModel.IsVisible = this.model.SectorsVisible;
            }

            if (this.model.SegmentsViewModel != null)
            {
                this.model.SegmentsViewModel.IsVisible = this.model.SegmentsVisible;
            }
        }

        /// <summary>
        /// The flag is stored in the model so that view models created by later redraws pick it up.
        /// </summary>
        private void ProcessSetSectorsVisibilityWork(bool value)
        {
            this.model.SectorsVisible = value;
            if (this.model.SectorsViewModel != null)
            {
                this.model.SectorsViewModel.IsVisible = value;
            }
        }

        private void ProcessSetSectorViewModelWork(SectorsViewModel value)
        {
            this.model.SectorsViewModel = value;
        }

        private void ProcessSetSegmentsViewModelWork(SegmentsViewModel value)
        {
            this.model.SegmentsViewModel = value;
        }

        private void ProcessSetSegmentsVisibilityWork(bool value)
        {
            this.model.SegmentsVisible = value;
            if (this.model.SegmentsViewModel != null)
            {
                this.model.SegmentsViewModel.IsVisible = value;
            }
        }

        private void ProcessSetSelectedColorBarNameWork(string value)
        {
            this.model.SelectedColorBarName = value;
        }

        /// <summary>
        /// Changes the interval of the throttler on the RefreshData processor, so the rate setting
        /// controls how often distance samples are requested.
        /// </summary>
        private void ProcessSetUpdateFrequencyHertzWork(DisplayPropertyOptions.AutoDataRefreshRatesHz value)
        {
            this.model.AutoDataRefreshRateHz = value;
            this.workThrottler.UpdateInterval = value.ConvertToTimeSpan();
        }

        /// <summary>
        /// Switches between the global circuit definition and the local file. In global mode, auto
        /// is derived from whether the global definition is the Auto entry, which also clears the
        /// local file name, and resolution is forced.
        /// </summary>
        private void ProcessSetUseGlobalCircuitDefinitionWork(bool value)
        {
            this.model.UseGlobalCircuitDefinition = value;
            this.circuitInformationProvider.ClearCache();
            if (this.model.UseGlobalCircuitDefinition)
            {
                this.model.IsAuto = this.circuitInformationProvider.GlobalCircuitDefinition == CircuitData.Auto.Name;
                if (this.model.IsAuto)
                {
                    this.model.CircuitFile = string.Empty;
                }
                this.circuitResolved = false;
                this.RequestResolveCircuitName();
            }
            else
            {
                this.ResetCircuitFile();
            }
        }

        private void ProcessSetXAxisMappingInstanceErrorVisibleWork(bool value)
        {
            this.model.XAxisMappingInstanceErrorVisible = value;
        }

        private void ProcessSetXAxisMappingInstanceWork(IXAxisMappingInstance value)
        {
            this.model.XAxisMappingInstance = value;
        }

        /// <summary>
        /// Builds the distance parameter from the workbook's X-axis mapping: it checks the mapping
        /// name, the mapping and its parameter, creates parameter view models, sets up the distance
        /// set and mapping instance, and only then marks the mapping as set.
        /// </summary>
        private void ProcessSetXAxisMappingInstanceWork()
        {
            var session = this.compositeSessionContainerController?.PrimaryCompositeSession;

            // Each missing prerequisite clears the distance parameter; the missing-mapping cases
            // also show the "no mapping selected" error.
            if (session == null)
            {
                this.ClearDistanceParameter();
                return;
            }

            if (string.IsNullOrEmpty(this.circuitService.WorkbookXAxisMappingName))
            {
                this.ClearDistanceParameter();
                this.SetXAxisError(Resources.NoXAxisMappingSelected);
                return;
            }

            var xAxisMapping =
                this.xAxisMappingsController.XAxisMappings.FirstOrDefault(
                    mapping => mapping.Name == this.circuitService.WorkbookXAxisMappingName);

            if (xAxisMapping == null)
            {
                this.ClearDistanceParameter();
                this.SetXAxisError(Resources.NoXAxisMappingSelected);
                return;
            }

            // Only the first input of the mapping is used as the distance parameter.
            this.xAxisMappingParameterName = xAxisMapping.ParameterInputs[0].ParameterIdentifier;

            // An empty parameter name returns without clearing anything or showing an error.
            if (string.IsNullOrEmpty(this.xAxisMappingParameterName))
            {
                return;
            }

            // A session whose parameter list is null only hides the colour map, keeping the
            // current distance parameter.
            if (session.Parameters == null)
            {
                this.RequestHideColorMap();
                return;
            }

            var parameter = session.GetParameterByIdentifier(this.xAxisMappingParameterName);

            if (parameter == null)
            {
                this.ClearDistanceParameter();
                var message = string.Format(Resources.NoXAxisMappingParameterAvailable, this.xAxisMappingParameterName);
                this.SetXAxisError(message);
                return;
            }

            // A new list is built each time; RefreshParameters copies it to the model when this
            // work item ends.
            this.parameterViewModels = new List<ParameterViewModel>();

            // Now setup the parameter
            if (!this.compositeSessionContainerController.InCompareMode)
            {
                var parameterViewModel = this.CreateParameterViewModel(parameter);

                this.parameterViewModels.Add(parameterViewModel);
            }
            else
            {
                foreach (var compositeSession in this.compositeSessionContainerController.CompositeSessions)
                {
                    var compareParameter = compositeSession.GetParameterByIdentifier(this.xAxisMappingParameterName);
                    if (compareParameter != null)
                    {
                        var parameterViewModel = this.CreateParameterViewModel(compareParameter);
                        parameterViewModel.SetCompositeSessionController(this.compositeSessionContainerController, compositeSession);

                        this.parameterViewModels.Add(parameterViewModel);
                    }
                }
            }

            this.AddOrUpdateDistanceParameterSet(parameter);

            this.model.XAxisMappingInstance =
                this.xAxisMappingsController.GetXAxisMappingInstanceFor(xAxisMapping,
                                                                        this.compositeSessionContainerController);
            // The redraw and refresh are requested before the flag is set, and the error banner is
            // hidden only on success.
            this.RequestCircuitRedraw();
            this.RequestDataRefresh();
            this.xAxisMappingInstanceSet = true;
            this.model.XAxisMappingInstanceErrorVisible = false;
        }

        private void ProcessUpdateCircuitDataWork(CircuitData data)
        {
            this.workQueue.Enqueue(RotateCircuitWorkId, data);
        }

        /// <summary>
        /// Rebuilds the colour bar for the title, derives boundary values for the parameter from
        /// it, and queues the step that recolours the track; without a colour bar view model the
        /// colour map becomes null and colouring is later discarded.
        /// </summary>
        private void ProcessUpdateColorBarWork(IParameterController parameterController, string title)
        {
            this.InitialiseColorBar(title);
            this.colourMap = this.model.ColorBarControlViewModel?.CreateColorMap(parameterController);
            this.workQueue.Enqueue(ColorMapUpdateWorkId);
        }

        /// <summary>
        /// Recomputes the run-length offset map from the parameter's samples and then converts it
        /// into colours.
        /// </summary>
        private void ProcessUpdateMapColoringWork(IParameterController parameterController)
        {
            this.UpdateCircuitIndexMap(parameterController, this.colourMap, this.isLive);
            this.ApplyColorMapToCircuit();
        }

        private void ProcessWorkbookXAxisMappingChangedWork()
        {
            this.xAxisMappingInstanceSet = false;
            this.RequestSetXAxisMappingInstance();
        }

        /// <summary>
        /// Takes a snapshot with ToList because removal from model.Parameters happens later on the
        /// dispatcher; each view model is disposed immediately and removed afterwards.
        /// </summary>
        private void RemoveAndDisposeParameters(CompositeSessionKey compositeSessionKey)
        {
            foreach (var p in this.model.Parameters.Where(x => x.CompositeSessionController.Key == compositeSessionKey).ToList())
            {
                p.Dispose();
                this.workQueue.Enqueue(RemoveParameterWorkId, p);
            }
        }

        /// <summary>
        /// Without composite sessions there is nothing to draw, so no redraw is queued.
        /// </summary>
        private void RequestCircuitRedraw()
        {
            if (!this.HasCompositeSessions())
            {
                return;
            }

            this.workQueue.Enqueue(RedrawMapWorkId);
        }

        /// <summary>
        /// Ensures a colour bar exists, synchronously, and queues its rebuild for the first
        /// available foreground parameter; a null title keeps the current colour bar title, and
        /// without sessions or a foreground controller nothing happens.
        /// </summary>
        private void RequestColourBarUpdate(string title)
        {
            if (!this.HasCompositeSessions())
            {
                return;
            }

            var parameterController = this.parameterSetProvider.ParameterSetControllers.Where(psc => psc.IsBackgroundParameter == false).SelectMany(p => p.AvailableParameterControllers).FirstOrDefault();

            if (parameterController == null)
            {
                return;
            }

            this.model.IsLive = this.compositeSessionContainerController.PrimaryCompositeSession?.State == SessionState.Live;
            this.ShowColorBar();
            var newTitle = title ?? this.model.ColorBarControlViewModel?.ColorBarViewModel?.Title;
            this.workQueue.Enqueue(UpdateColorBarWorkId, parameterController, newTitle);
        }

        /// <summary>
        /// Queues a distance sample request only when the session, mapping instance, circuit data
        /// and distance set all exist; the point is advanced by one so the one-unit window in
        /// ProcessRefreshDataWork ends just after the session point.
        /// </summary>
        private void RequestDataRefresh()
        {
            if (this.ShouldDisplayProcessingExecute(this.compositeSessionContainerController) &&
                this.distanceParameterSetController != null)
            {
                var point = this.compositeSessionContainerController.PrimaryCompositeSession.Point;
                point++;
                // Lock the session container controller and request a sample of the data
                this.workQueue.Enqueue(RefreshDataWorkId, point);
            }
        }

        private void RequestHideColorMap()
        {
            this.workQueue.Enqueue(HideColorMapWorkId);
        }

        /// <summary>
        /// Once the circuit is resolved, further requests only redraw; the null-conditional enqueue
        /// allows calls before Initialise has set the queue.
        /// </summary>
        private void RequestResolveCircuitName()
        {
            if (this.circuitResolved)
            {
                this.RequestCircuitRedraw();

                return;
            }

            this.workQueue?.Enqueue(ResolveCircuitNameWorkId);
        }

        /// <summary>
        /// Loads the colouring parameter's samples for the whole current lap and then refreshes the
        /// distance; the lap is cached in currentLap until a data change or a
        /// NotifyShouldRetrieveData clears it.
        /// </summary>
        private void RequestSampleDataForCurrentLap(long? endTimeStamp = null)
        {
            if (this.distanceParameterSetController == null)
            {
                return;
            }

            var parameterController = this.parameterSetProvider.ParameterSetControllers
                .Where(psc => psc.IsBackgroundParameter == false).SelectMany(p => p.AvailableParameterControllers)
                .FirstOrDefault();

            // With no foreground parameter there is nothing to colour, but the car position is
            // still refreshed.
            if (parameterController == null)
            {
                this.RequestDataRefresh();
                return;
            }

            if (this.currentLap == null)
            {
                this.currentLap =
                    this.compositeSessionContainerController.PrimaryCompositeSession?.GetLapUnderCurrentPoint();

                if (this.currentLap == null)
                {
                    return;
                }
            }

            if (this.compositeSessionContainerController?.PrimaryCompositeSession == null)
            {
                return;
            }

            // The end is the frozen timestamp when one is given, else the lap end, else the
            // session end for a lap that has not finished yet.
            parameterController.Start = this.currentLap.StartTime;
            parameterController.End = endTimeStamp ?? this.currentLap.EndTime ??
                                      this.compositeSessionContainerController.PrimaryCompositeSession.EndTime;
            parameterController.RefreshSampleData();
            this.RequestDataRefresh();
        }

        /// <summary>
        /// When the mapping is already built, only the data is refreshed instead of enqueuing
        /// another rebuild.
        /// </summary>
        private void RequestSetXAxisMappingInstance()
        {
            if (this.xAxisMappingInstanceSet)
            {
                this.RequestDataRefresh();
                return;
            }
            this.workQueue?.Enqueue(SetXAxisMappingWorkId);
        }

        /// <summary>
        /// Reloads the circuit for the given file or the stored one; an unknown file falls back to
        /// CircuitData.Auto, which sets IsAuto. Nothing happens while the circuit service reports
        /// busy.
        /// </summary>
        private void ResetCircuitFile(string file = null)
        {
            var fileName = file ?? this.model.CircuitFile;

            if (this.circuitService != null && this.circuitService.IsBusy)
            {
                return;
            }

            // Get full circuit object from file name
            var circuit = this.circuitService?.GetCircuitByFile(fileName) ?? CircuitData.Auto;

            // Handle cases where circuit is not found
            var newIsAuto = circuit?.IsAuto ?? false;
            this.model.IsAuto = newIsAuto;

            // Ensure that the circuit file being reset is a clone so that the rotation angle doesn't modify it!
            this.workQueue.Enqueue(RotateCircuitWorkId, circuit?.Clone() as CircuitData);

            // An auto circuit starts resolution only while no mapping error is shown; a fixed
            // circuit resets the provider and clears the error.
            if (newIsAuto)
            {
                if (!this.model.XAxisMappingInstanceErrorVisible)
                {
                    this.circuitResolved = false;
                    this.RequestResolveCircuitName();
                }
            }
            else
            {
                this.circuitInformationProvider.Reset();
                this.SetXAxisError(null);
            }
        }

        /// <summary>
        /// A null message hides the error banner; any other message, empty included, shows it.
        /// </summary>
        private void SetXAxisError(string message)
        {
            this.model.XAxisMappingInstanceErrorText = message;
            this.model.XAxisMappingInstanceErrorVisible = message != null;
        }

        /// <summary>
        /// True only when a primary session, a mapping instance and circuit data all exist; every
        /// data request and colouring step checks this first.
        /// </summary>
        private bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return compositeSessionContainerController?.PrimaryCompositeSession != null &&
                   this.model?.XAxisMappingInstance != null && this.model?.CircuitData != null;
        }

        /// <summary>
        /// The colour bar view model is created and subscribed to once, and then re-initialised
        /// from the stored colour bar name on every call.
        /// </summary>
        private void ShowColorBar()
        {
            if (this.model.ColorBarControlViewModel == null)
            {
                this.model.ColorBarControlViewModel = new ColorBarControlViewModel(this.dialogProvider, this.colorBarProvider, this.dispatcherSchedulerProvider);
                this.model.ColorBarControlViewModel.ColorBarChanged += this.HandleColorBarChanged;
                this.model.ColorBarControlViewModel.SegmentVisibilityChanged += this.HandleSegmentVisibilityChanged;
            }

            this.InitialiseColorBar(this.model.SelectedColorBarName);
        }

        /// <summary>
        /// Paired with the unsubscribe method below; both do nothing without a container.
        /// </summary>
        private void SubscribeToCompositeSessionContainerControllerEvents()
        {
            if (this.compositeSessionContainerController != null)
            {
                this.compositeSessionContainerController.PrimaryCompositeSessionStateChanged
                    += this.HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged;
                this.compositeSessionContainerController.PrimaryCompositeSessionChanged
                    += this.HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
                this.compositeSessionContainerController.CompositeSessionRemoved
                    += this.HandleCompositeSessionContainerControllerCompositeSessionRemoved;
            }
        }

        /// <summary>
        /// Marks the controller selected and gives it the mapping instance that is current at
        /// subscription time; a later mapping change is not pushed to controllers that are already
        /// subscribed.
        /// </summary>
        private void SubscribeToParameterControllerEvents(IParameterController parameterController)
        {
            parameterController.IsSelected = true;
            parameterController.AxisMappingInstance = this.model.XAxisMappingInstance;
            parameterController.DisplayMaximumChanged += this.HandleParameterControllerDisplayMaximumChanged;
            parameterController.DisplayMinimumChanged += this.HandleParameterControllerDisplayMinimumChanged;
            parameterController.FormatStringChanged += this.HandleParameterControllerFormatStringChanged;
            parameterController.SampleDataResultChanged += this.HandleParameterControllerSampleDataResultChanged;
            parameterController.ShowUnitsChanged += this.HandleParameterControllerShowUnitsChanged;
            parameterController.IsAvailableChanged += this.HandleParameterControllerIsAvailableChanged;
        }

        private void UnsubscribeFromCompositeSessionContainerControllerEvents()
        {
            if (this.compositeSessionContainerController != null)
            {
                this.compositeSessionContainerController.PrimaryCompositeSessionStateChanged
                    -= this.HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged;
                this.compositeSessionContainerController.PrimaryCompositeSessionChanged
                    -= this.HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
                this.compositeSessionContainerController.CompositeSessionRemoved
                    -= this.HandleCompositeSessionContainerControllerCompositeSessionRemoved;
            }
        }

        /// <summary>
        /// In global mode auto depends on the global definition name, otherwise on the model's
        /// IsAuto flag.
        /// </summary>
        internal bool IsConfiguredForAutoCircuitResolution()
        {
            if (this.model.UseGlobalCircuitDefinition)
            {
                return this.circuitInformationProvider.GlobalCircuitDefinition == CircuitData.Auto.Name;
            }

            return this.model.IsAuto;
        }

        /// <summary>
        /// Called as the end action of the mapping work; before the first successful mapping build
        /// there is no list and the model is left untouched.
        /// </summary>
        internal void RefreshParameters()
        {
            if (this.parameterViewModels == null)
            {
                return;
            }

            this.model.Parameters.ClearAndAddRange(this.parameterViewModels);
        }

        /// <summary>
        /// Detaches the two colour bar handlers without clearing or replacing the view model.
        /// </summary>
        internal void UnsubscribeFromColorBarControlViewModelEvents()
        {
            if (this.model?.ColorBarControlViewModel != null)
            {
                this.model.ColorBarControlViewModel.ColorBarChanged -= this.HandleColorBarChanged;
                this.model.ColorBarControlViewModel.SegmentVisibilityChanged -= this.HandleSegmentVisibilityChanged;
            }
        }

        /// <summary>
        /// Removes the same six handlers that SubscribeToParameterControllerEvents adds; IsSelected
        /// and AxisMappingInstance are left as they were.
        /// </summary>
        private void UnsubscribeFromParameterControllerEvents(IParameterController parameterController)
        {
            parameterController.DisplayMaximumChanged -= this.HandleParameterControllerDisplayMaximumChanged;
            parameterController.DisplayMinimumChanged -= this.HandleParameterControllerDisplayMinimumChanged;
            parameterController.FormatStringChanged -= this.HandleParameterControllerFormatStringChanged;
            parameterController.SampleDataResultChanged -= this.HandleParameterControllerSampleDataResultChanged;
            parameterController.ShowUnitsChanged -= this.HandleParameterControllerShowUnitsChanged;
            parameterController.IsAvailableChanged -= this.HandleParameterControllerIsAvailableChanged;
        }

        /// <summary>
        /// Places a car marker from a distance sample, clamped to the circuit; for a 5000 m
        /// circuit, -3 becomes 0 and 5200 becomes 5000. Only the primary session's marker also
        /// updates the live snapshot and the readout.
        /// </summary>
        private void UpdateCarPosition(
            double distance, ParameterViewModel parameterViewModel, long point, bool isLive)
        {
            try
            {
                if (parameterViewModel == null)
                {
                    return;
                }

                // NaN and infinite distances leave the marker where it was.
                if (!double.IsNaN(distance) && !double.IsInfinity(distance))
                {
                    if (distance < 0)
                    {
                        distance = 0;
                    }
                    else if (distance > this.model.CircuitData.Circuit.Distance)
                    {
                        // Handle the case where the distance is outside the bounds and restrict to the
                        // length of the distance.
                        distance = this.model.CircuitData.Circuit.Distance;
                    }

                    var circuitPositionData = this.circuitDataProvider.GetCircuitPositionData(distance);

                    parameterViewModel.Position = circuitPositionData.EndPoint;

                    if (parameterViewModel.CompositeSessionController.IsPrimary)
                    {
                        // This is to read the last location if the instance is live and the panner is not paused, so we need the distance and time of the primary composite session.
                        if (isLive && this.compositeSessionContainerController.PannerState() != PanningState.Paused)
                        {
                            this.pausedCarPosition = distance / this.model.CircuitData.Circuit.Distance;
                            this.pausedCarTimestamp = point;
                            this.pausedLap = this.currentLap;
                        }

                        this.UpdatePrimaryParameterOutput(point, distance, isLive);
                    }
                }
            }
            catch (OverflowException e)
            {
                this.logger.Trace(e.Message, e);
            }
        }

        /// <summary>
        /// Turns the parameter samples into a run-length list of (lap fraction, colour section)
        /// entries, adding an entry only where the section changes. The sample result is unlocked
        /// on every exit path.
        /// </summary>
        private void UpdateCircuitIndexMap(IParameterController parameterController, double[] lookupMap, bool isLive)
        {
            var result = parameterController.GetSampleDataResultLocked();

            if (result == null || lookupMap == null)
            {
                result?.Unlock();
                return;
            }

            if (this.model.XAxisMappingInstance == null)
            {
                result.Unlock();
                return;
            }

            var circuitDistance = this.model.CircuitData.Circuit.Distance;

            var previousIndex = -1;
            var offsetIndexList = new List<OffsetIndex>();

            // Append the maximum parameter value to the lookup.
            var sectionBoundaries = new double[lookupMap.Length + 1];
            for (var i = 0; i < lookupMap.Length; i++)
            {
                sectionBoundaries[i] = lookupMap[i];
            }

            sectionBoundaries[lookupMap.Length] = parameterController.DisplayMaximum;

            var boundariesMaxIndex = sectionBoundaries.GetUpperBound(0);
            try
            {
                var data = result.Result.Data;
                var status = result.Result.DataStatus;
                var timestamps = result.Result.Timestamps;
                var sampleCount = result.Result.Data.Length;
                var validSampleCount = 0;
                // Only samples with status Sample and a non-NaN value count, and validSampleCount
                // counts just those.
                for (var i = 0; i < sampleCount; i++)
                {
                    // Only process valid data.
                    if (status[i] != DataStatusType.Sample)
                    {
                        continue;
                    }

                    var value = data[i];

                    // Skip missing values (NaN).
                    if (double.IsNaN(value))
                    {
                        continue;
                    }
                    
                    validSampleCount++;
                    // Find the colour section that the value lies within.
                    var index = Array.BinarySearch(sectionBoundaries, value);

                    if (index < 0)
                    {
                        // Find the correct boundary region using the insertion point returned by the search.
                        index = ~index;

                        // Handle the case where the value is outside the boundaries (i.e. greater than the maximum).
                        if (index > boundariesMaxIndex)
                        {
                            // Signal that the lap can be drawn without colour sections.
                            index = -1;
                        }
                        else
                        {
                            // Otherwise subtract one for the index inside the known boundary range
                            index--;
                        }
                    }

                    // Because previousIndex starts at -1, a first valid sample with section -1
                    // adds no entry.
                    if (index != previousIndex)
                    {
                        // Map the index to a separate lookup value so we don't need to refresh the circuit
                        // when segment visibility changes, we just need to re-evaluate the color mapping.

                        // Locate the view position that matches the point, so we can move the segment line
                        // indicator.
                        var time = timestamps[i];
                        var offset = this.model.XAxisMappingInstance.GetValueIntoLapOf(this.compositeSessionContainerController.PrimaryCompositeSession, time);
                        // Offsets beyond the circuit length are mapped to 0.0 rather than past the
                        // end of the track.
                        var lapUnderPointOffset = offset <= circuitDistance ? offset / circuitDistance : 0.0;

                        // Ensure that the first segment always contains an offset of 0 so it doesn't get hidden whilst panning.
                        if (validSampleCount == 1 && lapUnderPointOffset > 0.0)
                        {
                            if (isLive)
                            {
                                offsetIndexList.Add(new OffsetIndex(0.0, -1));
                            }
                            else
                            {
                                offsetIndexList.Add(new OffsetIndex(0.0, index));
                            }
                        }

                        offsetIndexList.Add(new OffsetIndex(lapUnderPointOffset, index));
                        previousIndex = index;
                    }
                }
            }
            finally
            {
                result.Unlock();
            }

            // While live and still on the snapshot lap, a final entry with section -1 is added at
            // the stored car position.
            if (isLive && offsetIndexList.Count > 0 && Equals(this.currentLap, this.pausedLap))
            {
                offsetIndexList.Add(new OffsetIndex(this.pausedCarPosition, -1));
            }

            // An empty result keeps the previous map, so a pass with no valid samples does not
            // clear the colouring.
            this.offsetIndexMap = offsetIndexList.Count > 0 ? offsetIndexList : this.offsetIndexMap;
        }

        /// <summary>
        /// Finds the lap under the session point and requests its samples; when no lap is found,
        /// only the distance is refreshed.
        /// </summary>
        private void UpdateOnDataChange(bool isLive)
        {
            var session = this.compositeSessionContainerController?.PrimaryCompositeSession;

            var currentLapUnderTimestamp = session?.GetLapUnderPoint(session.Point);
            if (currentLapUnderTimestamp == null)
            {
                this.RequestDataRefresh();
                return;
            }

            // This handles the case in live where the panner has been disabled and we freeze the Sample data range to the last timestamp
            // in the most recent lap.
            long? endTimestamp = null;
            // While live with the panner paused on the snapshot lap, samples end at the stored
            // timestamp, so the view stays frozen where the car was.
            if (isLive && this.compositeSessionContainerController.PannerState() == PanningState.Paused && Equals(currentLapUnderTimestamp, this.pausedLap))
            {
                endTimestamp = this.pausedCarTimestamp;
            }

            this.currentLap = currentLapUnderTimestamp;
            this.RequestSampleDataForCurrentLap(endTimestamp);
        }

        /// <summary>
        /// Builds the two readouts for the primary car: the distance with one decimal in metres, so
        /// 1234.56 becomes "= 1234.6 m" after the prefix, and the colouring parameter's last value
        /// before point, with units when ShowUnits is set.
        /// </summary>
        private void UpdatePrimaryParameterOutput(long point, double distance, bool isLive)
        {
            var distanceUnit = "m";
            var distanceText = $"{Resources.DistanceValuePrefixText} = {distance:0.0} {distanceUnit}";

            string parameterText;

            // Ensure the parameter value is displayed.
            var parameterSetController =
                this.parameterSetProvider.ParameterSetControllers.Where(psc => psc.IsBackgroundParameter == false)
                    .SelectMany(p => p.AvailableParameterControllers).FirstOrDefault();
            // Without a foreground controller or a sample before point, the parameter text is
            // empty while the distance is still shown.
            if (parameterSetController != null && parameterSetController.TryGetSampleDataValue(SampleDirection.Before, point, isLive,
                out var value))
            {
                var formattedValue = parameterSetController.FormatValue(value);
                parameterText = parameterSetController.ShowUnits
                    ? $"{parameterSetController.Name} = {formattedValue} {parameterSetController.Units}"
                    : parameterSetController.Name + " = " + formattedValue;
            }
            else
            {
                parameterText = string.Empty;
            }

            // Both strings are applied to the model on the dispatcher.
            this.workQueue.Enqueue(SetCurrentPointWorkId, distanceText, parameterText);
        }
    }
}
