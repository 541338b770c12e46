using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IParameterSetProvider"/>: the parameters of one display. Each parameter set holds a parameter controller
    /// for each composite session of the provider's set (the primary session's first), made by the parameter controller
    /// factory; the set is the one given, else the one of the identifier, else the one read before, else the loaded set
    /// that holds the parameter's composite session. A session loaded into or unloaded from that set synchronises the parameter sets
    /// with it. Sets, background sets among them, are added while the provider takes parameters and holds fewer than its
    /// maximum.
    /// </summary>
    public sealed class ParameterSetProvider : IParameterSetProvider, IDisposable
    {
        private readonly ISessionService sessionService;
        private readonly IParameterControllerFactory parameterControllerFactory;
        private readonly IModelController modelController;
        private readonly object setsLock = new object();
        private readonly Dictionary<Guid, List<IParameterController>> links = new Dictionary<Guid, List<IParameterController>>();
        private List<ParameterSetController> sets = new List<ParameterSetController>();
        private IScopeIdentity scopeIdentity;
        private Workbook workbook;
        private Display display;
        private ICompositeSessionContainerController readContainer;
        private ICompositeSessionContainerController compositeSessionContainerController;
        private IXAxisMappingInstance xAxisMappingInstance;
        private SampleMode sampleMode;
        private int colorIndex;

        public ParameterSetProvider(ISessionService sessionService, IParameterControllerFactory parameterControllerFactory, IModelController modelController)
        {
            this.sessionService = sessionService;
            this.parameterControllerFactory = parameterControllerFactory;
            this.modelController = modelController;
            // These handlers stay subscribed for the provider's life; Dispose unsubscribes them.
            sessionService.CompositeSessionLoaded += HandleCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded += HandleCompositeSessionUnloaded;
        }

        public event EventHandler<ParameterSetControllersEventArgs> AllParameterSetControllersSyncedToSession;

        public event EventHandler<ParameterSetControllersEventArgs> ParameterSetControllerSyncedToSession;

        public event EventHandler<ParameterSetControllersEventArgs> LoadParametersFromModelCompleted;

        public event EventHandler<ParameterSetControllersEventArgs> LoadCompareSetSessionCompleted;

        public event EventHandler<ParameterSetControllersIndexChangeEventArgs> DisplayIndexesRefreshed;

        public event EventHandler<ParameterControllerEventArgs> ParameterControllerAdded;

        public event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoved;

        public event EventHandler<ParameterControllerEventArgs> ParameterControllerCleared;

        public event EventHandler Disposed;

        public event EventHandler<ParameterSetControllersEventArgs> ParameterSetControllersReordered;

        public event EventHandler Updated;

        public event EventHandler UnderlyingDataSourceChanged;

        public event EventHandler<ParameterSetControllerEventArgs> ParameterSetControllerAdded;

        public event EventHandler<ParameterSetControllerEventArgs> ParameterSetControllerRemoved;

        public event EventHandler<AsyncCompletedEventArgs> RefreshLinkedParameterSampleDataCompleted;

        public event EventHandler<AsyncCompletedEventArgs> RefreshLinkedParameterDataCompleted;

        /// <summary>
        /// The set the provider's parameters read: the one given, else the loaded set of the identifier, else the loaded
        /// set they were read from.
        /// </summary>
        public ICompositeSessionContainerController CompositeSessionContainerController
        {
            get
            {
                // This is looked up again on each read. The given set is returned as it is, but
                // the identifier's set and the set read before are returned only while still
                // loaded. After that set unloads, this is null.
                var containers = sessionService.CompositeSessionContainerControllers;
                return compositeSessionContainerController
                       ?? containers.FirstOrDefault(c => c.InstanceIdentifier == CompositeSessionControllerContainerInstanceIdentifier)
                       ?? containers.FirstOrDefault(c => c == readContainer);
            }
            set => compositeSessionContainerController = value;
        }

        public CompositeSessionContainerIdentifier CompositeSessionControllerContainerInstanceIdentifier { get; set; }

        public int MaximumNumberOfParameters { get; set; } = int.MaxValue;

        public bool CanAddParameters { get; set; } = true;

        /// <summary>
        /// The provider's parameter sets, background sets among them (displays tell them apart by IsBackgroundParameter).
        /// </summary>
        public IReadOnlyList<IParameterSetController> ParameterSetControllers => AllSets;

        public IReadOnlyList<IParameterController> AvailablePrimaryParameterControllers =>
            ParameterSetControllers.Where(s => s.IsAvailable).Select(s => s.Primary).ToList();

        public IReadOnlyList<IParameterController> AvailableParameterControllers =>
            ParameterSetControllers.SelectMany(s => s.AvailableParameterControllers).ToList();

        /// <summary>
        /// How the parameter controllers' data requests sample (given to each, and to those added later).
        /// </summary>
        public SampleMode SampleMode
        {
            get => sampleMode;
            set
            {
                // The mode is stored so that controllers added later get the same mode in
                // AddParameterControllers.
                sampleMode = value;
                foreach (var parameterController in AllSets.SelectMany(s => s.ParameterControllers))
                {
                    parameterController.SampleMode = value;
                }
            }
        }

        /// <summary>
        /// Like a set's controllers, the list of sets is only ever replaced under the lock, never
        /// changed in place. Readers get a snapshot that later adds, removes and reorders leave
        /// untouched.
        /// </summary>
        private IReadOnlyList<ParameterSetController> AllSets
        {
            get
            {
                lock (setsLock)
                {
                    return sets;
                }
            }
        }

        public void Initialise(IScopeIdentity scopeIdentity, Workbook workbook, Display display)
        {
            this.scopeIdentity = scopeIdentity;
            this.workbook = workbook;
            this.display = display;
        }

        public IParameterSetController AddParameter(IParameter parameter, bool isHidden)
        {
            // isHidden is passed on as the background flag.
            return Add(parameter, null, isHidden);
        }

        public IParameterSetController AddParameterSet(IParameterSet parameterSet)
        {
            return Add(parameterSet, null, false);
        }

        public IParameterSetController AddParameterSet(IParameterSet parameterSet, bool isBackgroundParameter)
        {
            return Add(parameterSet, null, isBackgroundParameter);
        }

        public IParameterSetController AddParameterSet(IParameterSet parameterSet, ParameterSetModel parameterSetModel, bool isRestoring)
        {
            // A restored model is used as the set's model, so its stored parameter models are
            // reused by position.
            return Add(parameterSet, parameterSetModel, false);
        }

        /// <summary>
        /// Adds the models' parameter sets that the provider's set (else the first loaded set) holds.
        /// </summary>
        public void AddParameterSets(IReadOnlyList<ParameterSetModel> parameterSetModels)
        {
            parameterSetModels.AddParameters(sessionService, CompositeSessionContainerController, this);
        }

        public void AddParameterSet(ParameterSetModel parameterSetModel)
        {
            AddParameterSets(new[] { parameterSetModel });
        }

        public void RemoveParameterSetController(string identifier)
        {
            // Every set with the identifier is removed, duplicates included.
            foreach (var parameterSetController in AllSets.Where(s => s.Identifier == identifier).ToList())
            {
                RemoveParameterSetController(parameterSetController);
            }
        }

        public void RemoveParameterSetController(IParameterSetController parameterSetController)
        {
            lock (setsLock)
            {
                // The check and the removal share one lock, so of two calls for the same set only
                // one goes on to raise events and dispose.
                if (!sets.Contains(parameterSetController))
                {
                    return;
                }

                sets = sets.Where(s => s != parameterSetController).ToList();
            }

            display?.ParameterSets.Remove(parameterSetController.Model);

            // Removal events are raised for each controller and then for the set, before the set
            // disposes its controllers. Updated comes last.
            foreach (var parameterController in parameterSetController.ParameterControllers)
            {
                ParameterControllerRemoved?.Invoke(this, new ParameterControllerEventArgs(parameterController, parameterSetController));
            }

            ParameterSetControllerRemoved?.Invoke(this, new ParameterSetControllerEventArgs(parameterSetController));
            parameterSetController.Dispose();
            Updated?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveParameterController(IParameterController parameterController, bool notify)
        {
            var parameterSetController = GetParentParameterSetController(parameterController) as ParameterSetController;
            // The set is told not to notify, so only the provider's event is raised, and only when
            // the set held the controller. The set disposes the controller before returning, so
            // handlers get it already disposed.
            if (parameterSetController != null && parameterSetController.RemoveParameterController(parameterController, false) && notify)
            {
                ParameterControllerRemoved?.Invoke(this, new ParameterControllerEventArgs(parameterController, parameterSetController));
            }
        }

        public void ClearParameterSets()
        {
            // This enumerates the snapshot taken here; each removal replaces the provider's list,
            // not this one.
            foreach (var parameterSetController in AllSets)
            {
                RemoveParameterSetController(parameterSetController);
            }
        }

        public IParameterSetController GetParentParameterSetController(IParameterController parameterController)
        {
            return AllSets.FirstOrDefault(s => s.ParameterControllers.Contains(parameterController));
        }

        /// <summary>
        /// Selects the sets whose own or parameter controllers' identifiers are given: New selects only those, Toggle
        /// flips them, a drag and drop adds them to the selection.
        /// </summary>
        public void SelectParameters(IEnumerable<Guid> parameterControllerIdentifiers, ParameterSelectionMode selectionMode)
        {
            var identifiers = new HashSet<Guid>(parameterControllerIdentifiers);
            foreach (var parameterSetController in ParameterSetControllers)
            {
                // An identifier may name a set or any of its parameter controllers.
                var named = identifiers.Contains(parameterSetController.InstanceIdentifier) ||
                            parameterSetController.ParameterControllers.Any(p => identifiers.Contains(p.InstanceIdentifier));
                switch (selectionMode)
                {
                    case ParameterSelectionMode.New:
                        parameterSetController.IsSelected = named;
                        break;
                    case ParameterSelectionMode.Toggle:
                        // Toggle flips only the named sets and leaves the others as they are.
                        parameterSetController.IsSelected = named ? !parameterSetController.IsSelected : parameterSetController.IsSelected;
                        break;
                    default:
                        // Any other mode adds the named sets to the selection and deselects none.
                        parameterSetController.IsSelected = named || parameterSetController.IsSelected;
                        break;
                }
            }
        }

        public void DeselectSelectedParameters()
        {
            foreach (var parameterSetController in ParameterSetControllers.Where(s => s.IsSelected))
            {
                parameterSetController.IsSelected = false;
            }
        }

        public void RemoveSelectedParameters()
        {
            // ParameterSetControllers is a snapshot, so removing sets while enumerating does not
            // disturb the loop.
            foreach (var parameterSetController in ParameterSetControllers.Where(s => s.IsSelected))
            {
                RemoveParameterSetController(parameterSetController);
            }
        }

        public void MoveSelectedParameters(int index)
        {
            List<ParameterSetController> reordered;
            lock (setsLock)
            {
                var selected = sets.Where(s => s.IsSelected).ToList();
                if (selected.Count == 0)
                {
                    return;
                }

                reordered = sets.Where(s => !s.IsSelected).ToList();
                // The index is a position in the list before the move. Selected sets in front of
                // it are taken off, so the unselected ones keep their place. For A, B*, C, D*, E
                // (* selected) and index 4, two selected sets precede position 4, so the index
                // becomes min(4 - 2, 3) = 2 and the result is A, C, B, D, E. A negative index
                // moves the sets to the end, and selected sets keep their relative order.
                index = index < 0 ? reordered.Count : Math.Min(index - sets.Take(index).Count(s => s.IsSelected), reordered.Count);
                reordered.InsertRange(index, selected);
                sets = reordered;
            }

            ParameterSetControllersReordered?.Invoke(this, new ParameterSetControllersEventArgs(reordered));
            // Listeners get the adjusted index, which is where the first moved set now sits.
            DisplayIndexesRefreshed?.Invoke(this, new ParameterSetControllersIndexChangeEventArgs(index, reordered));
        }

        public IReadOnlyList<IParameterController> GetSelectedParameters()
        {
            return ParameterSetControllers.SelectMany(s => s.ParameterControllers).Where(p => p.IsSelected).ToList();
        }

        public void SetXAxisMappingInstance(IXAxisMappingInstance xAxisMappingInstance)
        {
            this.xAxisMappingInstance = xAxisMappingInstance;
            foreach (var parameterController in AllSets.SelectMany(s => s.ParameterControllers))
            {
                parameterController.AxisMappingInstance = xAxisMappingInstance;
            }
        }

        /// <summary>
        /// Builds each set's parameter controllers again for the composite sessions of the provider's set, then tells
        /// listeners of each set and of all.
        /// </summary>
        public void SynchroniseCompositeSessionContainerParameters()
        {
            var all = AllSets;
            foreach (var parameterSetController in all)
            {
                foreach (var parameterController in parameterSetController.ClearParameterControllers())
                {
                    ParameterControllerCleared?.Invoke(this, new ParameterControllerEventArgs(parameterController, parameterSetController));
                }

                AddParameterControllers(parameterSetController);
                ParameterSetControllerSyncedToSession?.Invoke(this, new ParameterSetControllersEventArgs(new[] { parameterSetController }));
            }

            UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
            AllParameterSetControllersSyncedToSession?.Invoke(this, new ParameterSetControllersEventArgs(all));
            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gives every other session's parameter controller of each set the display settings of the set's primary one.
        /// </summary>
        public void SetParameterPropertiesToPrimaryForEachSession()
        {
            foreach (var parameterSetController in AllSets)
            {
                var primary = parameterSetController.Primary;
                foreach (var parameterController in parameterSetController.ParameterControllers.Where(p => p != primary))
                {
                    parameterController.DisplayName = primary.DisplayName;
                    parameterController.DisplayMinimum = primary.DisplayMinimum;
                    parameterController.DisplayMaximum = primary.DisplayMaximum;
                    parameterController.WarningMinimum = primary.WarningMinimum;
                    parameterController.WarningMaximum = primary.WarningMaximum;
                    parameterController.CriticalMinimum = primary.CriticalMinimum;
                    parameterController.CriticalMaximum = primary.CriticalMaximum;
                    parameterController.ShowWarningLimits = primary.ShowWarningLimits;
                    parameterController.ShowCriticalLimits = primary.ShowCriticalLimits;
                }
            }
        }

        public void LinkParameter(Guid displaySetId, IParameterController parameterController, int index)
        {
            lock (links)
            {
                if (!links.TryGetValue(displaySetId, out var linked))
                {
                    links[displaySetId] = linked = new List<IParameterController>();
                }

                // Removing first makes a relink a move, never a duplicate. For [a, b, c] with a
                // linked at 2, the list becomes [b, c] and then [b, c, a]. A negative index
                // inserts at 0, and an index past the end appends.
                linked.Remove(parameterController);
                linked.Insert(Math.Max(0, Math.Min(index, linked.Count)), parameterController);
            }
        }

        public void UnlinkParameter(Guid displaySetId, Guid parameterControllerId)
        {
            lock (links)
            {
                if (links.TryGetValue(displaySetId, out var linked))
                {
                    linked.RemoveAll(p => p.InstanceIdentifier == parameterControllerId);
                }
            }
        }

        public void ReorderParameters(Guid displaySetId, IReadOnlyList<IParameterController> parameterControllers)
        {
            RefreshLinkParameters(displaySetId, parameterControllers);
        }

        public void RefreshLinkParameters(Guid displaySetId, IEnumerable<IParameterController> parameterControllers)
        {
            lock (links)
            {
                // This replaces the whole order with a copy of the given controllers.
                links[displaySetId] = parameterControllers.ToList();
            }
        }

        public void ReorderParameters(IParameterSetController parameterSetController, int index)
        {
            List<ParameterSetController> reordered;
            lock (setsLock)
            {
                var set = sets.FirstOrDefault(s => s == parameterSetController);
                if (set == null)
                {
                    return;
                }

                reordered = sets.Where(s => s != set).ToList();
                // The index counts positions in the list without the moved set, clamped to the
                // range 0 through its count.
                index = Math.Max(0, Math.Min(index, reordered.Count));
                reordered.Insert(index, set);
                sets = reordered;
            }

            ParameterSetControllersReordered?.Invoke(this, new ParameterSetControllersEventArgs(reordered));
            DisplayIndexesRefreshed?.Invoke(this, new ParameterSetControllersIndexChangeEventArgs(index, reordered));
        }

        public void RefreshLinkedParameterSampleDataAsync(IDataRange timebase,
            IDictionary<Guid, IParameterSetControllerLinkCollection> parameterSetLinkCollections,
            IDictionary<Guid, IBatchSampleDataResultContainer> dataResultContainers, CompositeSessionContainerKey key, bool isLive,
            Guid taskId)
        {
            Task.Run(() =>
            {
                Exception error = null;
                try
                {
                    var results = new Dictionary<IParameterController, IDataResultBase>();
                    foreach (var linkCollection in parameterSetLinkCollections.Values.OfType<ParameterSetControllerLinkCollection>())
                    {
                        // Only the source's first available controller is read over the timebase.
                        // A collection with no such controller, or with no result, is skipped.
                        var source = linkCollection.Source.FirstAvailableParameterController as ParameterController;
                        var sourceResult = source?.ReadSamples(timebase.Start, timebase.End);
                        if (sourceResult == null)
                        {
                            continue;
                        }

                        results[source] = sourceResult;
                        foreach (var linked in linkCollection.LinkedItems.SelectMany(s => s.AvailableParameterControllers).OfType<ParameterController>())
                        {
                            // Linked controllers are read at the source's timestamps, so their
                            // values line up sample for sample with the source. A controller in
                            // several collections keeps the result written last.
                            results[linked] = linked.ReadValuesAt(sourceResult.Timestamp);
                        }
                    }

                    // Linked parameters with no result get null in their batch.
                    HandOutResults(dataResultContainers, p => results.TryGetValue(p, out var result) ? result : null);
                }
                catch (Exception e)
                {
                    error = e;
                }

                // The error goes to the completed event, with taskId as its user state.
                RefreshLinkedParameterSampleDataCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, taskId));
            });
        }

        public void RefreshLinkedParameterDataAsync(IDataRange timebase, IDictionary<Guid, int> sampleCounts,
            IDictionary<Guid, IBatchSampleDataResultContainer> dataResultContainers, CompositeSessionContainerKey key, bool isLive,
            Guid taskId)
        {
            Task.Run(() =>
            {
                Exception error = null;
                try
                {
                    foreach (var container in dataResultContainers)
                    {
                        // A display set with no sample count reads 0 samples.
                        var sampleCount = sampleCounts.TryGetValue(container.Key, out var count) ? count : 0;
                        // Each display set is handed out on its own, so it reads with its own
                        // sample count.
                        HandOutResults(new Dictionary<Guid, IBatchSampleDataResultContainer> { [container.Key] = container.Value },
                            p => (p as ParameterController)?.ReadData(timebase.Start, timebase.End, sampleCount));
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }

                RefreshLinkedParameterDataCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, taskId));
            });
        }

        public void Dispose()
        {
            // The handlers are unsubscribed first, so a session loading or unloading cannot start
            // a synchronisation while the sets are being disposed.
            sessionService.CompositeSessionLoaded -= HandleCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded -= HandleCompositeSessionUnloaded;
            foreach (var parameterSetController in AllSets)
            {
                parameterSetController.Dispose();
            }

            Disposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The set the provider's parameters read, else the loaded set that holds the composite session of the parameter.
        /// </summary>
        private ICompositeSessionContainerController GetContainer(IParameter parameter)
        {
            return CompositeSessionContainerController
                   ?? sessionService.CompositeSessionContainerControllers.FirstOrDefault(c =>
                       parameter != null && c.CompositeSessions.Any(s => s.Key == parameter.CompositeSessionKey));
        }

        /// <summary>
        /// A session loaded into the set the provider reads: the parameter sets are synchronised with its sessions.
        /// </summary>
        private void HandleCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            SynchroniseWhenRead(e.CompositeSessionContainerController?.InstanceIdentifier);
        }

        /// <summary>
        /// A session unloaded from the set the provider reads: the parameter sets are synchronised with the sessions left.
        /// </summary>
        private void HandleCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            SynchroniseWhenRead(e.CompositeSessionContainerInstanceIdentifier);
        }

        private void SynchroniseWhenRead(CompositeSessionContainerIdentifier? containerIdentifier)
        {
            // This uses the given set, else the one read before, not the identifier lookup. A
            // provider with no sets is left alone, as there is nothing to rebuild.
            var read = compositeSessionContainerController ?? readContainer;
            if (AllSets.Count > 0 && read != null && read.InstanceIdentifier == containerIdentifier)
            {
                SynchroniseCompositeSessionContainerParameters();
            }
        }

        private IParameterSetController Add(IParameterSet parameterSet, ParameterSetModel parameterSetModel, bool isBackground)
        {
            // A refused add returns null and uses up no colour.
            if (!CanAddParameters || AllSets.Count >= MaximumNumberOfParameters)
            {
                return null;
            }

            var model = parameterSetModel ?? new ParameterSetModel { Identifier = parameterSet.Identifier, ParentIdentity = display?.Identity };
            // Colours cycle: the nth set added gets system colour n modulo the number of colours.
            var parameterSetController = new ParameterSetController(parameterSet, model,
                AtlasColors.AtlasSystemColours[colorIndex++ % AtlasColors.AtlasSystemColours.Length]) { IsBackgroundParameter = isBackground };
            lock (setsLock)
            {
                sets = sets.Append(parameterSetController).ToList();
            }

            // A restored model may already be on the display, so it is added only once.
            if (display != null && !display.ParameterSets.Contains(model))
            {
                display.ParameterSets.Add(model);
            }

            // The set is in the list before its controllers are made, so ParameterControllerAdded
            // listeners can find it through GetParentParameterSetController.
            AddParameterControllers(parameterSetController);
            ParameterSetControllerAdded?.Invoke(this, new ParameterSetControllerEventArgs(parameterSetController));
            Updated?.Invoke(this, EventArgs.Empty);
            return parameterSetController;
        }

        /// <summary>
        /// Adds to the set a parameter controller for each composite session of the provider's set, the primary session's
        /// first (each session's own parameter where it has one; its model the set model's at that position); with no
        /// set loaded, one for the parameter's own session.
        /// </summary>
        private void AddParameterControllers(ParameterSetController parameterSetController)
        {
            // A set that is itself a parameter is used as it is. Otherwise its first parameter
            // stands for it when finding the set of sessions.
            var parameter = parameterSetController.ParameterSet as IParameter ?? parameterSetController.ParameterSet.Parameters?.FirstOrDefault();
            var container = GetContainer(parameter);
            // The last set found is remembered, so a later lookup can fall back to it once the
            // given set is gone.
            readContainer = container ?? readContainer;
            // Ordering by IsPrimary descending puts the primary session first and keeps the order
            // of the others.
            var sessions = container?.CompositeSessions.OrderByDescending(s => s.IsPrimary).ToList() ?? new List<ICompositeSessionController>();
            // With no set loaded, one controller is made for the parameter's own session, or none
            // when there is no parameter.
            var count = container == null ? (parameter == null ? 0 : 1) : sessions.Count;
            var model = parameterSetController.Model;
            for (var i = 0; i < count; i++)
            {
                var session = container == null ? null : sessions[i];
                // A session without a parameter of this identifier falls back to the set's
                // parameter. The controller's session key is then redirected to that session
                // below.
                var sessionParameter = session?.GetParameterByIdentifier(parameterSetController.Identifier) ?? parameter;
                if (sessionParameter == null)
                {
                    continue;
                }

                // The i-th model parameter belongs to the i-th session. Where no model exists at
                // that position, the new controller's model is appended.
                var parameterModel = i < model.Parameters.Count ? model.Parameters[i] : null;
                var parameterController = parameterControllerFactory.Create(sessionParameter, scopeIdentity, modelController,
                    parameterSetController.Color, workbook, parameterModel);
                if (parameterModel == null)
                {
                    model.Parameters.Add(parameterController.Model);
                }

                if (session != null && session.Key != sessionParameter.CompositeSessionKey)
                {
                    parameterController.CompositeSessionKey = session.Key;
                }

                // The controller gets the provider's current mode and axis mapping, so it matches
                // the controllers made earlier.
                parameterController.SampleMode = sampleMode;
                parameterController.AxisMappingInstance = xAxisMappingInstance;
                parameterSetController.AddParameterController(parameterController);
                ParameterControllerAdded?.Invoke(this, new ParameterControllerEventArgs(parameterController, parameterSetController));
            }
        }

        /// <summary>
        /// Gives each display set (container) a batch of the results read for its linked parameters.
        /// </summary>
        private void HandOutResults(IDictionary<Guid, IBatchSampleDataResultContainer> dataResultContainers,
            Func<IParameterController, IDataResultBase> read)
        {
            foreach (var container in dataResultContainers)
            {
                List<IParameterController> linked;
                lock (links)
                {
                    // The list is copied under the lock and read outside it, so slow reads never
                    // hold the lock. A display set with no links gets an empty batch.
                    linked = links.TryGetValue(container.Key, out var list) ? list.ToList() : new List<IParameterController>();
                }

                // Results are in the same order as the linked controllers they pair with.
                var results = linked.Select(read).ToList();
                container.Value.SetDataResult(new BatchSampleDataResult(linked, results));
            }
        }
    }
}
