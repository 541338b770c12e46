/*
 * Drives a block bar control from the first available primary parameter of the parameter set
 * provider. CreateProcessors must run first: it stores the work queue, creates a throttler with a
 * 0.1 second interval and registers one processor for each work id. Each setting handler stores
 * its value in a field and enqueues a refresh. A refresh applies colour and orientation, then the
 * limits as percentages of the display range, then enqueues a throttled value update. Every
 * display step first checks that a bar control is set, the controller is not disposed, retrieval
 * is on and a primary composite session is available; the parameter set model is cached so a
 * control that arrives later still receives it.
 */
using System;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.BlockBarDisplay.Interfaces;
using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Data.Request;

#nullable disable
namespace ZenteRix.Plugins.BlockBarDisplay.Controllers
{
    internal sealed class BlockBarDisplayController : DisposableBase
    {
        /// <summary>
        /// Added to the primary composite session's point before a Previous-direction sample
        /// lookup, so the lookup starts one step after the session's current point rather than at
        /// it.
        /// </summary>
        private const int PreviousSampleForwardTimeOffset = 1;
        private readonly IParameterPropertiesController parameterPropertiesController;
        private readonly IParameterSetProvider parameterSetProvider;
        private readonly IWorkThrottlerFactory workThrottlerFactory;
        /// <summary>
        /// Zero line in parameter units; it is converted to a percentage of the display range only
        /// when the limits are applied.
        /// </summary>
        private double zeroValue;
        private bool useZeroValue;
        private IWorkQueue workQueue;
        /// <summary>
        /// The colouring and orientation fields are written by their change handlers and read only
        /// at the next refresh, not passed along with the work item.
        /// </summary>
        private bool useGradientColour;
        private bool shouldRetrieveData;
        private AtlasColor backgroundColor;
        private IBlockBarControl barControl;
        private IWorkThrottler workThrottler;
        private bool useConditionalColouring;
        /// <summary>
        /// Holds the latest parent model so ProcessSetbarControlWork can hand it to a control that
        /// is set after the parameter was added.
        /// </summary>
        private ParameterSetModel parameterSetModel;
        private Enumerations.DisplayOrientations displayOrientation;
        /// <summary>
        /// Replaced by container-changed work; readers copy it into a local before checking it.
        /// </summary>
        private ICompositeSessionContainerController compositeSessionContainerController;

        /// <summary>
        /// Each id is created once per process when the type loads and is shared by every instance;
        /// the same id serves as the processor key in CreateProcessors and as the key passed to
        /// Enqueue.
        /// </summary>
        internal static readonly Guid ParameterSetProviderParameterControllerClearedWorkId = Guid.NewGuid();
        internal static readonly Guid ParameterSetProviderParameterControllerAddedWorkId = Guid.NewGuid();
        internal static readonly Guid SessionServiceCompositeSessionUnloadedworkId = Guid.NewGuid();
        internal static readonly Guid CompositeSessionContainerChangedWorkId = Guid.NewGuid();
        internal static readonly Guid ParameterControllerColorChangedWorkId = Guid.NewGuid();
        internal static readonly Guid NotifyShouldRetrieveDataChangedWorkId = Guid.NewGuid();
        internal static readonly Guid ConditionalColouringChangedWorkId = Guid.NewGuid();
        internal static readonly Guid DisplayOrientationChangedWorkId = Guid.NewGuid();
        internal static readonly Guid ShowParameterPropertiesWorkId = Guid.NewGuid();
        internal static readonly Guid GradientColourChangedWorkId = Guid.NewGuid();
        internal static readonly Guid UpdateFrequencyHertzWorkId = Guid.NewGuid();
        internal static readonly Guid RequestDisplayUpdateWorkId = Guid.NewGuid();
        internal static readonly Guid RefreshDisplayDataWorkId = Guid.NewGuid();
        internal static readonly Guid ZeroValueChangedWorkId = Guid.NewGuid();
        internal static readonly Guid SetBarControlWorkId = Guid.NewGuid();

        /// <summary>
        /// Only stores the dependencies; no work can run until CreateProcessors has supplied the
        /// queue and the throttler.
        /// </summary>
        public BlockBarDisplayController(
          IWorkThrottlerFactory workThrottlerFactory,
          IParameterPropertiesController parameterPropertiesController,
          IParameterSetProvider parameterSetProvider)
        {
            this.parameterPropertiesController = parameterPropertiesController;
            this.workThrottlerFactory = workThrottlerFactory;
            this.parameterSetProvider = parameterSetProvider;
        }

        #region IDisposable
        /// <summary>
        /// Nothing is released here; disposal matters because ShouldDisplayUpdate checks IsDisposed
        /// and stops all further display work.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
        }
        #endregion

        /// <summary>
        /// Call once before any of the work ids is enqueued, because every handler enqueues
        /// follow-up work on the stored queue. The throttler keeps its 0.1 second interval until
        /// update-frequency work changes it.
        /// </summary>
        internal void CreateProcessors(IWorkQueue workQueue)
        {
            this.workQueue = workQueue;
            workThrottler = workThrottlerFactory.CreateWorkThrottler(TimeSpan.FromSeconds(0.1));

            // Control needs data related to the current session and parameter selection.
            workQueue.AddProcessor<AutoDataRefreshRatesHz>(
                  UpdateFrequencyHertzWorkId,
                  (_, rate) => ProcessSetUpdateFrequencyHertzWork(rate),
                  mode: ConcurrencyMode.Parallel);

            // Stores the retrieval flag; while it is false, every display step returns without
            // touching the bar.
            workQueue.AddProcessor<bool>(
                  NotifyShouldRetrieveDataChangedWorkId,
                  (_, value) => ProcessNotifyShouldRetrieveDataChangedWork(value),
                  mode: ConcurrencyMode.Parallel);

            // Refresh takes no argument because it reads every setting from fields; each settings
            // handler below enqueues it after storing its value.
            workQueue.AddTaskPoolProcessor(
                  RefreshDisplayDataWorkId,
                  _ => ProcessRefreshDisplayDataWork(),
                  null,
                  null,
                  ProcessingMode.Latest,
                  ConcurrencyMode.Parallel);

            // Value updates are the only work given the throttler, so their rate follows the
            // update frequency setting, while refreshes run without it.
            workQueue.AddTaskPoolProcessor(
                   RequestDisplayUpdateWorkId,
                   _ => ProcessRequestDisplayUpdateWork(),
                   workThrottler,
                   mode: ConcurrencyMode.Parallel);

            workQueue.AddProcessor<ICompositeSessionContainerController>(
                  CompositeSessionContainerChangedWorkId,
                  (_, controller) => ProcessCompositeSessionContainerChangedWork(controller),
                  mode: ConcurrencyMode.Parallel);

            workQueue.AddProcessor<AtlasColor>(
                  ParameterControllerColorChangedWorkId,
                  (_, colour) => ProcessHandleParameterControllerColorChangedWork(colour),
                  mode: ConcurrencyMode.Parallel);

            workQueue.AddProcessor<bool>(
                  GradientColourChangedWorkId,
                  (_, useGradient) => ProcessGradientColourChangedWork(useGradient),
                  mode: ConcurrencyMode.Parallel);

            workQueue.AddProcessor<bool>(
                  ConditionalColouringChangedWorkId,
                  (_, useConditioning) => ProcessConditionalColouringChangedWork(useConditioning),
                  mode: ConcurrencyMode.Parallel);

            workQueue.AddProcessor<Enumerations.DisplayOrientations>(
                  DisplayOrientationChangedWorkId,
                  (_, orientation) => ProcessDisplayOrientationChangedWork(orientation),
                  mode: ConcurrencyMode.Parallel);

            workQueue.AddProcessor<bool, double>(
                    ZeroValueChangedWorkId,
                    (_, useZero, value) => ProcessZeroValueChangedWork(useZero, value),
                    mode: ConcurrencyMode.Parallel);

            // Parameters become available during Application Initialization.
            workQueue.AddProcessor<IParameterController>(
                  ParameterSetProviderParameterControllerAddedWorkId,
                  (_, controller) => ProcessHandleParameterSetProviderParameterControllerAddedWork(controller),
                  mode: ConcurrencyMode.Parallel);

            workQueue.AddProcessor(
                  ParameterSetProviderParameterControllerClearedWorkId,
                  _ => ProcessHandleParameterSetProviderParameterControllerClearedWork(),
                  mode: ConcurrencyMode.Parallel);

            workQueue.AddProcessor(
                  SessionServiceCompositeSessionUnloadedworkId,
                  _ => ProcessHandleSessionServiceCompositeSessionUnloadedWork(),
                  mode: ConcurrencyMode.Parallel);

            // This is a delay because the plugin monitor is not guaranteed to be created at the same time as this controller.
            workQueue.AddProcessor<IBlockBarControl>(
                  SetBarControlWorkId,
                  (_, control) => ProcessSetbarControlWork(control),
                  mode: ConcurrencyMode.Parallel);

            // Registered with AddDispatcherProcessor, unlike every other processor here; it
            // changes parameter selection and then opens parameter properties.
            workQueue.AddDispatcherProcessor<ICompositeSessionContainerController, string>(
                  ShowParameterPropertiesWorkId,
                  (_, controller, name) => ProcessShowParameterPropertiesWork(controller, name));
        }

        /// <summary>
        /// The new interval applies to value updates that pass through the throttler after this
        /// call.
        /// </summary>
        private void ProcessSetUpdateFrequencyHertzWork(AutoDataRefreshRatesHz value)
        {
            workThrottler.UpdateInterval = value.ConvertToTimeSpan();
        }

        private void ProcessNotifyShouldRetrieveDataChangedWork(bool shouldRetrieveData)
        {
            this.shouldRetrieveData = shouldRetrieveData;
            // A full refresh is requested straight away, so turning retrieval on applies colour
            // and limits and fills the bar without waiting for another change.
            workQueue.Enqueue(RefreshDisplayDataWorkId);
        }

        /// <summary>
        /// Order matters: colour and orientation, then limits, then the value through the throttled
        /// queue. Each step checks the display conditions itself, so with retrieval off a refresh
        /// changes nothing.
        /// </summary>
        private void ProcessRefreshDisplayDataWork()
        {
            GetParameterColourAndUpdateDisplay();
            GetParameterLimitsAndUpdateDisplay();
            workQueue.Enqueue(RequestDisplayUpdateWorkId);
        }

        /// <summary>
        /// Only fills the bar when the display conditions hold; session and parameter checks are
        /// repeated inside GetParameterValueAndUpdateDisplay.
        /// </summary>
        private void ProcessRequestDisplayUpdateWork()
        {
            var activeSessionContainer = compositeSessionContainerController;
            if (ShouldDisplayProcessingExecute(activeSessionContainer))
            {
                GetParameterValueAndUpdateDisplay();
            }
        }

        /// <summary>
        /// The new container is stored even when the display is inactive. When active, the bar is
        /// emptied and stays empty until later work fills it.
        /// </summary>
        private void ProcessCompositeSessionContainerChangedWork(ICompositeSessionContainerController controller)
        {
            compositeSessionContainerController = controller;
            if (ShouldDisplayUpdate())
            {
                barControl.ClearDisplay();
            }
        }

        /// <summary>
        /// Stores the background colour; the parameter's own colour is read again from the
        /// parameter controller at each refresh.
        /// </summary>
        private void ProcessHandleParameterControllerColorChangedWork(AtlasColor colour)
        {
            backgroundColor = colour;
            workQueue.Enqueue(RefreshDisplayDataWorkId);
        }

        private void ProcessGradientColourChangedWork(bool useGradient)
        {
            useGradientColour = useGradient;
            workQueue.Enqueue(RefreshDisplayDataWorkId);
        }

        private void ProcessConditionalColouringChangedWork(bool useConditional)
        {
            useConditionalColouring = useConditional;
            workQueue.Enqueue(RefreshDisplayDataWorkId);
        }

        private void ProcessDisplayOrientationChangedWork(Enumerations.DisplayOrientations orientation)
        {
            displayOrientation = orientation;
            workQueue.Enqueue(RefreshDisplayDataWorkId);
        }

        private void ProcessZeroValueChangedWork(bool useZero, double value)
        {
            useZeroValue = useZero;
            zeroValue = value;
            workQueue.Enqueue(RefreshDisplayDataWorkId);
        }

        /// <summary>
        /// Controllers with no parent set are ignored. Otherwise the parent model is cached and, if
        /// a bar control already exists, pushed to it straight away.
        /// </summary>
        private void ProcessHandleParameterSetProviderParameterControllerAddedWork(IParameterController controller)
        {
            var parameterSetController = parameterSetProvider.GetParentParameterSetController(controller);
            if (parameterSetController == null)
            {
                return;
            }

            // cache the model so we can set it on control if necessary
            parameterSetModel = parameterSetController.Model;

            if (barControl != null)
            {
                barControl.ParameterSetModel = parameterSetController.Model;
            }

            workQueue.Enqueue(RefreshDisplayDataWorkId);
        }

        /// <summary>
        /// Clears the cached model and the control's copy, then refreshes, which clears the bar if
        /// no primary parameter remains available.
        /// </summary>
        private void ProcessHandleParameterSetProviderParameterControllerClearedWork()
        {
            // clear cached model
            parameterSetModel = null;

            if (barControl != null)
            {
                barControl.ParameterSetModel = null;
            }

            workQueue.Enqueue(RefreshDisplayDataWorkId);
        }

        /// <summary>
        /// The bar is cleared only if, after the unload, the current container no longer has a
        /// primary composite session.
        /// </summary>
        private void ProcessHandleSessionServiceCompositeSessionUnloadedWork()
        {
            var activeSessionContainer = compositeSessionContainerController;
            if (ShouldDisplayUpdate() && !IsPrimaryCompositeSessionAvailable(activeSessionContainer))
            {
                barControl.ClearDisplay();
            }
        }

        /// <summary>
        /// Does nothing unless the display is active and the first primary parameter is available.
        /// Otherwise it clears the selection, selects one parameter and shows properties at the
        /// Selected level for the given name.
        /// </summary>
        private void ProcessShowParameterPropertiesWork(ICompositeSessionContainerController controller, string name)
        {
            if (!AreParametersAvailable(controller))
            {
                return;
            }

            DeselectAllParameters();
            SelectParameter();
            parameterPropertiesController.ShowParameterProperties(PropertyLevel.Selected, name);
        }

        /// <summary>
        /// Only the first controller of each set is considered; the first set whose first
        /// controller is available gets it selected, and the loop stops. If none is available,
        /// nothing is selected.
        /// </summary>
        private void SelectParameter()
        {
            foreach (var parameterSet in parameterSetProvider.ParameterSetControllers)
            {
                if (parameterSet?.ParameterControllers != null && parameterSet.ParameterControllers.Count > 0)
                {
                    var firstParameterController = parameterSet.ParameterControllers[0];
                    if (firstParameterController.IsAvailable)
                    {
                        firstParameterController.IsSelected = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears only index 0 of each set, the same controllers that SelectParameter may select.
        /// </summary>
        private void DeselectAllParameters()
        {
            foreach (var parameterSet in parameterSetProvider.ParameterSetControllers)
            {
                if (parameterSet?.ParameterControllers != null && parameterSet.ParameterControllers.Count > 0)
                {
                    parameterSet.ParameterControllers[0].IsSelected = false;
                }
            }
        }

        /// <summary>
        /// The control may be null. Because the model may have been cached before any control
        /// existed, it is pushed here once a control arrives.
        /// </summary>
        private void ProcessSetbarControlWork(IBlockBarControl control)
        {
            barControl = control;
            // Process the cached model in case we missed one or two
            if (barControl != null && parameterSetModel != null)
            {
                barControl.ParameterSetModel = parameterSetModel;
            }
        }

        /// <summary>
        /// Applies colours and orientation; if no primary session or available parameter exists, it
        /// clears the bar instead.
        /// </summary>
        private void GetParameterColourAndUpdateDisplay()
        {
            var activeSessionContainer = compositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(activeSessionContainer))
            {
                return;
            }

            if (!IsPrimaryCompositeSessionAvailable(activeSessionContainer) || !AreParametersSetControllersAvailable())
            {
                barControl.ClearDisplay();
                return;
            }

            // AreParametersSetControllersAvailable was checked just above and requires a nonzero
            // count, so First() finds an element.
            var parameterController = parameterSetProvider.AvailablePrimaryParameterControllers.First();
            barControl.SetDisplayColoursAndOrientation(parameterController.Color.ToString(), useGradientColour, useConditionalColouring, displayOrientation, backgroundColor);
        }

        private void GetParameterLimitsAndUpdateDisplay()
        {
            var activeSessionContainer = compositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(activeSessionContainer))
            {
                return;
            }

            //if the primary session is not available then we need to clear the display
            if (!IsPrimaryCompositeSessionAvailable(activeSessionContainer) || !AreParametersSetControllersAvailable())
            {
                barControl.ClearDisplay();
                return;
            }

            //always using the parameter from the first composite session

            var parameterController = parameterSetProvider.AvailablePrimaryParameterControllers.First();
            double displayMin = parameterController.DisplayMinimum;
            double displayMax = parameterController.DisplayMaximum;

            // Equal or NaN display limits would give a zero or NaN range; the method returns and
            // the limits already on the bar stay as they were.
            if (displayMin == displayMax || double.IsNaN(displayMin) || double.IsNaN(displayMax))
            {
                return;
            }

            double displayRange = displayMax - displayMin;

            double criticalMax = parameterController.CriticalMaximum;
            double criticalMin = parameterController.CriticalMinimum;

            double warningMax = parameterController.WarningMaximum;
            double warningMin = parameterController.WarningMinimum;

            // Critical and warning bounds that are equal or NaN also stop the update, even when
            // their display flag is off.
            if (criticalMax == criticalMin || double.IsNaN(criticalMax) || double.IsNaN(criticalMin))
            {
                return;
            }

            if (warningMax == warningMin || double.IsNaN(warningMax) || double.IsNaN(warningMin))
            {
                return;
            }

            //convert the values to percentage so that the display can set them properly
            double criticalMinPercentage = ((criticalMin - displayMin) / displayRange) * 100;
            double criticalMaxPercentage = ((criticalMax - displayMin) / displayRange) * 100;
            double warningMinPercentage = ((warningMin - displayMin) / displayRange) * 100;
            double warningMaxPercentage = ((warningMax - displayMin) / displayRange) * 100;
            double zeroValuePercentage = ((zeroValue - displayMin) / displayRange) * 100;

            // The show flags come from the parameter controller; the zero line setting comes from
            // the controller's own fields.
            barControl.SetDisplayParameterLimits(parameterController.ShowCriticalLimits, parameterController.ShowWarningLimits, criticalMinPercentage, criticalMaxPercentage, warningMinPercentage, warningMaxPercentage, useZeroValue, zeroValuePercentage);
        }

        private void GetParameterValueAndUpdateDisplay()
        {
            //check to see if the controller is shutting down.
            var activeSessionContainer = compositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(activeSessionContainer))
            {
                return;
            }

            //if the primary session is not available then we need to clear the display
            if (!IsPrimaryCompositeSessionAvailable(activeSessionContainer) || !AreParametersSetControllersAvailable())
            {
                barControl.ClearDisplay();
                return;
            }

            var parameterController = parameterSetProvider.AvailablePrimaryParameterControllers.First();

            //We want to retrieve the previous point value since we are displaying the previous point visualization.
            parameterController.Point = compositeSessionContainerController.PrimaryCompositeSession.Point + PreviousSampleForwardTimeOffset;
            // The second argument is true only when the primary session's state is
            // LiveViewNoConnection; a null session makes it false.
            var sampleData = parameterController.TryGetSampleInDataRequestRange(SampleDirection.Previous, compositeSessionContainerController?.PrimaryCompositeSession?.State == SessionState.LiveViewNoConnection);

            // When no sample is found, the bar keeps its last value.
            if (sampleData == null)
            {
                return;
            }

            double displayMin = parameterController.DisplayMinimum;
            double displayMax = parameterController.DisplayMaximum;

            if (displayMin == displayMax || double.IsNaN(displayMin) || double.IsNaN(displayMax))
            {
                return;
            }

            double displayRange = displayMax - displayMin;

            // Only the first element of the sample data is displayed.
            double valueToDisplay = sampleData.Result.Data[0];

            //We don't limit the display controls to have a max of 0.99.99 since it looks better on the control when it maxes out
            double percentageFilled = ((valueToDisplay - displayMin) / displayRange) * 100;

            bool currentValueInCriticalRegion = false;
            bool currentValueInWarningRegion = false;

            // A value counts as out of limits only when it is strictly below the minimum or above
            // the maximum; a value equal to a bound does not. The two flags are set separately, so
            // both can be true.
            if (parameterController.ShowCriticalLimits)
            {
                if (valueToDisplay < parameterController.CriticalMinimum || valueToDisplay > parameterController.CriticalMaximum)
                {
                    currentValueInCriticalRegion = true;
                }
            }

            if (parameterController.ShowWarningLimits)
            {
                if (valueToDisplay < parameterController.WarningMinimum || valueToDisplay > parameterController.WarningMaximum)
                {
                    currentValueInWarningRegion = true;
                }
            }

            barControl.SetDisplayValue(percentageFilled, currentValueInCriticalRegion, currentValueInWarningRegion);
        }

        /// <summary>
        /// True only when the provider and its set list exist, at least one primary controller is
        /// available and the first of them reports IsAvailable.
        /// </summary>
        private bool AreParametersSetControllersAvailable()
        {
            return parameterSetProvider?.ParameterSetControllers != null && parameterSetProvider.AvailablePrimaryParameterControllers.Count != 0 && parameterSetProvider.AvailablePrimaryParameterControllers.First().IsAvailable;
        }

        /// <summary>
        /// A null container counts as having no primary session.
        /// </summary>
        private static bool IsPrimaryCompositeSessionAvailable(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return compositeSessionContainerController != null && compositeSessionContainerController.IsPrimaryCompositeSessionAvailable();
        }

        /// <summary>
        /// Combines the bar control, disposal and retrieval checks with the session check; every
        /// display step starts with it.
        /// </summary>
        private bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return ShouldDisplayUpdate() && IsPrimaryCompositeSessionAvailable(compositeSessionContainerController);
        }

        private bool ShouldDisplayUpdate()
        {
            // did we...
            return barControl != null // initialize the bar control,
                   && !IsDisposed // get disposed
                   && shouldRetrieveData; // check the shouldretrievedata flag
        }

        /// <summary>
        /// Used by the show-properties work to decide whether there is a parameter to select.
        /// </summary>
        private bool AreParametersAvailable(ICompositeSessionContainerController controller)
        {
            return ShouldDisplayProcessingExecute(controller) && AreParametersSetControllersAvailable();
        }
    }
}
