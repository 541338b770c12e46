/*
 * Keeps a dashboard's simulator view models in step with a composite session container by routing
 * all changes through a work queue. Other code enqueues work under the public static ids, and
 * CreateProcessors binds each id to a private handler; some handlers run as dispatcher processors,
 * some on the task pool and some as plain processors. When the container changes, event
 * subscriptions are moved to the new container, the live flag is recomputed, and simulator
 * generation and a data refresh are queued. Generation builds at most one simulator, for the first
 * composite session, and then rebuilds the MD5 and mapped parameter sets that each simulator
 * reads. Refreshes push the primary session's point plus one to every simulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac.Core;
using CDSimClient.Interop.Pcu;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.PCUDash.Interfaces;
using ZenteRix.Plugins.PCUDash.Models;
using ZenteRix.Plugins.PCUDash.Properties;
using ZenteRix.Plugins.PCUDash.ViewModels;

namespace ZenteRix.Plugins.PCUDash.Controllers
{
    /// <summary>
    /// Derives from DisposableBase; its OnDisposeManagedResources override detaches the container
    /// event handlers and disposes every simulator.
    /// </summary>
    internal sealed class PcuDashController : DisposableBase
    {
        /// <summary>
        /// Each id is a random Guid created when the type loads, so it is unique within the process
        /// but differs between runs. The public ids let other code enqueue work for this
        /// controller.
        /// </summary>
        public static readonly Guid CompositeSessionContainerChangedWorkId = Guid.NewGuid();

        public static readonly Guid ConfigurationSavedWorkId = Guid.NewGuid();
        public static readonly Guid DataRefreshWorkId = Guid.NewGuid();
        public static readonly Guid GenerateSimulatorsWorkId = Guid.NewGuid();
        public static readonly Guid HorizontalAlignmentChangedWorkId = Guid.NewGuid();
        public static readonly Guid RawFileDataChangedWorkId = Guid.NewGuid();
        public static readonly Guid RefreshRawFilesWorkId = Guid.NewGuid();
        public static readonly Guid UpdateFrequencyHertzWorkId = Guid.NewGuid();
        public static readonly Guid UpdateParametersWorkId = Guid.NewGuid();
        public static readonly Guid VerticalAlignmentChangedWorkId = Guid.NewGuid();

        public static readonly Guid PcuDashProductTypeChangedWorkId = Guid.NewGuid();

        /// <summary>
        /// These ids are private because only this class enqueues live-state and initialisation
        /// work.
        /// </summary>
        private static readonly Guid IsLiveChangedWorkId = Guid.NewGuid();
        private static readonly Guid OnInitialisedWorkId = Guid.NewGuid();
        /// <summary>
        /// Added to the primary session's Point before values are pushed to simulators; for
        /// example, a Point of 1000 becomes 1001.
        /// </summary>
        private const int PreviousSampleForwardTimeOffset = 1;

        private readonly IPcuDashInfoPersistenceService persistenceService;
        private readonly IParameterSetProvider parameterSetProvider;
        private readonly IComponentResolver componentResolver;
        private readonly PcuDashProperties data;
        private readonly ILogger logger;
        private readonly IPcuDashConfigurationService pcuDashConfigurationService;
        private readonly IPcuDashDataService pcuDashDataService;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Cached from the configuration service and compared again in
        /// ProcessConfigurationSavedWork, so a change triggers a parameter rebuild.
        /// </summary>
        private bool autoMappingCANParameters;
        /// <summary>
        /// Written when the container changes and by ProcessIsLiveChanged, and passed to every
        /// simulator's UpdateValues call.
        /// </summary>
        private bool isLive;
        /// <summary>
        /// Maps each added parameter set controller to the translation keys that resolved to it.
        /// Several keys can share one controller, and keys are compared case-insensitively. The map
        /// is cleared and rebuilt by every ProcessUpdateParameters run.
        /// </summary>
        private readonly Dictionary<IParameterSetController, IList<string>> mappedParameterSetControllers = new Dictionary<IParameterSetController, IList<string>>();
        /// <summary>
        /// Holds the controllers added for Translation.DefaultMD5Parameter, in that order; it is
        /// cleared and refilled together with the mapped set.
        /// </summary>
        private readonly List<IParameterSetController> md5ParameterSetControllers = new List<IParameterSetController>();
        /// <summary>
        /// Used as both the key and the value of the LED mapping, and passed to each simulator's
        /// SetParameters. It stays null until initialisation or a saved configuration sets it.
        /// </summary>
        private string ledStatusParameterName;
        private IWorkQueue workQueue;

        /// <summary>
        /// Replaced only by ProcessCompositeSessionContainerChangedWork, so the event subscriptions
        /// always follow the current instance.
        /// </summary>
        internal ICompositeSessionContainerController CompositeSessionContainerController;
        /// <summary>
        /// Receives the name of each parameter that AddParameterSet could not find, through
        /// SetDefaultMD5ParameterNotRecognisedWarning.
        /// </summary>
        internal HashSet<string> ParameterWarnings = new HashSet<string>();

        /// <summary>
        /// Stores the injected services and resolves the data, configuration and persistence
        /// services. The supplied properties are wrapped in a new PcuDashProperties.
        /// </summary>
        public PcuDashController(IComponentResolver componentResolver, ILogger logger, IParameterSetProvider parameterSetProvider, IPcuDashProperties properties, ISignalBus signalBus)
        {
            this.componentResolver = componentResolver;
            this.logger = logger;
            this.parameterSetProvider = parameterSetProvider;
            this.signalBus = signalBus;

            pcuDashDataService = componentResolver.Resolve<IPcuDashDataService>();
            pcuDashConfigurationService = componentResolver.Resolve<IPcuDashConfigurationService>();
            persistenceService = componentResolver.Resolve<IPcuDashInfoPersistenceService>();
            data = new PcuDashProperties(properties);
        }

        /// <summary>
        /// Stores the queue and binds every work id to its handler. The extra lambda on
        /// DataRefreshWorkId and RawFileDataChangedWorkId is a filter that returns
        /// ProcessorFilterResult.Process to let the work run or ClearPending to drop it.
        /// </summary>
        public void CreateProcessors(IWorkQueue workQueue)
        {
            this.workQueue = workQueue;

            // The filter drops refreshes until a primary session and at least one available
            // primary parameter controller exist, which ProcessDataRefreshWork relies on.
            this.workQueue.AddProcessor(DataRefreshWorkId, _ => ProcessDataRefreshWork(), _ => ShouldDisplayProcessingExecute());
            this.workQueue.AddProcessor<AutoDataRefreshRatesHz, bool>(UpdateFrequencyHertzWorkId, (_, rate, checkIfChanged) => ProcessSetUpdateFrequencyHertzWork(rate, checkIfChanged));
            this.workQueue.AddDispatcherProcessor<string, bool>(GenerateSimulatorsWorkId, (_, title, displayTypeChanged) => GenerateSimulators(title, displayTypeChanged));
            this.workQueue.AddProcessor<ICompositeSessionContainerController, string>(CompositeSessionContainerChangedWorkId, (_, set, title) => ProcessCompositeSessionContainerChangedWork(set, title));
            this.workQueue.AddTaskPoolProcessor<string>(OnInitialisedWorkId, (_, title) => ProcessOnInitialisedWork(title));
            this.workQueue.AddDispatcherProcessor<string>(UpdateParametersWorkId, (_, title) => ProcessUpdateParameters(title));
            this.workQueue.AddTaskPoolProcessor<string>(ConfigurationSavedWorkId, (_, title) => ProcessConfigurationSavedWork(title));
            // The process lambda ignores the bool and the filter ignores the title. The filter
            // drops the work when checkIfChanged is set and the same RawFileData instance is
            // already stored.
            this.workQueue.AddTaskPoolProcessor<RawFileData, string, bool>(RawFileDataChangedWorkId, (_, rawFileData, title, __) => ProcessRawFileDataChangedWork(rawFileData, title), (_, rawFileData, __, checkIfChanged) => FilterRawFileDataChangedWork(rawFileData, checkIfChanged));
            this.workQueue.AddTaskPoolProcessor(RefreshRawFilesWorkId, _ => ProcessRefreshRawFilesWork());
            this.workQueue.AddProcessor<bool>(IsLiveChangedWorkId, (_, live) => ProcessIsLiveChanged(live));
            this.workQueue.AddProcessor<AtlasHorizontalAlignment, bool>(HorizontalAlignmentChangedWorkId, (_, horizontalAlignment, checkIfChanged) => ProcessHorizontalAlignmentChanged(horizontalAlignment, checkIfChanged));
            this.workQueue.AddProcessor<AtlasVerticalAlignment, bool>(VerticalAlignmentChangedWorkId, (_, verticalAlignment, checkIfChanged) => ProcessVerticalAlignmentChanged(verticalAlignment, checkIfChanged));
            this.workQueue.AddTaskPoolProcessor<string, string>(PcuDashProductTypeChangedWorkId, (_, pcuDashName, title) => ProcessPcuDashTypeChanged(pcuDashName, title));
        }

        /// <summary>
        /// Copies the initial data, stores the queue (replacing any queue set by CreateProcessors)
        /// and queues initialisation work for the given title.
        /// </summary>
        public void Initialise(CommonPcuDashProperties initialData, IWorkQueue workQueue, string title)
        {
            data.Initialise(initialData);

            this.workQueue = workQueue;
            this.workQueue.Enqueue(OnInitialisedWorkId, title);
        }

        /// <summary>
        /// Finds the first container parameter whose name matches case-insensitively and adds it
        /// through the provider. The resulting controller is handed to updateCollection, so the
        /// caller decides which collection receives it. If the provider returns null, the error is
        /// logged and signalled. An unknown name records a warning instead. Any exception is
        /// caught, logged and sent as an error signal.
        /// </summary>
        internal void AddParameterSet(string name, Action<IParameterSetController> updateCollection, string title)
        {
            try
            {
                var parameterSet = CompositeSessionContainerController.Parameters.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (parameterSet != null)
                {
                    var controller = parameterSetProvider.AddParameterSet(parameterSet, null, false);
                    if (controller == null)
                    {
                        LogError("Failed to add parameter set " + parameterSet.Identifier + " to PCU8D");
                        return;
                    }
                    updateCollection(controller);
                }
                else
                {
                    ParameterWarnings.SetDefaultMD5ParameterNotRecognisedWarning(name, () =>
                        logger.Warning(string.Format(Resources.PCUDashDisplayA10ParameterIsNotRecognisedLog, title, name)));
                }
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
            }
        }

        /// <summary>
        /// Adds one set per default MD5 name. Unrecognised names are skipped with a warning, so the
        /// list can be shorter than Translation.DefaultMD5Parameter.
        /// </summary>
        private void AddMD5HashParameters(string title)
        {
            foreach (var parameterName in Translation.DefaultMD5Parameter)
            {
                AddParameterSet(parameterName, p => md5ParameterSetControllers.Add(p), title);
            }
        }

        /// <summary>
        /// Each entry's value is a parameter name and its key is the name it is mapped under. If a
        /// controller with that name already exists, the key is added to that controller's list;
        /// otherwise a new set is added with a one-key list. For example, {"A":"X","B":"X"} first
        /// adds X with ["A"], then finds X and appends "B", giving ["A","B"].
        /// </summary>
        private void AddNewParameters(IDictionary<string, string> translationParameters, string title)
        {
            foreach (var translations in translationParameters)
            {
                var parameterSetController = mappedParameterSetControllers.Keys.FirstOrDefault(p => p.Name.Equals(translations.Value, StringComparison.OrdinalIgnoreCase));
                if (parameterSetController != null)
                {
                    var list = mappedParameterSetControllers[parameterSetController];
                    if (!list.Contains(translations.Key, StringComparer.OrdinalIgnoreCase))
                    {
                        list.Add(translations.Key);
                    }
                }
                else
                {
                    AddParameterSet(translations.Value, p => mappedParameterSetControllers[p] = new List<string> { translations.Key }, title);
                }
            }
        }

        /// <summary>
        /// Reports through both the logger and the signal bus, so the message also reaches signal
        /// subscribers.
        /// </summary>
        private void LogError(string msg)
        {
            logger.Error(msg);
            signalBus.SendErrorMessage(msg);
        }

        private static void DisposeSimulators(IEnumerable<SimulatorDashViewModel> simulatorViewModels)
        {
            foreach (var simulator in simulatorViewModels)
            {
                simulator.Dispose();
            }
        }

        /// <summary>
        /// The comparison is by reference, so a different RawFileData instance with identical
        /// content is still processed.
        /// </summary>
        private ProcessorFilterResult FilterRawFileDataChangedWork(RawFileData rawFileData, bool checkIfChanged)
        {
            if (checkIfChanged && ReferenceEquals(data.RawFileData, rawFileData))
            {
                return ProcessorFilterResult.ClearPending;
            }
            return ProcessorFilterResult.Process;
        }

        /// <summary>
        /// Simulators whose Model is no longer among the container's sessions are removed; when
        /// switchDisplayType is true, all simulators are removed. Only the first session is then
        /// considered, and only if no simulator already uses it, so each call adds at most one. For
        /// example, with sessions [S1,S2] and no simulators, S1 gets a simulator. A later call with
        /// [S2] removes the S1 simulator and creates one for S2.
        /// </summary>
        private void GenerateSimulators(string title, bool switchDisplayType)
        {
            try
            {
                // A null container or session list gives an empty list, which removes every
                // simulator.
                var compositeSessions = CompositeSessionContainerController?.CompositeSessions?.ToList() ?? new List<ICompositeSessionController>();

                // ToList snapshots the simulators to remove before RemoveSimulators changes
                // data.Simulators, so the source is not enumerated while it changes.
                RemoveSimulators(switchDisplayType ? data.Simulators.ToList() : data.Simulators.Where(s => !compositeSessions.Contains(s.Model)).ToList());

                var newCompositeSessions = compositeSessions.Take(1).Where(c => data.Simulators.All(s => s.Model != c)).ToList();

                // One command descriptor, looked up by the selected display name, is shared by all
                // new simulators in this call.
                var commandDescriptor = persistenceService.Get(data.SelectedPcuDashDisplayName);

                if (newCompositeSessions.Count > 0)
                {
                    foreach (var newCompositeSession in newCompositeSessions)
                    {
                        var simulatorDashViewModel = new SimulatorDashViewModel(componentResolver, logger, title, data.AutoDataRefreshRateHz,
                            data.HorizontalAlignment, data.VerticalAlignment, newCompositeSession, data.RawFileData, pcuDashConfigurationService.GetCanBusIdentifier(), commandDescriptor);
                        // Forwards the simulator's SelectedRawFileData changes to the dashboard
                        // data as an active raw file notification.
                        simulatorDashViewModel.PropertyChanged += (o, e) =>
                        {
                            if (e.PropertyName == nameof(SimulatorDashViewModel.SelectedRawFileData))
                            {
                                data.NotifyActiveRawFileDataChanged();
                            }
                        };
                        data.Simulators.Add(simulatorDashViewModel);
                    }
                    // Runs synchronously here so the new simulator gets its parameters before this
                    // call returns.
                    ProcessUpdateParameters(title);
                }

                // Sent even when nothing was added, because removals can also change the active
                // raw file data.
                data.NotifyActiveRawFileDataChanged();
            }
            catch (Exception ex)
            {
                // Failures are only logged here and are not sent to the signal bus.
                logger.Error("Error in GenerateSimulators", ex);
            }
        }

        /// <summary>
        /// Removes and disposes each simulator on its own, so one failure is logged and signalled
        /// without stopping the rest.
        /// </summary>
        private void RemoveSimulators(List<SimulatorDashViewModel> simulatorDashViewModels)
        {
            if (simulatorDashViewModels.Count == 0)
            {
                return;
            }

            foreach (var simulator in simulatorDashViewModels)
            {
                try
                {
                    data.Simulators.Remove(simulator);
                    simulator.Dispose();
                }
                catch (Exception ex)
                {
                    LogError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns an empty dictionary, so the LED mapping is the only one ProcessUpdateParameters
        /// passes to AddNewParameters.
        /// </summary>
        private static IDictionary<string, string> GetAutoMappings()
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// For each available set, takes the parameter controller whose CompositeSessionKey matches
        /// the session. Sets without a match, or whose match is unavailable, are dropped. Each
        /// result maps to the same key list object held in mappedParameterSetControllers.
        /// </summary>
        private Dictionary<IParameterController, IList<string>> GetMappedParameterControllers(ICompositeSessionController sessionController)
        {
            return mappedParameterSetControllers.Where(m => m.Key.IsAvailable).Select(m => new { SetController = m.Key, Param = m.Key.ParameterControllers.FirstOrDefault(p => p.CompositeSessionKey == sessionController.Key), CANParams = m.Value })
                .Where(s => s.Param != null && s.Param.IsAvailable).ToDictionary(s => s.Param, s => s.CANParams);
        }

        /// <summary>
        /// Works like GetMappedParameterControllers but returns a list that keeps the
        /// md5ParameterSetControllers order.
        /// </summary>
        private IList<IParameterController> GetMD5ParameterControllers(ICompositeSessionController sessionController)
        {
            return md5ParameterSetControllers.Where(pSet => pSet.IsAvailable).Select(pSet => pSet.ParameterControllers.FirstOrDefault(p => p.CompositeSessionKey == sessionController.Key)).Where(p => p != null && p.IsAvailable).ToList();
        }

        /// <summary>
        /// Marks the display not live only once the container has no sessions left.
        /// </summary>
        private void HandleCompositeSessionContainerControllerCompositeSessionRemoved(object sender, CompositeSessionRemovedEventArgs e)
        {
            if (!CompositeSessionContainerController.CompositeSessions.Any())
            {
                workQueue.Enqueue(IsLiveChangedWorkId, false);
            }
        }

        private void HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
        {
            // A null new primary session compares as not live.
            workQueue.Enqueue(IsLiveChangedWorkId, e.NewPrimaryCompositeSessionController?.State == SessionState.Live);
        }

        private void HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged(object sender, SessionStateChangedEventArgs e)
        {
            workQueue.Enqueue(IsLiveChangedWorkId, e.NewState == SessionState.Live);
        }

        /// <summary>
        /// The old container's handlers are detached before the field is replaced; otherwise its
        /// events would keep reaching this controller. A null container is accepted: subscription
        /// is skipped, generation removes every simulator, and the queued refresh is dropped by its
        /// filter.
        /// </summary>
        private void ProcessCompositeSessionContainerChangedWork(ICompositeSessionContainerController newCompositeSessionContainerController, string title)
        {
            UnsubscribeFromCompositeSessionContainerControllerEvents();
            CompositeSessionContainerController = newCompositeSessionContainerController;
            isLive = newCompositeSessionContainerController?.PrimaryCompositeSession?.State == SessionState.Live;
            SubscribeToCompositeSessionContainerControllerEvents();
            workQueue.Enqueue(GenerateSimulatorsWorkId, title, false);
            workQueue.Enqueue(DataRefreshWorkId);
        }

        /// <summary>
        /// Rereads the LED parameter name and the auto-mapping flag, and queues a parameter rebuild
        /// only if either one changed.
        /// </summary>
        private void ProcessConfigurationSavedWork(string title)
        {
            bool changesMade = false;

            var ledParamName = pcuDashConfigurationService.GetLedStatusParameterName();
            if (ledStatusParameterName != ledParamName)
            {
                ledStatusParameterName = ledParamName;
                changesMade = true;
            }

            var autoMapping = pcuDashConfigurationService.GetAutoMappingCANParameters();
            if (autoMappingCANParameters != autoMapping)
            {
                autoMappingCANParameters = autoMapping;
                changesMade = true;
            }

            if (changesMade)
            {
                workQueue.Enqueue(UpdateParametersWorkId, title);
            }
        }

        /// <summary>
        /// Dereferences the primary session without a check; the DataRefreshWorkId filter drops
        /// this work when that session is null. The simulator count is read once before the loop.
        /// </summary>
        private void ProcessDataRefreshWork()
        {
            var offsetPoint = CompositeSessionContainerController.PrimaryCompositeSession.Point + PreviousSampleForwardTimeOffset;
            for (int i = 0, count = data.Simulators.Count; i < count; i++)
            {
                data.Simulators[i].UpdateValues(offsetPoint, isLive);
            }
        }

        /// <summary>
        /// When checkIfChanged is false, the alignment is reapplied to every simulator even if it
        /// is unchanged.
        /// </summary>
        private void ProcessHorizontalAlignmentChanged(AtlasHorizontalAlignment horizontalAlignment, bool checkIfChanged)
        {
            if (checkIfChanged && data.HorizontalAlignment == horizontalAlignment)
            {
                return;
            }

            data.HorizontalAlignment = horizontalAlignment;

            foreach (var simulator in data.Simulators)
            {
                simulator.SetHorizontalAlignment(horizontalAlignment);
            }
        }

        private void ProcessIsLiveChanged(bool isLive)
        {
            this.isLive = isLive;
        }

        /// <summary>
        /// Clears the provider's sets and caches both configuration values. Generation is queued
        /// only when the data service is not busy and the container has at least one session; a
        /// null container counts as having none.
        /// </summary>
        private void ProcessOnInitialisedWork(string title)
        {
            parameterSetProvider.ClearParameterSets();

            ledStatusParameterName = pcuDashConfigurationService.GetLedStatusParameterName();
            autoMappingCANParameters = pcuDashConfigurationService.GetAutoMappingCANParameters();

            if (!pcuDashDataService.IsBusy)
            {
                if (CompositeSessionContainerController?.CompositeSessions?.Count > 0)
                {
                    workQueue.Enqueue(GenerateSimulatorsWorkId, title, false);
                }
            }
        }

        /// <summary>
        /// Stores the new raw file data, pushes it with the current command descriptor to each
        /// simulator, and then queues a parameter rebuild.
        /// </summary>
        private void ProcessRawFileDataChangedWork(RawFileData rawFileData, string title)
        {
            data.RawFileData = rawFileData;
            var commandDescriptor = persistenceService.Get(data.SelectedPcuDashDisplayName);
            foreach (var simulator in data.Simulators)
            {
                simulator.UpdateSettings(data.RawFileData, commandDescriptor);
            }
            workQueue.Enqueue(UpdateParametersWorkId, title);
        }

        private void ProcessRefreshRawFilesWork()
        {
            pcuDashDataService.RefreshRawFiles(true);
        }

        /// <summary>
        /// A repeated name does nothing. A new name regenerates with switchDisplayType set, so
        /// every simulator is replaced and reads the new descriptor.
        /// </summary>
        private void ProcessPcuDashTypeChanged(string pcuDashName, string title)
        {
            if (data.SelectedPcuDashDisplayName == pcuDashName)
                return;
            data.SelectedPcuDashDisplayName = pcuDashName;
            workQueue.Enqueue(GenerateSimulatorsWorkId, title, true);
        }

        /// <summary>
        /// Follows the same pattern as the alignment handlers: checkIfChanged false forces the rate
        /// onto every simulator.
        /// </summary>
        private void ProcessSetUpdateFrequencyHertzWork(AutoDataRefreshRatesHz value, bool checkIfChanged)
        {
            if (checkIfChanged && data.AutoDataRefreshRateHz == value)
            {
                return;
            }

            data.AutoDataRefreshRateHz = value;

            foreach (var simulator in data.Simulators)
            {
                simulator.SetAutoDataRefreshRatesHz(value);
            }
        }

        /// <summary>
        /// Does nothing without a container. Otherwise it clears the provider's sets and both local
        /// collections, and rebuilds only when the container has parameters, so an empty container
        /// leaves everything cleared. Exceptions are logged only.
        /// </summary>
        private void ProcessUpdateParameters(string title)
        {
            try
            {
                if (CompositeSessionContainerController != null)
                {
                    parameterSetProvider.ClearParameterSets();
                    md5ParameterSetControllers.Clear();
                    mappedParameterSetControllers.Clear();

                    if (CompositeSessionContainerController.Parameters.Count > 0)
                    {
                        parameterSetProvider.CanAddParameters = true;
                        // A ceiling of 250 is set while sets are added and is replaced by the
                        // actual set count after adding.
                        data.MaximumParameters = 250;

                        parameterSetProvider.CompositeSessionContainerController = CompositeSessionContainerController;

                        // Add MD5Hash parameters
                        AddMD5HashParameters(title);

                        // Add LED status Parameter
                        var parameterMapping = new Dictionary<string, string> { { ledStatusParameterName, ledStatusParameterName } };

                        // Add all remaining parameter mappings from the auto mapping file
                        foreach (var mapping in GetAutoMappings().Where(m => !parameterMapping.ContainsKey(m.Key)))
                            parameterMapping.Add(mapping.Key, mapping.Value);

                        // MD5 sets are added first, so they come before the LED set in the
                        // provider's set count.
                        AddNewParameters(parameterMapping, title);
                        // Adding is closed on both the provider and the dashboard data once the
                        // rebuild is done.
                        parameterSetProvider.CanAddParameters = false;
                        data.CanAddParameters = false;

                        data.MaximumParameters = parameterSetProvider.ParameterSetControllers.Count;

                        if (data.Simulators.Count > 0)
                        {
                            // Every simulator receives the MD5 and mapped controllers for its own
                            // session and is refreshed at once at the same offset point that data
                            // refresh work uses.
                            var offsetPoint = CompositeSessionContainerController.PrimaryCompositeSession.Point + PreviousSampleForwardTimeOffset;
                            foreach (var simulatorDashViewModel in data.Simulators)
                            {
                                var sessionController = simulatorDashViewModel.Model;
                                var md5Parameters = GetMD5ParameterControllers(sessionController);
                                var mappedParameters = GetMappedParameterControllers(sessionController);
                                simulatorDashViewModel.SetParameters(ledStatusParameterName, mappedParameters, md5Parameters);
                                simulatorDashViewModel.UpdateValues(offsetPoint, isLive);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception in ProcessUpdateParameters", ex);
            }
        }

        private void ProcessVerticalAlignmentChanged(AtlasVerticalAlignment verticalAlignment, bool checkIfChanged)
        {
            if (checkIfChanged && data.VerticalAlignment == verticalAlignment)
            {
                return;
            }

            data.VerticalAlignment = verticalAlignment;

            foreach (var simulator in data.Simulators)
            {
                simulator.SetVerticalAlignment(verticalAlignment);
            }
        }

        /// <summary>
        /// Returns Process only when a primary session exists and the provider reports a non-zero
        /// number of available primary parameter controllers; otherwise pending refreshes are
        /// cleared.
        /// </summary>
        private ProcessorFilterResult ShouldDisplayProcessingExecute()
        {
            if (CompositeSessionContainerController?.PrimaryCompositeSession != null)
            {
                if (parameterSetProvider?.AvailablePrimaryParameterControllers.Count != 0)
                {
                    return ProcessorFilterResult.Process;
                }
            }
            return ProcessorFilterResult.ClearPending;
        }

        /// <summary>
        /// The null guard lets a cleared container pass through the change handler without error.
        /// </summary>
        private void SubscribeToCompositeSessionContainerControllerEvents()
        {
            if (CompositeSessionContainerController == null)
            {
                return;
            }

            CompositeSessionContainerController.PrimaryCompositeSessionStateChanged += HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged;
            CompositeSessionContainerController.PrimaryCompositeSessionChanged += HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
            CompositeSessionContainerController.CompositeSessionRemoved += HandleCompositeSessionContainerControllerCompositeSessionRemoved;
        }

        private void UnsubscribeFromCompositeSessionContainerControllerEvents()
        {
            if (CompositeSessionContainerController == null)
            {
                return;
            }

            CompositeSessionContainerController.PrimaryCompositeSessionStateChanged -= HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged;
            CompositeSessionContainerController.PrimaryCompositeSessionChanged -= HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
            CompositeSessionContainerController.CompositeSessionRemoved -= HandleCompositeSessionContainerControllerCompositeSessionRemoved;
        }

        /// <summary>
        /// Detaches the three container handlers and disposes each simulator, but leaves them in
        /// data.Simulators.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionStateChanged -= HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionChanged -= HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
                CompositeSessionContainerController.CompositeSessionRemoved -= HandleCompositeSessionContainerControllerCompositeSessionRemoved;
            }

            DisposeSimulators(data.Simulators);
        }
    }
}
