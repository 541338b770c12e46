/*
 * Keeps the scatterplot's ordered list of display sets in step with the parameter sets, composite
 * sessions, colours and selection that the parameter set provider owns. A parameter set enters
 * through AddParameterSetController, which works out one target display index from the position
 * and session count cached on its first parameter. Each of its parameters then goes through the
 * AddParameterController overloads and AddParameter into a free, marked or newly created display
 * set, and is linked back in the provider. Display sets are held twice: in a dictionary by
 * instance identifier and in a list that is replaced, never edited, under a lock. A matching
 * view-model collection is kept beside them. Events from each display set are hooked on add and
 * unhooked on removal. After adds and removals the code aims to leave one empty display set
 * available, renumbering display indexes from zero when sets are removed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;

using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Plugins.Scatterplot.Extensions;
using ZenteRix.Plugins.Scatterplot.Input;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Platform;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    /// <summary>
    /// Central owner of display set lifetime. It creates sets through the factory, registers them,
    /// hands out colours, mirrors display set events to its own listeners, and disposes the sets on
    /// removal or disposal.
    /// </summary>
    internal sealed class ScatterplotDisplaySetProvider : DisposableBase, IScatterplotDisplaySetProvider, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Pool of colours that are taken and released as display sets gain their first parameter,
        /// change colour or are removed.
        /// </summary>
        private readonly ISystemColorProvider colorProvider;
        private readonly IScatterplotDisplaySetFactory displaySetFactory;
        /// <summary>
        /// Mirrors DisplaySets for lookups by instance identifier. AddDisplaySet and
        /// RemoveDisplaySet use it as the gate: a set that is not in the dictionary is never added
        /// to or removed from the list.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IScatterplotDisplaySet> displaySetsByInstanceId;
        private readonly IScatterplotDisplaySetViewModelFactory displaySetViewModelFactory;
        /// <summary>
        /// Handed to BindingOperations.EnableCollectionSynchronization so WPF bindings can
        /// coordinate access to DisplaySetViewModels with this lock.
        /// </summary>
        private readonly object displaySetViewModelsLock = new object();
        /// <summary>
        /// Serialises the copy-and-replace updates of DisplaySets in AddDisplaySet and
        /// RemoveDisplaySet.
        /// </summary>
        private readonly object displaySetsLock = new object();
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Protects the test-and-set of isSelectingParameterSets in
        /// HandleDisplaySetParameterIsSelected.
        /// </summary>
        private readonly object isSelectingParameterSetsLock = new object();
        /// <summary>
        /// Colours remembered per display position. SetDisplaySetColors and
        /// UpdateUsedDisplaySetColors fill it, and GetNextColor reuses an entry by position before
        /// falling back to the pool.
        /// </summary>
        private AtlasColor[] displaySetColors;
        /// <summary>
        /// Whole-list snapshot. Writers build a new list and assign it, so a caller enumerating the
        /// old list is not disturbed by a concurrent add or remove.
        /// </summary>
        private IReadOnlyList<IScatterplotDisplaySet> displaySets;
        /// <summary>
        /// True while a parameter-selection notification is being processed, so nested
        /// notifications return at once.
        /// </summary>
        private bool isSelectingParameterSets;
        /// <summary>
        /// Set to null in OnDisposeManagedResources.
        /// </summary>
        private IParameterSetProvider parameterSetProvider;
        private bool useParameterColors;
        private bool useZAxis;

        /// <summary>
        /// Dependencies are injected, but the colour pool is created here. The list starts empty,
        /// so the first AddParameterController call finds no free slot and creates a display set.
        /// </summary>
        public ScatterplotDisplaySetProvider(ILogger logger, ISignalBus signalBus, IScatterplotDisplaySetFactory displaySetFactory, IScatterplotDisplaySetViewModelFactory displaySetViewModelFactory, IParameterSetProvider parameterSetProvider)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.displaySetFactory = displaySetFactory;
            this.displaySetViewModelFactory = displaySetViewModelFactory;
            this.parameterSetProvider = parameterSetProvider;

            colorProvider = new SystemColorProvider();
            displaySetsByInstanceId = new ConcurrentDictionary<Guid, IScatterplotDisplaySet>();
            DisplaySets = new List<IScatterplotDisplaySet>();
            DisplaySetViewModels = new ObservableCollection<IScatterplotDisplaySetViewModel>();
            // Only the view-model collection is registered for cross-thread binding. DisplaySets
            // itself is exposed as a read-only snapshot.
            BindingOperations.EnableCollectionSynchronization(DisplaySetViewModels, displaySetViewModelsLock);
        }

        /// <summary>
        /// Four of these events (ParameterAdded, ParameterRemoved, ParametersSwapped, Synchronised)
        /// forward events of single display sets. The others report changes this provider makes to
        /// its own list, indexes or colours.
        /// </summary>
        public event EventHandler<IdentifierEventArgs<Guid>> ScatterplotDisplaySetAdded;
        public event EventHandler ScatterplotDisplaySetIndexesRefreshed;
        public event EventHandler<DisplaySetParameterAddedEventArgs> ScatterplotDisplaySetParameterAdded;
        public event EventHandler<IdentifierEventArgs<Guid>> ScatterplotDisplaySetParameterRemoved;
        public event EventHandler ScatterplotDisplaySetParametersSwapped;
        public event EventHandler<IdentifierEventArgs<Guid>> ScatterplotDisplaySetRemoved;
        public event EventHandler<ValueChangedEventArgs<AtlasColor[]>> ScatterplotDisplaySetsColorsChanged;
        public event EventHandler<IdentifierEventArgs<Guid>> ScatterplotDisplaySetSynchronised;
        public event PropertyChangedEventHandler PropertyChanged;

        public IReadOnlyList<IScatterplotDisplaySet> DisplaySets
        {
            get => displaySets;
            // Each replacement raises PropertyChanged for DisplaySets, so bindings see the new
            // list rather than an in-place edit.
            private set
            {
                displaySets = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<IScatterplotDisplaySetViewModel> DisplaySetViewModels { get; }
        /// <summary>
        /// Re-exposes the base flag publicly for the interface.
        /// </summary>
        public bool IsDisposed => base.IsDisposed;
        /// <summary>
        /// Set from outside. RemoveDisplaySet reads it to decide whether the remembered colours are
        /// rebuilt after a removal.
        /// </summary>
        public bool IsUserDeletingParameter { get; set; }

        /// <summary>
        /// Setting the current value does nothing. A change pushes the flag to every existing
        /// display set.
        /// </summary>
        public bool UseParameterColors
        {
            get => useParameterColors;
            set
            {
                if (useParameterColors == value)
                {
                    return;
                }

                useParameterColors = value;
                OnUseParameterColorsChanged();
            }
        }

        /// <summary>
        /// A change can remove Z parameters and whole parameter sets; see OnUseZAxisChanged.
        /// </summary>
        public bool UseZAxis
        {
            get => useZAxis;
            set
            {
                if (useZAxis == value)
                {
                    return;
                }

                useZAxis = value;
                OnUseZAxisChanged();
            }
        }

        public void AddParameterController(IParameterController parameterController, int targetDisplaySetIndex, bool newDisplaySetToUseZAxis, bool newDisplaySetToUseParameterColors)
        {
            // A set with a non-negative TargetIndex has been marked to receive a parameter at that
            // slot, so it takes precedence over any slot search.
            IScatterplotDisplaySet displaySet = DisplaySets.FirstOrDefault(displaySet => displaySet.TargetIndex >= 0);

            if (displaySet == null)
            {
                // With no marked set, a parameter already shown in a display set of its own
                // session is not added again. The first display set is selected instead.
                if (IsParameterAlreadyLoaded(parameterController))
                {
                    // If the parameter is already loaded in the Scatterplot, just select 1st Display set
                    SelectFirstDisplaySet();
                    return;
                }

                // May return null when no display set fits. AddParameter then creates an empty set
                // and calls back into this method.
                displaySet = GetNextFreeSlot(parameterController, targetDisplaySetIndex);
            }

            IParameterController primaryParameterController = parameterSetProvider.ParameterSetControllers.GetPrimaryParameterController(parameterController);

            // Copies the slot index cached on the primary controller, so this parameter is placed
            // at the same X, Y or Z slot as its primary.
            if (primaryParameterController != null && primaryParameterController.Model.TryGetValue(Constants.ScatterplotParameterController.ScatterplotDisplaySetParameterIndex, out int indexCachedInParameter))
            {
                parameterController.Model.SetValue(Constants.ScatterplotParameterController.ScatterplotDisplaySetParameterIndex, indexCachedInParameter);
            }

            // The out value is unused; only the presence of the key matters. Missing display
            // limits are seeded from the primary controller when there is one, without raising
            // change notifications.
            if (!parameterController.Model.TryGetValue(ParameterModelProperties.DisplayMaximum, out double dummy))
            {
                parameterController.Model.SetValueWithoutNotify(ParameterModelProperties.DisplayMaximum, primaryParameterController != null ? primaryParameterController.DisplayMaximum : parameterController.DisplayMaximum);
            }

            if (!parameterController.Model.TryGetValue(ParameterModelProperties.DisplayMinimum, out dummy))
            {
                parameterController.Model.SetValueWithoutNotify(ParameterModelProperties.DisplayMinimum, primaryParameterController != null ? primaryParameterController.DisplayMinimum : parameterController.DisplayMinimum);
            }

            // Runs after the seeding above, so the limit checks always see both display limits in
            // the model.
            CheckMaxAndMinPropertyValues(parameterController, primaryParameterController);

            AddParameter(parameterController, displaySet, targetDisplaySetIndex, newDisplaySetToUseZAxis, newDisplaySetToUseParameterColors);
        }

        /// <summary>
        /// A parameter set with no parameters is ignored. Otherwise one target display index is
        /// computed for the whole set. Each parameter, one per composite session, is then placed at
        /// that index plus its running compare index. Example: target 2 with three available
        /// sessions places the parameters in display sets 2, 3 and 4.
        /// </summary>
        public void AddParameterSetController(IParameterSetController parameterSetController, bool newDisplaySetToUseZAxis, bool newDisplaySetToUseParameterColors)
        {
            if (!parameterSetController.ParameterControllers.Any())
            {
                return;
            }

            // Besides the index, this may report that a display set must have the slot
            // indexToReplace overwritten, for a first opening that follows an existing selection.
            int targetDisplaySetIndex = FindTargetDisplaySetIndexForParameterSetController(parameterSetController, out bool replaceParameterInDisplaySet, out int indexToReplace);
            // Counts only parameters that were actually added, so sessions that are not available
            // leave no gap in the display indexes.
            int compareSessionIndex = 0;

            foreach (IParameterController parameterController in parameterSetController.ParameterControllers)
            {
                // Set the SessionCount in the parameter model
                parameterController.Model.SetValueWithoutNotify(Constants.ScatterplotParameterController.SessionsCount, GetAvailableCompositeSessionCount(parameterSetController));

                // Determine parameter should be added to display set
                if (CompositeSessionIsAvailable(parameterController.CompositeSessionKey))
                {
                    AddParameterController(parameterController, targetDisplaySetIndex, compareSessionIndex, replaceParameterInDisplaySet, indexToReplace, newDisplaySetToUseZAxis, newDisplaySetToUseParameterColors);

                    // With a target of -1, the compare index stays 0, so every parameter is passed
                    // -1 and placed by the free-slot search instead of at consecutive indexes.
                    if (targetDisplaySetIndex != -1)
                    {
                        compareSessionIndex++;
                    }
                }
                else
                {
                    logger.Debug($"Not adding {parameterController.Name}, because its session {parameterController.CompositeSessionKey} is not available.");
                }
            }

            // Remove the empty display set left by the maximum parameter count (if any)
            RemoveEmptyDisplaySets();
        }

        /// <summary>
        /// Only display sets of the given session that have no parameters, or have nothing in the
        /// first two slots, lose their data result and contents. Sets still holding an X or Y
        /// parameter are left untouched.
        /// </summary>
        public void Clear(CompositeSessionKey compositeSessionKey)
        {
            foreach (IScatterplotDisplaySet scatterplotDisplaySet in DisplaySets.Where(x => x.CompositeSessionKey == compositeSessionKey))
            {
                if (scatterplotDisplaySet.ParameterControllers.Count == 0 || (scatterplotDisplaySet.ParameterControllers[0] == null && scatterplotDisplaySet.ParameterControllers[1] == null))
                {
                    scatterplotDisplaySet.SetDataResult(null);
                    scatterplotDisplaySet.Clear();
                }
            }
        }

        /// <summary>
        /// Linear search in list order that returns the first set containing a controller with that
        /// instance identifier. Empty slots are null and are skipped. Returns null when nothing
        /// matches.
        /// </summary>
        public IScatterplotDisplaySet FindDisplaySetByParameterControllerIdentifier(Guid instanceIdentifier)
        {
            foreach (IScatterplotDisplaySet displaySet in DisplaySets)
            {
                if (displaySet.ParameterControllers.Any(p => p != null && p.InstanceIdentifier == instanceIdentifier))
                {
                    return displaySet;
                }
            }

            return null;
        }

        /// <summary>
        /// Dictionary lookup; returns null for an unknown identifier.
        /// </summary>
        public IScatterplotDisplaySet GetDisplaySet(Guid instanceIdentifier)
        {
            return displaySetsByInstanceId.TryGetValue(instanceIdentifier, out IScatterplotDisplaySet result)
                ? result
                : null;
        }

        [SuppressMessage(category: "Major Code Smell", checkId: "S3776:Cognitive Complexity of methods should not be too high", Justification = Constants.FixThisAtSomeTimeJustificationMessage)]
        public IParameterController GetDisplaySetParameterForDataPointMode(Guid instanceIdentifier, ScatterplotDataPointMode dataPointMode)
        {
            if (!displaySetsByInstanceId.TryGetValue(instanceIdentifier, out IScatterplotDisplaySet displaySet))
            {
                return null;
            }

            switch (dataPointMode)
            {
                case ScatterplotDataPointMode.AllSamples:
                    IParameterController controllerWithSmallestInterval = null;
                    foreach (IParameterController p in displaySet.ParameterControllers)
                    {
                        if (p == null || !p.IsAvailable)
                        {
                            continue;
                        }

                        // An available parameter replaces the current pick if the pick has a zero
                        // interval and this one has a positive interval. Example: intervals 0, 0.2
                        // and 0.1 in slot order give 0, then 0.2, then 0.1. If every available
                        // parameter has interval 0, the first one is kept.
                        if (controllerWithSmallestInterval == null || ((controllerWithSmallestInterval.Interval == 0) && (p.Interval > 0)))
                        {
                            controllerWithSmallestInterval = p;
                        }
                        else if ((p.Interval < controllerWithSmallestInterval.Interval) && (p.Interval > 0))
                        {
                            // Get the parameter with the smallest interval, skip over 0 interval AKA async parameters so we don't disable the boxes picker
                            controllerWithSmallestInterval = p;
                        }
                    }

                    return controllerWithSmallestInterval;

                case ScatterplotDataPointMode.XParameter:
                    return GetParameterControllerIfAvailable(displaySet, requiredIndex: 0);

                case ScatterplotDataPointMode.YParameter:
                    return GetParameterControllerIfAvailable(displaySet, requiredIndex: 1);

                case ScatterplotDataPointMode.ZParameter:
                    // Z mode falls back to the X parameter when there is no available Z parameter.
                    IParameterController zParameterController = GetParameterControllerIfAvailable(displaySet, requiredIndex: 2);
                    return zParameterController ?? GetParameterControllerIfAvailable(displaySet, requiredIndex: 0);

                default:
                    return null;
            }
        }

        /// <summary>
        /// The count check makes a two-slot set return null for slot 2 rather than indexing past
        /// its end. Unavailable or empty slots also give null.
        /// </summary>
        private static IParameterController GetParameterControllerIfAvailable(IScatterplotDisplaySet displaySet, int requiredIndex)
        {
            if (displaySet.ParameterControllers.Count() > requiredIndex)
            {
                IParameterController parameterController = displaySet.ParameterControllers[requiredIndex];
                if (parameterController != null && parameterController.IsAvailable)
                {
                    return parameterController;
                }
            }

            return null;
        }

        public void OnCompositeSessionColorChanged(ICompositeSessionController compositeSession)
        {
            // Outside compare mode, session colour changes do not affect display set colours.
            if (parameterSetProvider.CompositeSessionContainerController.InCompareMode)
            {
                foreach (IScatterplotDisplaySet displaySet in DisplaySets.Where(displaySet => displaySet.CompositeSessionKey == compositeSession.Key))
                {
                    displaySet.ConfiguredColor = compositeSession.Color;
                }
            }
        }

        /// <summary>
        /// Rebuilds the order of parameter sets from the scatterplot. Display sets are walked in
        /// list order, and each parent parameter set is recorded once, at the first display index
        /// where it appears. Example: set A in displays 0 and 2 and set B in display 1 give the
        /// order [A, B] with positions [0, 1].
        /// </summary>
        public void ReconcileParameterSetOrder()
        {
            var parameterSetControllers = new List<IParameterSetController>();
            var displaySetPositions = new List<int>();

            // Find out which parameter set each parameter belongs to.  Enforce that each parameter set contributes only once to the scatterplot.
            foreach (IScatterplotDisplaySet displaySet in DisplaySets)
            {
                foreach (IParameterController param in displaySet.ParameterControllers.Where(p => p != null))
                {
                    IParameterSetController parameterSetController = parameterSetProvider.GetParentParameterSetController(param);
                    if (parameterSetController != null && parameterSetControllers.All(p => p.InstanceIdentifier != parameterSetController.InstanceIdentifier))
                    {
                        parameterSetControllers.Add(parameterSetController);
                        displaySetPositions.Add(displaySet.DisplayIndex);
                    }
                }
            }

            // Reorder the parameter sets based on their out-of-order index values.
            for (int i = 0; i < parameterSetControllers.Count; i++)
            {
                // Position i in the recorded order becomes the set's new place in the provider.
                parameterSetProvider.ReorderParameters(parameterSetControllers[i], i);

                // We are initializing unselected compositesessions to -1 so they are placed at the end when opening the page
                // We don't want to record this position change (when in compare mode position in the scatterplot is determined by
                // the location in the composite session list so recording position changes isn't needed)
                if (!parameterSetProvider.CompositeSessionContainerController.InCompareMode)
                {
                    // The position is stored on the first parameter of the set. That is the
                    // parameter GetIndexFirstTimeOpening reads the same key from.
                    parameterSetControllers[i].ParameterControllers[0].Model.SetValueWithoutNotify(Constants.ScatterplotParameterController.ScatterplotDisplaySetPosition, displaySetPositions[i]);
                }
            }
        }

        /// <summary>
        /// Unlinks the controller from every non-empty display set that holds it, then restores the
        /// status and the single empty set. A removal in a display set may raise ParameterRemoved,
        /// whose handler also runs RemoveEmptyDisplaySets, so DisplaySets is read afresh on each
        /// pass.
        /// </summary>
        public void RemoveAndUnlinkParameterController(IParameterController parameterController)
        {
            for (int i = DisplaySets.Count - 1; i >= 0; i--)
            {
                IScatterplotDisplaySet displaySet = DisplaySets[i];
                if (!displaySet.IsEmpty && displaySet.ParameterControllers.Contains(parameterController))
                {
                    parameterSetProvider.UnlinkParameter(displaySet.InstanceIdentifier, parameterController.InstanceIdentifier);
                    displaySet.RemoveParameter(parameterController.InstanceIdentifier);
                }
            }

            CheckForIncompleteDisplaySets();
            RemoveEmptyDisplaySets();
        }

        public void RemoveDisplaySet(IScatterplotDisplaySet scatterplotDisplaySet)
        {
            // Removing from the dictionary first makes a repeated call for the same set log and
            // return without touching the list, the view models or the colours.
            if (!displaySetsByInstanceId.TryRemove(scatterplotDisplaySet.InstanceIdentifier, out IScatterplotDisplaySet displaySet))
            {
                logger.Error("Scatterplot DisplaySet not found for RemoveDisplaySet: {0}", scatterplotDisplaySet.InstanceIdentifier);
                return;
            }

            // Also disposes the display set, so removed sets are not reused.
            UnsubscribeFromDisplaySetEvents(displaySet);

            lock (displaySetsLock)
            {
                DisplaySets = DisplaySets.Where(ds => ds.InstanceIdentifier != scatterplotDisplaySet.InstanceIdentifier).ToList();
            }

            if (IsUserDeletingParameter)
            {
                // Only update display set colors if the deletion was initiated by the user
                UpdateUsedDisplaySetColors();
            }

            // The list already excludes the removed set, so its own colour does not count as still
            // in use. The colour goes back to the pool only if no remaining set shows it.
            ReleaseColorIfNotInUseByOtherDisplaySets(displaySet.ConfiguredColor);

            // View models are matched by display set reference, not by identifier.
            IScatterplotDisplaySetViewModel vm = DisplaySetViewModels.FirstOrDefault(vm => vm.DisplaySet == displaySet);
            if (vm != null)
            {
                DisplaySetViewModels.Remove(vm);
            }

            var eventArgs = new IdentifierEventArgs<Guid>(displaySet.InstanceIdentifier);
            ScatterplotDisplaySetRemoved?.Invoke(this, eventArgs);
        }

        public void RemoveParameterController(IParameterController parameterController)
        {
            // Goes through the parameter set provider rather than removing from display sets
            // directly.
            parameterSetProvider.RemoveParameterController(parameterController, true);
        }

        public void RemoveParameterControllers(IEnumerable<IParameterController> parameterControllers)
        {
            RemoveDisplaySetParameters(parameterControllers);
        }

        /// <summary>
        /// Makes sure one complete display set is selected when possible. If there is no complete
        /// set, incomplete ones are only deselected and nothing is selected.
        /// </summary>
        public void SelectAvailableDisplaySet()
        {
            // A display set might be represented in the combo box, but not have all the plot samples for the process (EC is the canonical example; it might have 1 Hz and 5 Hz, and only have one of them). Handle that.

            // It has to have at least one plot samples for the process. So it has to have at least one member.
            if (displaySets.Where(a => a.IsComplete && a.IsSelected).Count() == 1)
            {
                // Already have selected a combination, nothing to do.
                return;
            }

            // Unselect all incomplete display sets.
            foreach (IScatterplotDisplaySet b in displaySets.Where(a => !a.IsComplete && a.IsSelected))
            {
                b.IsSelected = false;
            }

            // The first complete set in list order wins, whatever its display index.
            IScatterplotDisplaySet selected = displaySets.FirstOrDefault(a => a.IsComplete);

            if (selected != null)
            {
                selected.IsSelected = true;
            }
        }

        /// <summary>
        /// Keeps the array reference as given. GetNextColor and AddDisplaySet read it by position.
        /// </summary>
        public void SetDisplaySetColors(AtlasColor[] colors)
        {
            displaySetColors = colors;
        }

        /// <summary>
        /// Removes empty display sets that are not at the highest display index, renumbers the rest
        /// and rewrites every parameter's cached position. Example: indexes 0 (A), 1 (empty), 2
        /// (B), 3 (empty) give a max of 3. Set 1 is removed, the rest become A 0, B 1 and empty 2,
        /// and A's and B's parameters store positions 0 and 1.
        /// </summary>
        public void RemoveEmptySets()
        {
            int displaySetMaxDisplayIndexNumber = displaySets.MaxBy(x => x.DisplayIndex).DisplayIndex;

            // CheckForEmptyDisplayIndexes
            IEnumerable<IScatterplotDisplaySet> emptyDisplaySets;
            if (!GetDisplaySetGaps(displaySetMaxDisplayIndexNumber, out emptyDisplaySets))
            {
                // With no gaps nothing changes, and cached positions are not rewritten.
                return;
            }

            foreach (IScatterplotDisplaySet emptyDisplaySet in emptyDisplaySets)
            {
                RemoveDisplaySet(emptyDisplaySet);
            }

            ResetDisplaySetIndexes();

            // We need at least one empty display set available for parameters added after we open the Scatterplot
            if (DisplaySets.Count == 0 || !DisplaySets.Any(a => a.IsEmpty))
            {
                AddEmptyScatterplotDisplaySet(null, UseZAxis, UseParameterColors);
            }

            // The position written is the set's place in the list, which matches DisplayIndex
            // after the renumbering above.
            var displaySetIndex = 0;

            foreach (IReadOnlyList<IParameterController> parameterControllers in DisplaySets.Select(x => x.ParameterControllers))
            {
                foreach (IParameterController parameterController in parameterControllers)
                {
                    if (parameterController == null)
                    {
                        continue;
                    }

                    parameterController.SetScatterplotDisplaySetPosition(displaySetIndex);
                }

                displaySetIndex++;
            }
        }

        internal bool GetDisplaySetGaps(int currentMaxDisplaySet, out IEnumerable<IScatterplotDisplaySet> emptyDisplaySets)
        {
            // Materialised with ToArray, so RemoveDisplaySet replacing DisplaySets cannot change
            // what the caller iterates.
            emptyDisplaySets = DisplaySets
                .Where(scatterplotDisplaySet => IsDisplayEmptyInTheMiddle(scatterplotDisplaySet, currentMaxDisplaySet)).ToArray();

            return emptyDisplaySets.Any();
        }

        /// <summary>
        /// Rescales a cached display position when more sessions are available than when it was
        /// cached. Up to two available sessions simply multiply: available 2 with position 3 gives
        /// 6. Above that, integer division runs first: position 6, previous count 2, available 3
        /// gives 6 / 2 * 3 = 9, and position 5 gives 5 / 2 * 3 = 6 because 5 / 2 truncates to 2.
        /// </summary>
        internal static int SetIndexForIncreasedSessionCount(int availableSessionsCount, int previousSessionsCount, int previousCachedPosition)
        {
            // Have to add one parameter so we need to Multply Z by 2
            if (availableSessionsCount <= 2)
            {
                return availableSessionsCount * previousCachedPosition;
            }

            // A zero previous count cannot be divided back, so it maps to 0 as in the decreased case.
            if (previousSessionsCount == 0)
            {
                return 0;
            }

            // Sessions have been added to composite and have moved index. Need to divide BACK FIRST!
            return previousCachedPosition / previousSessionsCount * availableSessionsCount;
        }

        /// <summary>
        /// Rescales a cached position when fewer sessions are available. A position or previous
        /// count of zero gives 0, and zero available sessions keep the cached position. Example:
        /// position 6, previous count 3, available 2 gives 6 / 3 * 2 = 4.
        /// </summary>
        internal static int SetIndexForDecreasedSessionCount(int availableSessionsCount, int previousSessionsCount, int previousCachedPosition)
        {
            if (previousCachedPosition == 0 || previousSessionsCount == 0)
            {
                return 0;
            }

            if (availableSessionsCount == 0)
            {
                return previousCachedPosition;
            }

            return previousCachedPosition / previousSessionsCount * availableSessionsCount;
        }

        /// <summary>
        /// Strictly greater, so equal counts go through IsTheSameSetup before this is reached.
        /// </summary>
        internal static bool IsSessionCountIncreased(int previousSessionsCount, int availableSessionCount)
        {
            return availableSessionCount > previousSessionsCount;
        }

        /// <summary>
        /// Only -1 is mapped to 0; other values pass through unchanged.
        /// </summary>
        internal static int ValidateNegativeIndex(int targetIndex)
        {
            // netative 1 is valid
            return (targetIndex == -1)
                ? 0
                : targetIndex;
        }

        /// <summary>
        /// Maps -1 to 0, then clamps against the current display sets.
        /// </summary>
        internal int ValidateTargetIndex(int targetIndex)
        {
            // controller has a better chance of having a target index at the correct position
            targetIndex = ValidateNegativeIndex(targetIndex);
            targetIndex = ValidateIndexForAvailableDisplays(displaySets, targetIndex);

            return targetIndex;
        }

        [SuppressMessage(category: "Performance", checkId: "AvoidDoingMultipleIterationsOverSameIEnumerableAnalyzer:Avoid doing multiple iterations over the same IEnumerable", Justification = Constants.FixThisAtSomeTimeJustificationMessage)]
        internal static int ValidateIndexForAvailableDisplays(IReadOnlyList<IScatterplotDisplaySet> displaySetsList, int targetDisplaySetIndex)
        {
            if (displaySetsList.Count > targetDisplaySetIndex)
            {
                if (displaySetsList[targetDisplaySetIndex].IsComplete == false)
                {
                    return targetDisplaySetIndex;
                }

                //// the target is the last available index
                return displaySetsList.MaxBy(x => x.DisplayIndex).DisplayIndex;
            }

            // valid index at this point is >= 1
            int currentMaxDisplaySetIndex = displaySetsList.Count <= 0
                ? 0
                : displaySetsList.MaxBy(x => x.DisplayIndex).DisplayIndex < targetDisplaySetIndex ? displaySetsList.MaxBy(x => x.DisplayIndex).DisplayIndex : targetDisplaySetIndex;

            return currentMaxDisplaySetIndex;
        }

        [SuppressMessage(category: "Major Code Smell", checkId: "S1110:Redundant pairs of parentheses should be removed", Justification = Constants.FixThisAtSomeTimeJustificationMessage)]
        private static bool IsDisplayEmptyInTheMiddle(IScatterplotDisplaySet displaySet, int currentMaxDisplaySet)
        {
            // We need to remove one empty display set. We always need one empty display set.
            return (displaySet.IsEmpty && (displaySet.DisplayIndex != currentMaxDisplaySet)) == true;
        }

        /// <summary>
        /// Releases the provider reference and disposes every display set. DisplaySets is null
        /// afterwards.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            parameterSetProvider = null;
            displaySetsByInstanceId.Clear();
            foreach (IScatterplotDisplaySet displaySet in DisplaySets)
            {
                displaySet.Dispose();
            }

            DisplaySets = null;
        }

        private void AddDisplaySet(IScatterplotDisplaySet scatterplotDisplaySet)
        {
            // A duplicate instance identifier is logged and the set is not added anywhere.
            if (!displaySetsByInstanceId.TryAdd(scatterplotDisplaySet.InstanceIdentifier, scatterplotDisplaySet))
            {
                logger.Error("Scatterplot DisplaySet not found for AddDisplaySet: {0}", scatterplotDisplaySet.InstanceIdentifier);
                return;
            }

            lock (displaySetsLock)
            {
                // Set up change notification
                DisplaySets = new List<IScatterplotDisplaySet>(DisplaySets) { scatterplotDisplaySet };
            }

            // Handle case of change in number of display sets by resetting them, since we don't have to worry about persistence.
            if ((displaySetColors != null) && (DisplaySets.Count > displaySetColors.Length))
            {
                // Only runs when there are more display sets than remembered colours, so the array
                // is rebuilt from the current set colours.
                UpdateUsedDisplaySetColors();
            }

            DisplaySetViewModels.Add(displaySetViewModelFactory.Create(scatterplotDisplaySet, this));

            var eventArgs = new IdentifierEventArgs<Guid>(scatterplotDisplaySet.InstanceIdentifier);
            // Raised before the handlers are hooked, so changes a listener makes to the new set do
            // not reach this provider's handlers.
            ScatterplotDisplaySetAdded?.Invoke(this, eventArgs);

            SubscribeToDisplaySetEvents(scatterplotDisplaySet);
        }

        /// <summary>
        /// Creates a display set only when none exists or every existing set holds parameters. With
        /// an empty set already present this is a no-op.
        /// </summary>
        private void AddEmptyScatterplotDisplaySet(int? targetDisplaySetPosition, bool newDisplaySetToUseZAxis, bool newDisplaySetToUseParameterColors)
        {
            IReadOnlyList<IScatterplotDisplaySet> localDisplaySetsList = DisplaySets;

            // True only when the list is non-empty and none of its sets is empty.
            bool hasNonEmptyDisplaySets = localDisplaySetsList.Any() && localDisplaySetsList.All(x => !x.IsEmpty);
            if (hasNonEmptyDisplaySets || !localDisplaySetsList.Any())
            {
                // If there is no empty display set yet, we need to create one.
                CreateScatterplotDisplaySet(targetDisplaySetPosition, newDisplaySetToUseZAxis, newDisplaySetToUseParameterColors);
            }
        }

        /// <summary>
        /// Places one parameter in a display set. The three branches cover no set found, a full set
        /// and a set with room.
        /// </summary>
        private void AddParameter(IParameterController parameterController, IScatterplotDisplaySet scatterplotDisplaySet, int targetDisplaySetPosition, bool newDisplaySetToUseZAxis, bool newDisplaySetToUseParameterColors)
        {
            if (scatterplotDisplaySet == null)
            {
                // Creates an empty set at the requested position, then re-enters the public
                // AddParameterController, which can now find that set. The return keeps the steps
                // below from running twice.
                AddEmptyScatterplotDisplaySet(targetDisplaySetPosition, newDisplaySetToUseZAxis, newDisplaySetToUseParameterColors);
                AddParameterController(parameterController, targetDisplaySetPosition, newDisplaySetToUseZAxis, newDisplaySetToUseParameterColors);
                return;
            }
            else if (scatterplotDisplaySet.IsComplete)
            {
                // Can't place it in this set, create a new one for it.
                parameterSetProvider.RemoveParameterSetController(parameterSetProvider.GetParentParameterSetController(scatterplotDisplaySet.ParameterControllers[scatterplotDisplaySet.TargetIndex]));
                // The full set's parameter set at the marked slot is removed from the provider
                // before the placement is retried.
                AddParameterController(parameterController, targetDisplaySetPosition, newDisplaySetToUseZAxis, newDisplaySetToUseParameterColors);
            }
            else
            {
                int targetIndex = scatterplotDisplaySet.TargetIndex;
                if (targetIndex == -1)
                {
                    // With no marked slot, the display set chooses the slot for a first parameter.
                    targetIndex = scatterplotDisplaySet.ParameterControllers.GetIndexForFirstParameter(parameterController);
                }

                // A slot index cached on the parameter overrides the choice when the set reports
                // that slot as free.
                if (parameterController.Model.TryGetValue(Constants.ScatterplotParameterController.ScatterplotDisplaySetParameterIndex, out int result) && scatterplotDisplaySet.IsDisplaySetSlotAvailable(result))
                {
                    targetIndex = result;
                }

                scatterplotDisplaySet.AddParameter(parameterController, targetIndex);
                parameterSetProvider.LinkParameter(scatterplotDisplaySet.InstanceIdentifier, parameterController, targetIndex);
                // After a set gains a parameter, another empty set is created if none is left.
                AddEmptyScatterplotDisplaySet(null, newDisplaySetToUseZAxis, newDisplaySetToUseParameterColors);

                parameterController.SetScatterplotDisplaySetPosition(scatterplotDisplaySet.DisplayIndex);
                CheckForIncompleteDisplaySets();
            }

            // position is not set when in compare mode.  In compare mode position is determined by the location of the set in the compare list of samples.
            if (!parameterSetProvider.CompositeSessionContainerController.InCompareMode)
            {
                // cache Y parameter index position value in the parameter model
                parameterController.Model.SetValue(Constants.ScatterplotParameterController.ScatterplotDisplaySetPosition, scatterplotDisplaySet.DisplayIndex);
            }

            // With Z enabled, the display index is stored for later use. With Z disabled, the key
            // is removed so a stale value from the other plot mode is not read.
            if (UseZAxis)
            {
                // Store the displaySet index in the parameter DisplaySetIndexWithZaxis property
                parameterController.Model.SetValue(ParameterModelProperties.DisplaySetIndexWithZaxis, scatterplotDisplaySet.DisplayIndex);
            }
            else
            {
                // we need to reset it due to single/multi plot
                parameterController.Model.RemoveValue(ParameterModelProperties.DisplaySetIndexWithZaxis);
            }

            scatterplotDisplaySet.ResetTargetIndex();
        }

        /// <summary>
        /// Computes the effective display index as target plus compare index. Example: target 2
        /// with compare index 1 with sets 0 to 2 creates a set at index 3 before the placement.
        /// </summary>
        private void AddParameterController(IParameterController parameterController, int targetDisplaySetIndex, int compareSetSessionIndex, bool replaceParameterInDisplaySet, int indexToReplace, bool newDisplaySetToUseZAxis, bool newDisplaySetToUseParameterColors)
        {
            // Replace parameter in the display set if needed
            if (replaceParameterInDisplaySet)
            {
                // The count check keeps the lookup to indexes that can exist in a zero-based,
                // gap-free numbering. The matched set is then marked to have slot indexToReplace
                // overwritten.
                if (targetDisplaySetIndex + compareSetSessionIndex < DisplaySets.Count)
                {
                    IScatterplotDisplaySet displaySet = DisplaySets.FirstOrDefault(d => d.DisplayIndex == targetDisplaySetIndex + compareSetSessionIndex);
                    if (displaySet != null)
                    {
                        displaySet.TargetIndex = indexToReplace;
                    }
                }
            }

            // Skipped for -1, so free-slot placement never creates sets here.
            if (targetDisplaySetIndex != -1 && DisplaySets.All(d => d.DisplayIndex != targetDisplaySetIndex + compareSetSessionIndex))
            {
                // We are in a compare mode and more session controllers available than index sets
                // so we need to create those new displaysets
                CreateScatterplotDisplaySet(targetDisplaySetIndex + compareSetSessionIndex, newDisplaySetToUseZAxis, newDisplaySetToUseParameterColors);
            }

            AddParameterController(parameterController, targetDisplaySetIndex + compareSetSessionIndex, newDisplaySetToUseZAxis, newDisplaySetToUseParameterColors);
        }

        /// <summary>
        /// Scans from the end and returns at the first incomplete set. The ready status is sent
        /// only when every display set reports complete.
        /// </summary>
        private void CheckForIncompleteDisplaySets()
        {
            for (int i = DisplaySets.Count - 1; i >= 0; i--)
            {
                if (!DisplaySets[i].IsComplete)
                {
                    return;
                }
            }

            //// It seems that parameters are done loading, so let the status bar go back to ready.
            signalBus.SendStatusMessageReady();
        }

        /// <summary>
        /// The session must exist, be available and enabled, and not be in the middle of removal.
        /// </summary>
        private bool CompositeSessionIsAvailable(CompositeSessionKey compositeSessionKey)
        {
            return parameterSetProvider.CompositeSessionContainerController.CompositeSessions.Any(s => s.IsAvailable && !s.IsRemoving && s.Enabled && s.Key == compositeSessionKey);
        }

        /// <summary>
        /// The display index is the requested position when it is zero or more. Otherwise it is one
        /// past the highest index, or 0 for the first set. Example: indexes 0, 1 and 4 give 5.
        /// </summary>
        private void CreateScatterplotDisplaySet(int? targetDisplaySetPosition, bool newDisplaySetToUseZAxis, bool newDisplaySetToUseParameterColors)
        {
            IScatterplotDisplaySet displaySet = displaySetFactory.Create();

            displaySet.DisplayIndex = targetDisplaySetPosition.HasValue && (targetDisplaySetPosition.Value >= 0) ? targetDisplaySetPosition.Value : DisplaySets.Count > 0 ? DisplaySets.Max(d => d.DisplayIndex) + 1 : 0;
            displaySet.UseZAxis = newDisplaySetToUseZAxis;
            displaySet.UseParameterColors = newDisplaySetToUseParameterColors;
            if (DisplaySets?.Count > 0)
            {
                // A new set inherits the marked slot of the first marked set, or -1, so a pending
                // replacement carries over to sets created for further sessions.
                displaySet.TargetIndex = DisplaySets.FirstOrDefault(display => display.TargetIndex >= 0)?.TargetIndex ?? -1;
            }

            AddDisplaySet(displaySet);
        }

        /// <summary>
        /// Returns the display index for a parameter set and stores it on the set's first
        /// parameter. An unchanged session count returns the cached position as is. A changed count
        /// rescales it and validates the result against the current sets, but only when at least
        /// one session is available.
        /// </summary>
        private int FindTargetDisplaySetIndexForParameterSetController(IParameterSetController parameterSetController, out bool replaceParameterInDisplaySet, out int indexToReplace)
        {
            IParameterController primaryParameter = parameterSetController.ParameterControllers[0];
            replaceParameterInDisplaySet = false;
            indexToReplace = -1;

            int availableCompositeSessionCount = GetAvailableCompositeSessionCount(parameterSetController);

            int targetDisplaySetIndex;
            // Example: cached count 1 at position 2 with 2 sessions now available counts as an
            // increase. That gives 2 * 2 = 4, which ValidateTargetIndex then clamps.
            if (primaryParameter.IsDataCached(out int previousSessionsCount, out int previousCachedPosition))
            {
                // Are we in the same exact compare mode? Nothing is changed then
                if (IsTheSameSetup(previousSessionsCount, availableCompositeSessionCount))
                {
                    return previousCachedPosition;
                }

                // We know that a session has been added (Continuing the Compare Mode scenario)
                if (IsSessionCountIncreased(previousSessionsCount, availableCompositeSessionCount))
                {
                    targetDisplaySetIndex = SetIndexForIncreasedSessionCount(availableCompositeSessionCount, previousSessionsCount, previousCachedPosition);
                }
                else
                {
                    targetDisplaySetIndex = SetIndexForDecreasedSessionCount(availableCompositeSessionCount, previousSessionsCount, previousCachedPosition);
                }
            }
            else
            {
                // First opening: the index is stored and returned without validation, and
                // replacement may be requested.
                targetDisplaySetIndex = GetIndexFirstTimeOpening(primaryParameter, availableCompositeSessionCount, out replaceParameterInDisplaySet, out indexToReplace);
                primaryParameter.SetScatterplotDisplaySetPosition(targetDisplaySetIndex);

                return targetDisplaySetIndex;
            }

            // Validates the target index for available displays
            int targetIndex = availableCompositeSessionCount > 0
                ? ValidateTargetIndex(targetDisplaySetIndex)
                : targetDisplaySetIndex;

            primaryParameter.SetScatterplotDisplaySetPosition(targetIndex);

            return targetIndex;
        }

        /// <summary>
        /// Without a stored position, the first marked display set is followed. Its display index
        /// minus its session's place in the composite session list gives the index for the first
        /// session. Example: display index 5 for the session at place 2 gives 3. With no marked set
        /// the result is -1.
        /// </summary>
        private int GetIndexFirstTimeOpening(IParameterController primaryParameter, int availableSessionCount, out bool replaceParameterInDisplaySet, out int indexToReplace)
        {
            replaceParameterInDisplaySet = false;
            indexToReplace = -1;

            if (!primaryParameter.Model.TryGetValue(Constants.ScatterplotParameterController.ScatterplotDisplaySetPosition, out int result))
            {
                // find the currently selected displayset and find what composite session is associated with that display set. The compositeSession plus the displaysetIndex is the new target index
                IScatterplotDisplaySet selectedDisplaySet = DisplaySets.FirstOrDefault(displaySet => displaySet.TargetIndex >= 0);

                if (selectedDisplaySet == null)
                {
                    // nothing is selected
                    return -1;
                }

                replaceParameterInDisplaySet = true;
                indexToReplace = selectedDisplaySet.TargetIndex;

                // When first opening compare process the first session controller doesn't always correlate to the order in the Available Processes list.
                // So check to see if the displayset already exists for the composite or create it.
                return selectedDisplaySet.DisplayIndex - GetCompositeSessionIndex(selectedDisplaySet.CompositeSessionKey);
            }

            // A stored position is spread across sessions: position 2 with 3 available sessions
            // gives 6.
            result *= availableSessionCount;

            return result;
        }

        private int GetCompositeSessionIndex(CompositeSessionKey compositeSessionKey)
        {
            // An unknown session counts as place 0, so the marked set's own display index is used
            // unchanged.
            int index = parameterSetProvider.CompositeSessionContainerController.CompositeSessions.ToList().FindIndex(c => c.Key == compositeSessionKey);

            return index >= 0 ? index : 0;
        }

        private static bool IsTheSameSetup(int previousSessionsCount, int currentSessionCount)
        {
            return previousSessionsCount == currentSessionCount;
        }

        /// <summary>
        /// Counts parameters of the set, not distinct sessions, whose session passes
        /// CompositeSessionIsAvailable.
        /// </summary>
        private int GetAvailableCompositeSessionCount(IParameterSetController parameterSetController)
        {
            return parameterSetController.ParameterControllers.Count(parameterController => CompositeSessionIsAvailable(parameterController.CompositeSessionKey));
        }

        /// <summary>
        /// Called from HandleDisplaySetParameterAdded, when the set is already in the list. The
        /// colour remembered at the set's position (count minus one) is reused and reserved in the
        /// pool. Example: 3 remembered colours and 2 sets give colour 1. When positions run past
        /// the array, the pool supplies the next colour.
        /// </summary>
        private AtlasColor GetNextColor()
        {
            // The number of display sets might be less than the number of used colors, because we
            // don't do anything when a display set is deleted.
            int count = DisplaySets.Count;
            int colorCount = displaySetColors?.Length ?? 0;
            if ((displaySetColors != null) && (count <= colorCount))
            {
                AtlasColor color = displaySetColors[count - 1];
                colorProvider.TryTakeColor(color);
                return color;
            }

            return colorProvider.TakeNextColor();
        }

        /// <summary>
        /// Three passes in order. First, a set of the same session, or empty, with room and at the
        /// requested display index (any index for -1). Then a set with an empty session key already
        /// holding an unavailable copy of this parameter. Then any empty set. Null if none match.
        /// </summary>
        private IScatterplotDisplaySet GetNextFreeSlot(IParameterController parameterController, int targetDisplaySetPosition)
        {
            if (DisplaySets.Count == 0)
            {
                //// don't have next free slot its at the begining
                return null;
            }

            //// there is at least on display set so there is no chance of having an index out of exception
            IScatterplotDisplaySet targetDisplaySet = DisplaySets.FirstOrDefault(displaySet =>
                (displaySet.CompositeSessionKey == parameterController.CompositeSessionKey || displaySet.IsEmpty)
                && displaySet.ParameterCount < displaySet.Capacity && (displaySet.DisplayIndex == targetDisplaySetPosition || targetDisplaySetPosition == -1));

            if (targetDisplaySet == null)
            {
                targetDisplaySet = DisplaySets.FirstOrDefault(displaySet => displaySet.CompositeSessionKey == CompositeSessionKey.Empty
                                                                            && displaySet.ParameterControllers.Any(x => x != null && !x.IsAvailable && x.InstanceIdentifier == parameterController.InstanceIdentifier));
            }

            if (targetDisplaySet == null)
            {
                targetDisplaySet = DisplaySets.FirstOrDefault(displaySet => displaySet.IsEmpty);
            }

            return targetDisplaySet;
        }

        private void HandleDisplaySetColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
        {
            // A change from the unset colour is ignored. If setting ConfiguredColor in
            // HandleDisplaySetParameterAdded raises this event, that first assignment neither
            // releases nor retakes a colour here.
            if (!IsColorSet(e.OldValue))
            {
                return;
            }

            ReleaseColorIfNotInUseByOtherDisplaySets(e.OldValue);
            colorProvider.TryTakeColor(e.NewValue);
            // The old colour returns to the pool only if no set still shows it. The new one is
            // reserved and the remembered colours are rebuilt.
            UpdateUsedDisplaySetColors();
        }

        private void HandleDisplaySetIsSelectedChanged(object sender, EventArgs e)
        {
            // Selecting a display set clears parameter selection.
            // SyncDisplaySetSelectionWithParameterSelection unhooks this handler, so selection
            // driven by a parameter does not deselect that parameter again.
            if (((IScatterplotDisplaySet)sender).IsSelected)
            {
                //// Deselect all parameters.
                foreach (IParameterController parameterController in parameterSetProvider.GetSelectedParameters())
                {
                    parameterController.IsSelected = false;
                }
            }
        }

        private void HandleDisplaySetParameterAdded(object sender, ParameterControllerEventArgs e)
        {
            if (!(sender is IScatterplotDisplaySet displaySet))
            {
                return;
            }

            // Assign color to the display set if we're adding the first parameter
            if (!IsColorSet(displaySet.ConfiguredColor))
            {
                if (parameterSetProvider.CompositeSessionContainerController.InCompareMode)
                {
                    // Use composite session color for compare mode
                    displaySet.ConfiguredColor = parameterSetProvider.CompositeSessionContainerController.CompositeSessions.First(cs => cs.Key == displaySet.CompositeSessionKey).Color;
                }
                else
                {
                    // Otherwise assign next available color
                    displaySet.ConfiguredColor = GetNextColor();
                }
            }

            ScatterplotDisplaySetParameterAdded?.Invoke(this, new DisplaySetParameterAddedEventArgs(e, displaySet));
        }

        private void HandleDisplaySetParameterIsSelected(object sender, ParameterControllerEventArgs e)
        {
            // Test-and-set under the lock, so only one selection pass runs at a time. Nested
            // notifications during the loop below return immediately.
            lock (isSelectingParameterSetsLock)
            {
                if (isSelectingParameterSets)
                {
                    return;
                }

                isSelectingParameterSets = true;
            }

            foreach (IParameterSetController parameterSetController in parameterSetProvider.ParameterSetControllers)
            {
                parameterSetController.IsSelected = false;

                //// If it finds the parameter, select the parameter set, otherwise if it doesn't, it gets deselected above
                if (parameterSetController.ParameterControllers.All(p => p.InstanceIdentifier != e.Parameter.InstanceIdentifier) == false)
                {
                    parameterSetController.IsSelected = true;
                }
            }

            // Select the matching display set
            if (e.Parameter.IsSelected)
            {
                // Only a selection, not a deselection, moves display set selection to the set that
                // raised the event.
                SyncDisplaySetSelectionWithParameterSelection(((IScatterplotDisplaySet)sender).InstanceIdentifier);
            }

            // Cleared outside the lock, after all selection changes above have been made.
            isSelectingParameterSets = false;
        }

        private void HandleDisplaySetParameterRemoved(object sender, IdentifierEventArgs<Guid> e)
        {
            ScatterplotDisplaySetParameterRemoved?.Invoke(this, e);
            // A parameter removal can leave a set empty, so extra empty sets are trimmed and one
            // is kept.
            RemoveEmptyDisplaySets();
        }

        private void HandleDisplaySetParametersSwapped(object sender, EventArgs e)
        {
            // Forwards with the display set as sender, not this provider.
            ScatterplotDisplaySetParametersSwapped?.Invoke(sender, e);
        }

        private void HandleDisplaySetParametersSynchronised(object sender, EventArgs e)
        {
            if (!(sender is IScatterplotDisplaySet displaySet))
            {
                return;
            }

            NotifyScatterplotDisplaySetSynchronised(displaySet);
            // Synchronised sets may reorder parameters, so the provider's parameter set order is
            // rebuilt afterwards.
            ReconcileParameterSetOrder();
        }

        private bool IsColorSet(AtlasColor color)
        {
            // The unset colour is the one with all four channels zero. Transparent black therefore
            // also counts as unset.
            return color.A != 0 || color.R != 0 || color.G != 0 || color.B != 0;
        }

        private bool IsParameterAlreadyLoaded(IParameterController parameterController)
        {
            // Sets containing a controller with the same instance identifier. The result is true
            // only if one of them also has the parameter's composite session key.
            IEnumerable<IScatterplotDisplaySet> displaySetsContainingThatParameter =
                DisplaySets.Where(displaySet => displaySet.ParameterControllers.Any(parameter => parameter != null && parameter.InstanceIdentifier == parameterController.InstanceIdentifier));

            return DisplaySets.Any(displaySet => displaySet.ParameterControllers != null
                                                 && displaySet.CompositeSessionKey == parameterController.CompositeSessionKey
                                                 && displaySetsContainingThatParameter.Contains(displaySet));
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills the name, so the DisplaySets setter reports "DisplaySets".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void NotifyScatterplotDisplaySetSynchronised(IScatterplotDisplaySet displaySet)
        {
            ScatterplotDisplaySetSynchronised?.Invoke(this, new IdentifierEventArgs<Guid>(displaySet.InstanceIdentifier));
        }

        private void OnUseParameterColorsChanged()
        {
            // Every current set takes the new flag.
            foreach (IScatterplotDisplaySet displaySet in displaySets)
            {
                displaySet.UseParameterColors = UseParameterColors;
            }
        }

        private void OnUseZAxisChanged()
        {
            // go to the bottom of the view so we do not remove from the middle and therfore change our indexes
            for (int i = DisplaySets.Count - 1; i >= 0; i--)
            {
                if (!UseZAxis)
                {
                    // Runs only when Z is turned off. The Z parameter and its whole parameter set
                    // are removed from the provider.
                    if (DisplaySets[i].ParameterControllers.Count == 3 && DisplaySets[i].GetZParameterController() != null) // we don't want to remove the only parameter in the Display Set if there are only 2. It'll get removed later when we remove empties.
                    {
                        // Get the Z Parameter controller
                        IParameterController parameterController = DisplaySets[i].ParameterControllers[2];

                        // Get the parent of the Z parameter (RemoveParameterController rightfully assumes that if you're removing a Z-Parameter controller, you want to get rid of it's entire set.
                        IParameterSetController parent = parameterSetProvider.GetParentParameterSetController(parameterController);

                        // remove the parameter from the Scatterplot
                        parameterSetProvider.RemoveParameterController(parameterController, true);

                        // Remove the set of parameters it's in, from the parameter window
                        parameterSetProvider.RemoveParameterSetController(parent);
                    }
                }

                // Runs only when Z is turned on. Every parameter records its current display index
                // before the sets switch to Z.
                if (UseZAxis)
                {
                    // Put the displayset index in the parameter's model so the indexes stay consistent
                    foreach (IScatterplotDisplaySet displaySet in DisplaySets)
                    {
                        foreach (IParameterController parameterController in displaySet.ParameterControllers)
                        {
                            // Slots can be empty, so null controllers and models are skipped.
                            parameterController?.Model?.SetValue(ParameterModelProperties.DisplaySetIndexWithZaxis, displaySet.DisplayIndex);
                        }
                    }
                }

                // The set's own flag is updated after any Z parameter has been removed from it.
                DisplaySets[i].UseZAxis = UseZAxis;
            }

            // Removing Z parameter sets can leave empty sets, which are trimmed here.
            RemoveEmptyDisplaySets();
        }

        private void ReleaseColorIfNotInUseByOtherDisplaySets(AtlasColor color)
        {
            // Colours compare by value. The pool gets the colour back only when no display set in
            // the list shows it.
            if (DisplaySets.All(ds => ds.ConfiguredColor != color))
            {
                colorProvider.ReleaseColor(color);
            }
        }

        private void RemoveDisplaySetParameters(IEnumerable<IParameterController> parameterControllers)
        {
            foreach (IParameterController parameterController in parameterControllers)
            {
                parameterSetProvider.RemoveParameterController(parameterController, true);
            }

            // Removals can leave the selected set incomplete, so selection moves to the first
            // complete set.
            SelectAvailableDisplaySet();
        }

        private void RemoveEmptyDisplaySets()
        {
            // The first empty set in list order is kept and later ones are removed. Example: empty
            // sets at list positions 1 and 3 lose the one at 3, then indexes are renumbered.
            List<IScatterplotDisplaySet> emptyDisplaySets = DisplaySets.Where(scatterplotDisplaySet => scatterplotDisplaySet.IsEmpty).ToList();
            if (emptyDisplaySets.Count > 1)
            {
                for (int i = 1; i <= emptyDisplaySets.Count - 1; i++)
                {
                    RemoveDisplaySet(emptyDisplaySets[i]);
                }

                if (emptyDisplaySets.Any())
                {
                    ResetDisplaySetIndexes();
                }
            }

            // We need at least one empty display set available for parameters added after we open the Scatterplot
            if (DisplaySets.Count == 0 || !DisplaySets.Any(a => a.IsEmpty))
            {
                AddEmptyScatterplotDisplaySet(null, UseZAxis, UseParameterColors);
            }
        }

        /// <summary>
        /// Renumbers in list order and removes gaps: indexes 0, 2 and 5 become 0, 1 and 2.
        /// Listeners are told so views can refresh.
        /// </summary>
        private void ResetDisplaySetIndexes()
        {
            var displaySetIndex = 0;
            foreach (IScatterplotDisplaySet displaySet in displaySets)
            {
                displaySet.DisplayIndex = displaySetIndex;
                displaySetIndex++;
            }

            //// Update the view
            ScatterplotDisplaySetIndexesRefreshed?.Invoke(this, EventArgs.Empty);
        }

        private void SelectFirstDisplaySet()
        {
            // Only selects the first set; other selected sets are left as they are.
            IScatterplotDisplaySet displaySet = displaySets.FirstOrDefault();

            if (displaySet != null && !displaySet.IsSelected)
            {
                displaySet.IsSelected = true;
            }
        }

        /// <summary>
        /// Hooks seven handlers. UnsubscribeFromDisplaySetEvents detaches the same seven.
        /// </summary>
        private void SubscribeToDisplaySetEvents(IScatterplotDisplaySet displaySet)
        {
            displaySet.ParametersSynchronised += HandleDisplaySetParametersSynchronised;
            displaySet.ParameterAdded += HandleDisplaySetParameterAdded;
            displaySet.ParameterRemoved += HandleDisplaySetParameterRemoved;
            displaySet.ParameterIsSelected += HandleDisplaySetParameterIsSelected;
            displaySet.ParametersSwapped += HandleDisplaySetParametersSwapped;
            displaySet.IsSelectedChanged += HandleDisplaySetIsSelectedChanged;
            displaySet.ColorChanged += HandleDisplaySetColorChanged;
        }

        private void SyncDisplaySetSelectionWithParameterSelection(Guid selectedScatterplotDisplaySetInstanceIdentifier)
        {
            // Selects the matching set and deselects every other one, without running
            // HandleDisplaySetIsSelectedChanged for any of them.
            foreach (IScatterplotDisplaySet displaySet in DisplaySets)
            {
                TemporarilyUnhookDisplaySetIsSelectedChangedAndUpdate(displaySet, displaySet.InstanceIdentifier == selectedScatterplotDisplaySetInstanceIdentifier);
            }
        }

        private void TemporarilyUnhookDisplaySetIsSelectedChangedAndUpdate(IScatterplotDisplaySet displaySet, bool isSelected)
        {
            // Detaching first keeps HandleDisplaySetIsSelectedChanged from deselecting all
            // parameters while selection is set from a parameter.
            displaySet.IsSelectedChanged -= HandleDisplaySetIsSelectedChanged;
            displaySet.IsSelected = isSelected;
            displaySet.IsSelectedChanged += HandleDisplaySetIsSelectedChanged;
        }

        private void UnsubscribeFromDisplaySetEvents(IScatterplotDisplaySet displaySet)
        {
            displaySet.ParametersSynchronised -= HandleDisplaySetParametersSynchronised;
            displaySet.ParameterAdded -= HandleDisplaySetParameterAdded;
            displaySet.ParameterRemoved -= HandleDisplaySetParameterRemoved;
            displaySet.ParameterIsSelected -= HandleDisplaySetParameterIsSelected;
            displaySet.ParametersSwapped -= HandleDisplaySetParametersSwapped;
            displaySet.IsSelectedChanged -= HandleDisplaySetIsSelectedChanged;
            displaySet.ColorChanged -= HandleDisplaySetColorChanged;
            // Disposal happens here, so every set removed through RemoveDisplaySet is disposed.
            displaySet.Dispose();
        }

        private void UpdateUsedDisplaySetColors()
        {
            // Nothing changes without a session container or in compare mode, where colours come
            // from sessions instead.
            if (parameterSetProvider.CompositeSessionContainerController == null)
            {
                return;
            }

            if (parameterSetProvider.CompositeSessionContainerController.InCompareMode)
            {
                return;
            }

            // The last display set is always empty, and is ignored.
            int length = DisplaySets.Count - 1;
            // One entry per display set except the last in list order. Example: 4 sets give 3
            // colours, stored and broadcast to listeners.
            var colors = new AtlasColor[length];
            for (var i = 0; i < length; i++)
            {
                colors[i] = DisplaySets[i].ConfiguredColor;
            }

            displaySetColors = colors;
            ScatterplotDisplaySetsColorsChanged?.Invoke(this, new ValueChangedEventArgs<AtlasColor[]>(colors));
        }

        /// <summary>
        /// Repairs inverted ranges on a parameter before it is placed.
        /// </summary>
        private static void CheckMaxAndMinPropertyValues(IParameterController parameterController, IParameterController primaryParameterController)
        {
            // If the display maximum is not above the display minimum (happens in compare mode for some reason), set the maximum to what's in the primary parameter
            if (parameterController.Model.TryGetValue(ParameterModelProperties.DisplayMaximum, out double displayMaximum)
                && parameterController.Model.TryGetValue(ParameterModelProperties.DisplayMinimum, out double displayMinimum)
                && displayMaximum <= displayMinimum)
            {
                // Example: stored max 5 and min 5 make the max take the primary's DisplayMaximum,
                // or this parameter's own when there is no primary.
                parameterController.Model.SetValueWithoutNotify(ParameterModelProperties.DisplayMaximum, primaryParameterController != null ? primaryParameterController.DisplayMaximum : parameterController.DisplayMaximum);
            }

            // An inverted critical range is replaced by the display range, but only when the
            // display range itself is the right way round. Example: critical 20 to 10 with display
            // 0 to 100 becomes 0 to 100.
            if (parameterController.CriticalMaximum < parameterController.CriticalMinimum && parameterController.DisplayMaximum > parameterController.DisplayMinimum)
            {
                parameterController.CriticalMaximum = parameterController.DisplayMaximum;
                parameterController.CriticalMinimum = parameterController.DisplayMinimum;
            }

            // The warning range is repaired under the same condition as the critical range.
            if (parameterController.WarningMaximum < parameterController.WarningMinimum && parameterController.DisplayMaximum > parameterController.DisplayMinimum)
            {
                parameterController.WarningMaximum = parameterController.DisplayMaximum;
                parameterController.WarningMinimum = parameterController.DisplayMinimum;
            }
        }
    }
}
