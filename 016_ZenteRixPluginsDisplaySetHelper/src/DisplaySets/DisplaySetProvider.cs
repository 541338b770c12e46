/*
 * Keeps the working list of display sets and places parameter controllers into them. A parameter
 * goes to a targeted set, a free or matching set, or a newly created empty one, and is later
 * unlinked and removed again. Surplus empty sets are pruned, and set colours and selection are
 * kept in step with parameter selection. Sets are held twice: in a concurrent dictionary keyed by
 * instance identifier for lookup, and in a list that is replaced wholesale under a lock on each
 * add or removal, with a mirrored view model collection for binding. Each added set's events are
 * subscribed and re-raised or turned into selection and colour bookkeeping. SetDisplaySetColors
 * must supply a non-null palette before the first set is created, since GetNextColor and
 * AddDisplaySet read its length.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
using ZenteRix.Platform;
using SELNEVO.Core;

namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets;

internal sealed class DisplaySetProvider : DisposableBase, IDisplaySetProvider
{
    /// <summary>
    /// Caps how many sets AddParameterController and RemoveEmptyDisplaySets will grow the list to;
    /// a set that is already present is never removed because of this cap.
    /// </summary>
    private const int DefaultMaximumDisplaySetsCount = 1;

    private readonly ISystemColorProvider colorProvider;
    private readonly IDisplaySetFactory displaySetFactory;
    /// <summary>
    /// TryAdd and TryRemove on this map guard against adding the same set twice or removing one
    /// that is not registered.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, IDisplaySet> displaySetsByInstanceId;
    private readonly IDisplaySetViewModelFactory displaySetViewModelFactory;
    private readonly ILogger logger;
    private readonly ISignalBus signalBus;
    /// <summary>
    /// Guards the swap of the displaySets reference; readers take the current reference without
    /// locking.
    /// </summary>
    private readonly object displaySetsLock = new object();
    /// <summary>
    /// Every write to DisplaySetViewModels must hold this lock, because it is the lock registered
    /// with WPF collection synchronization.
    /// </summary>
    private readonly object displaySetViewModelsLock = new object();
    /// <summary>
    /// Protects only the check-and-set of isSelectingParameterSets in
    /// HandleDisplaySetParameterIsSelected.
    /// </summary>
    private readonly object isSelectingParameterSetsLock = new object();

    /// <summary>
    /// Palette indexed by set position: set n takes entry n while n is inside its length. It is
    /// replaced by UpdateUsedDisplaySetColours and is null until SetDisplaySetColors runs.
    /// </summary>
    private AtlasColor[] displaySetColors;
    /// <summary>
    /// Never mutated in place, only replaced by a new list, so a loop over an earlier reference is
    /// not disturbed by a later add or removal.
    /// </summary>
    private IReadOnlyList<IDisplaySet> displaySets;
    /// <summary>
    /// Re-entrancy flag so parameter-selection handling does not recurse when it changes selection
    /// itself.
    /// </summary>
    private bool isSelectingParameterSets;
    private IParameterSetProvider parameterSetProvider;

    public DisplaySetProvider(
        ILogger logger,
        ISignalBus signalBus,
        IDisplaySetFactory displaySetFactory,
        IDisplaySetViewModelFactory displaySetViewModelFactory,
        IParameterSetProvider parameterSetProvider)
    {
        this.logger = logger;
        this.signalBus = signalBus;
        this.displaySetFactory = displaySetFactory;
        this.displaySetViewModelFactory = displaySetViewModelFactory;
        this.parameterSetProvider = parameterSetProvider;

        // Tracks which colours are currently taken; GetNextColor, colour changes and set removal
        // take and release colours through it.
        colorProvider = new SystemColorProvider();
        displaySetsByInstanceId = new ConcurrentDictionary<Guid, IDisplaySet>();

        MaximumDisplaySetsCount = DefaultMaximumDisplaySetsCount;
        DisplaySets = new List<IDisplaySet>();
        DisplaySetViewModels = new ObservableCollection<IDisplaySetViewModel>();
        // Lets WPF bindings observe the view model collection from other threads, provided every
        // change is made while holding displaySetViewModelsLock.
        System.Windows.Data.BindingOperations.EnableCollectionSynchronization(DisplaySetViewModels, displaySetViewModelsLock);
    }

    public event EventHandler<IdentifierEventArgs<Guid>> DisplaySetAdded;
    public event EventHandler DisplaySetIndexesRefreshed;
    public event EventHandler<ParameterControllerEventArgs> DisplaySetParameterAdded;
    public event EventHandler<IdentifierEventArgs<Guid>> DisplaySetParameterRemoved;
    public event EventHandler<IdentifierEventArgs<Guid>> DisplaySetRemoved;
    public event EventHandler<ValueChangedEventArgs<AtlasColor[]>> DisplaySetsColorsChanged;
    public event EventHandler<IdentifierEventArgs<Guid>> DisplaySetSynchronised;
    public event PropertyChangedEventHandler PropertyChanged;

    /// <inheritdoc/>
    public IReadOnlyList<IDisplaySet> DisplaySets
    {
        get => displaySets;
        private set
        {
            // Raises PropertyChanged with "DisplaySets", supplied by CallerMemberName, on every
            // replacement of the list.
            displaySets = value;
            NotifyPropertyChanged();
        }
    }

    /// <inheritdoc/>
    public ObservableCollection<IDisplaySetViewModel> DisplaySetViewModels { get; }

    /// <inheritdoc/>
    public bool IsDisposed => base.IsDisposed;

    /// <inheritdoc/>
    public bool IsUserDeletingParameter { get; set; }

    /// <inheritdoc/>
    public int MaximumDisplaySetsCount { get; set; }

    /// <inheritdoc/>
    public void AddParameterController(IParameterController parameterController)
    {
        // Session keys are refreshed first so the key comparisons in IsParameterAlreadyLoaded and
        // GetNextFreeSlot use current values.
        RefreshDisplaySetCompositeSessionKeyFromParameters();
        // A set with a non-negative TargetIndex takes priority over all other placement; for a
        // complete set, AddParameter substitutes into that slot.
        var potentialTargetedDisplaySet = DisplaySets.FirstOrDefault(ds => ds.TargetIndex >= 0);
        if (potentialTargetedDisplaySet == null)
        {
            // A controller already held by a set with its own session key is not added again; the
            // first set is only made selected.
            if (IsParameterAlreadyLoaded(parameterController))
            {
                SelectFirstDisplaySet();
                return;
            }

            potentialTargetedDisplaySet = GetNextFreeSlot(parameterController);
        }

        // With no slot found and the cap reached, the controller is dropped silently. Example: cap
        // 1 and one full set with a different session key gives no slot and Count 1 >= 1, so
        // nothing is added.
        if (potentialTargetedDisplaySet == null && DisplaySets.Count >= MaximumDisplaySetsCount)
        {
            return;
        }

        // A null target still reaches AddParameter when under the cap; AddParameter then creates
        // an empty set and retries, and the retry finds that set.
        AddParameter(parameterController, potentialTargetedDisplaySet);
    }

    /// <inheritdoc/>
    public void AddParameterSetController(IParameterSetController parameterSetController)
    {
        // Each controller is placed on its own, so controllers from one parameter set can end up
        // in different display sets.
        foreach (var parameterController in parameterSetController.ParameterControllers)
        {
            AddParameterController(parameterController);
        }
    }

    /// <inheritdoc/>
    public void Clear(CompositeSessionKey compositeSessionKey)
    {
        var displaySetsWithCompositeSessionKey = DisplaySets.Where(x =>
            x.CompositeSessionKey == compositeSessionKey).ToList();

        // && binds tighter than ||, so a set qualifies when it has no slots or when slots 0 and 1
        // are both null. A non-empty array is read at indexes 0 and 1, so it is relied on to have
        // at least two slots.
        foreach (var displaySet in displaySetsWithCompositeSessionKey.Where(displaySet => displaySet.ParameterControllers.Length == 0 ||
                                                                                          displaySet.ParameterControllers[0] == null &&
                                                                                          displaySet.ParameterControllers[1] == null))
        {
            // The data result is reset to null before the set itself is cleared.
            displaySet.SetDataResult(null);
            displaySet.Clear();
        }
    }

    /// <inheritdoc/>
    public IDisplaySet FindDisplaySetByParameterControllerIdentifier(Guid instanceIdentifier)
    {
        foreach (var displaySet in DisplaySets)
        {
            // Null slots are skipped; the first set in list order that holds the identifier wins.
            if (displaySet.ParameterControllers.Any(p => p != null && p.InstanceIdentifier == instanceIdentifier))
            {
                return displaySet;
            }
        }

        return null;
    }

    /// <inheritdoc/>
    public IDisplaySet GetDisplaySet(Guid instanceIdentifier)
    {
        // Returns null for an identifier that was never added or has been removed.
        return displaySetsByInstanceId.TryGetValue(instanceIdentifier, out var targetDisplaySet) ? targetDisplaySet : null;
    }

    /// <inheritdoc/>
    public IParameterController GetDisplaySetParameterForDataPointMode(Guid instanceIdentifier, DataPointMode dataPointMode)
    {
        if (!displaySetsByInstanceId.TryGetValue(instanceIdentifier, out var targetDisplaySet))
        {
            return null;
        }

        // Picks the available controller with the largest positive interval, with the first
        // available one as the starting choice. Example: intervals 0 then 10 gives 10; 10 then 0
        // keeps 10; 5 then 3 keeps 5.
        IParameterController foundParameter = null;
        foreach (var parameterController in targetDisplaySet.ParameterControllers)
        {
            if (parameterController == null || !parameterController.IsAvailable)
            {
                continue;
            }

            // If neither parameter controller has been assigned yet, just assign regardless of interval.
            if (foundParameter == null)
            {
                foundParameter = parameterController;
            }
            // Else we compare the intervals, but ignore intervals that are zero.
            else if (parameterController.Interval > foundParameter.Interval && parameterController.Interval > 0)
            {
                foundParameter = parameterController;
            }
        }

        return foundParameter;
    }

    /// <inheritdoc/>
    public void RemoveAndUnlinkParameterController(IParameterController parameterController)
    {
        // Walks the sets from last to first, reading DisplaySets afresh on each step. Each
        // non-empty set holding the controller is unlinked in parameterSetProvider before the
        // controller leaves the set.
        for (var i = DisplaySets.Count - 1; i >= 0; i--)
        {
            var displaySet = DisplaySets[i];
            if (displaySet.IsEmpty || !displaySet.ParameterControllers.Contains(parameterController))
            {
                continue;
            }

            parameterSetProvider.UnlinkParameter(displaySet.InstanceIdentifier, parameterController.InstanceIdentifier);
            displaySet.RemoveParameter(parameterController.InstanceIdentifier);
        }

        // When every remaining set is complete, the ready status is sent; surplus empty sets are
        // then pruned, or one is added if the list is under the cap.
        CheckForIncompleteDisplaySets();
        RemoveEmptyDisplaySets();
    }

    /// <inheritdoc/>
    public void RemoveDisplaySet(IDisplaySet targetDisplaySet)
    {
        // Removal from the map is the guard: an unknown or already removed set is logged and left
        // out of all later steps.
        if (!displaySetsByInstanceId.TryRemove(targetDisplaySet.InstanceIdentifier, out var displaySet))
        {
            logger.Error("DisplaySet not found for RemoveDisplaySet: {0}", targetDisplaySet.InstanceIdentifier);
            return;
        }

        // Handlers are detached first so the removed set's later events no longer reach this
        // provider.
        UnsubscribeFromDisplaySetEvents(displaySet);

        lock (displaySetsLock)
        {
            // Builds a filtered copy instead of removing in place, keeping earlier snapshots
            // intact.
            DisplaySets = DisplaySets.Where(ds => ds.InstanceIdentifier != targetDisplaySet.InstanceIdentifier).ToList();
        }

        // Only during a user deletion is the palette rebuilt, from the colours of the sets that
        // remain.
        if (IsUserDeletingParameter)
        {
            UpdateUsedDisplaySetColours();
        }

        // Runs after the set has left DisplaySets, so its own colour does not count as in use; the
        // colour is released only if no remaining set shares it.
        ReleaseColorIfNotInUseByOtherDisplaySets(displaySet.Color);

        // The view model is matched by its DisplaySet reference; the removal event is raised after
        // all bookkeeping is done.
        var displaySetViewModel = DisplaySetViewModels.FirstOrDefault(vm => vm.DisplaySet == displaySet);

        if (displaySetViewModel != null)
        {
            lock (displaySetViewModelsLock)
            {
                DisplaySetViewModels.Remove(displaySetViewModel);
            }
        }

        var arg = new IdentifierEventArgs<Guid>(displaySet.InstanceIdentifier);

        DisplaySetRemoved?.Invoke(this, arg);
    }

    /// <inheritdoc/>
    public void RemoveParameterController(IParameterController parameterController)
    {
        // Removal is delegated to parameterSetProvider; any display-set cleanup then depends on
        // what that provider does in turn.
        parameterSetProvider.RemoveParameterController(parameterController, true);
    }

    /// <inheritdoc/>
    public void RemoveParameterControllers(IEnumerable<IParameterController> parameterControllers)
    {
        RemoveDisplaySetParameters(parameterControllers);
    }

    /// <inheritdoc/>
    public void SelectAvailableDisplaySet()
    {
        // Exactly one complete, selected set means the selection is already valid. Otherwise
        // incomplete selected sets are deselected and the first complete set is selected. Two
        // complete selected sets both stay selected.
        if (displaySets.Where(a => a.IsComplete && a.IsSelected).Count() == 1)
        {
            return;
        }

        foreach (var incompleteSet in displaySets.Where(a => !a.IsComplete && a.IsSelected))
        {
            incompleteSet.IsSelected = false;
        }

        var displaySet = displaySets.FirstOrDefault(a => a.IsComplete);

        if (displaySet != null)
        {
            displaySet.IsSelected = true;
        }
    }

    /// <inheritdoc/>
    public void SetDisplaySetColors(AtlasColor[] colors)
    {
        // Stores the array reference as given; its length decides when AddDisplaySet rebuilds the
        // palette.
        displaySetColors = colors;
    }

    /// <inheritdoc/>
    protected override void OnDisposeManagedResources()
    {
        // After disposal DisplaySets is null and the map is empty, so members that enumerate
        // DisplaySets can no longer be used.
        parameterSetProvider = null;
        displaySetsByInstanceId.Clear();
        foreach (var displaySet in DisplaySets)
        {
            displaySet.Dispose();
        }

        DisplaySets = null;
    }

    private void AddDisplaySet(IDisplaySet displaySet)
    {
        // A duplicate instance identifier makes TryAdd fail; the set is logged and not added
        // anywhere.
        if (!displaySetsByInstanceId.TryAdd(displaySet.InstanceIdentifier, displaySet))
        {
            logger.Error("DisplaySet not found for AddDisplaySet: {0}", displaySet.InstanceIdentifier);
            return;
        }

        lock (displaySetsLock)
        {
            DisplaySets = new List<IDisplaySet>(DisplaySets) { displaySet };
        }

        // Once there are more sets than palette entries, the palette is rebuilt from the sets'
        // actual colours. Example: a 4-colour palette and a fifth set gives a 5-entry palette.
        if (DisplaySets.Count > displaySetColors.Length)
        {
            UpdateUsedDisplaySetColours();
        }

        lock (displaySetViewModelsLock)
        {
            DisplaySetViewModels.Add(displaySetViewModelFactory.Create(displaySet, this));
        }

        var arg = new IdentifierEventArgs<Guid>(displaySet.InstanceIdentifier);

        // DisplaySetAdded is raised before the set's own events are subscribed.
        DisplaySetAdded?.Invoke(this, arg);

        SubscribeToDisplaySetEvents(displaySet);
    }

    private void AddEmptyDisplaySet()
    {
        var sets = DisplaySets;
        // A set is created only when the list is empty or holds no empty set, so this never adds a
        // second empty set.
        if (!sets.Any() || sets.All(x => !x.IsEmpty))
        {
            CreateDisplaySet();
        }
    }

    private void AddParameter(IParameterController parameterController, IDisplaySet targetDisplaySet)
    {
        // Creates an empty set and re-enters AddParameterController, whose GetNextFreeSlot then
        // returns that empty set.
        if (targetDisplaySet == null)
        {
            AddEmptyDisplaySet();
            AddParameterController(parameterController);
            return;
        }

        // A complete set keeps its size: the controller at TargetIndex is swapped for the new one
        // instead of filling a slot.
        if (targetDisplaySet.IsComplete)
        {
            // For complete sets, substitute the parameter directly
            targetDisplaySet.SubstituteParameter(targetDisplaySet.ParameterControllers[targetDisplaySet.TargetIndex], parameterController);
        }
        else
        {
            // For incomplete sets, get or assign the parameter index
            var parameterIndex = parameterController.Model.GetValue("DisplaySetParameterIndex", -1);

            // If this parameter doesn't have an assigned index yet
            if (parameterIndex == -1)
            {
                // First look for any empty slots in the existing set
                parameterIndex = targetDisplaySet.ParameterControllers
                    .Select((value, index) => new { value, index })
                    .Where(p => p.value == null)
                    .Select(p => p.index)
                    .FirstOrDefault();

                // Store parameter info in the controller's model
                parameterController.Model.SetValue("DisplaySetParameterIndex", parameterIndex);
                // The slot index and the set's DisplayIndex stored in the controller's model let a
                // later re-add return the controller to the same place. FirstOrDefault on the
                // index sequence yields 0 when no slot is null. Example: [A, null] gives 1, while
                // [A, B] gives 0.
                parameterController.Model.SetValue("DisplaySetIndex", targetDisplaySet.DisplayIndex);

                // Add to the found or default index
                targetDisplaySet.AddParameter(parameterController, parameterIndex);

                // Create persistent link between parameter and set
                parameterSetProvider.LinkParameter(targetDisplaySet.InstanceIdentifier, parameterController, parameterIndex);
            }
            else
            {
                // Use stored parameter information for placement
                var displayIndex = parameterController.Model.GetValue("DisplaySetIndex", -1);
                // A controller with a stored slot goes to the set whose DisplayIndex equals its
                // stored DisplaySetIndex, not necessarily to the target set. If no set has that
                // index, the controller is not added.
                var displaySets = DisplaySets;
                var displaySet = displaySets.FirstOrDefault(x => x.DisplayIndex == displayIndex);

                if (displaySet != null)
                {
                    displaySet.AddParameter(parameterController, parameterIndex);
                    parameterSetProvider.LinkParameter(displaySet.InstanceIdentifier, parameterController, parameterIndex);
                }
            }

            CheckForIncompleteDisplaySets();
        }

        // The target marker is cleared on both paths, so the next AddParameterController does not
        // reuse it.
        targetDisplaySet.ResetTargetIndex();
    }

    private void CheckForIncompleteDisplaySets()
    {
        // Sends the ready status only when no set is incomplete; with zero sets the loop is
        // skipped and the status is still sent.
        for (var i = DisplaySets.Count - 1; i >= 0; i--)
        {
            if (!DisplaySets[i].IsComplete)
            {
                return;
            }
        }

        signalBus.SendStatusMessageReady();
    }

    private void CreateDisplaySet()
    {
        var newDisplaySet = displaySetFactory.Create();

        // The new set's DisplayIndex and colour are both taken from its position, the count before
        // it is added.
        newDisplaySet.DisplayIndex = DisplaySets.Count;
        newDisplaySet.Color = GetNextColor();

        AddDisplaySet(newDisplaySet);
    }

    private AtlasColor GetNextColor()
    {
        // Set n takes palette entry n and marks it taken; past the palette's end the provider
        // supplies a free colour. Example: a 3-colour palette and a fourth set at index 3 goes to
        // TakeNextColor. TryTakeColor's result is not consulted.
        var index = DisplaySets.Count;
        var colorsLength = displaySetColors.Length;
        //If a color is still available use it
        if (index < colorsLength)
        {
            var nextColor = displaySetColors[index];
            colorProvider.TryTakeColor(nextColor);
            return nextColor;
        }

        //Otherwise try get a color that is not currently being used
        return colorProvider.TakeNextColor();
    }

    /// <summary>
    /// Returns null when there are no sets so the caller creates one. Otherwise three searches run
    /// in order: same key with spare capacity, then a keyless set that holds this same controller
    /// while it is unavailable, then the first empty set.
    /// </summary>
    private IDisplaySet GetNextFreeSlot(IParameterController parameterController)
    {
        if (DisplaySets.Count == 0)
        {
            return null;
        }

        //Find a display set that has space and has the same composite session key
        var firstFreeSlot = DisplaySets.FirstOrDefault(displaySet =>
            displaySet.CompositeSessionKey == parameterController.CompositeSessionKey && displaySet.ParameterCount < displaySet.Capacity);
        if (firstFreeSlot == null)
        {
            //Next find a display set that has no composite session key so that we can map the new parameter to it
            firstFreeSlot = DisplaySets.FirstOrDefault(displaySet =>
                displaySet.CompositeSessionKey == CompositeSessionKey.Empty &&
                displaySet.ParameterControllers.Any(x => x != null && !x.IsAvailable && x.InstanceIdentifier == parameterController.InstanceIdentifier));
        }

        if (firstFreeSlot == null)
        {
            //If we don't have any display sets that are currently mapped to the same composite session key or an empty one then grab the first available empty display set
            firstFreeSlot = DisplaySets.FirstOrDefault(displaySet => displaySet.IsEmpty);
        }

        return firstFreeSlot;
    }

    private void HandleDisplaySetColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
    {
        // The changed set already carries its new colour, so its old colour is released unless
        // another set still uses it.
        ReleaseColorIfNotInUseByOtherDisplaySets(e.OldValue);
        colorProvider.TryTakeColor(e.NewValue);
        UpdateUsedDisplaySetColours();
    }

    private void HandleDisplaySetIsSelectedChanged(object sender, EventArgs e)
    {
        // Only a set becoming selected matters: every parameter selected in parameterSetProvider
        // is then deselected.
        if (sender is not IDisplaySet displaySet)
        {
            return;
        }

        if (!displaySet.IsSelected)
        {
            return;
        }

        foreach (var parameterController in parameterSetProvider.GetSelectedParameters())
        {
            parameterController.IsSelected = false;
        }
    }

    private void HandleDisplaySetParameterAdded(object sender, ParameterControllerEventArgs e)
    {
        if (sender is not IDisplaySet)
        {
            return;
        }

        // Re-raised with the provider as sender and the set's own event args.
        DisplaySetParameterAdded?.Invoke(this, e);
    }

    private void HandleDisplaySetParameterIsSelected(object sender, ParameterControllerEventArgs e)
    {
        // Only the check-and-set is locked; a call arriving while the flag is set returns at once.
        lock (isSelectingParameterSetsLock)
        {
            if (isSelectingParameterSets)
            {
                return;
            }

            isSelectingParameterSets = true;
        }

        foreach (var parameterSet in parameterSetProvider.ParameterSetControllers)
        {
            parameterSet.IsSelected = false;

            // All(...) is true when the set does not hold the parameter, so such sets stay
            // deselected and only sets that hold it are reselected.
            var parameterIsSelected =
                parameterSet.ParameterControllers.All(parameter => parameter.InstanceIdentifier != e.Parameter.InstanceIdentifier);

            if (parameterIsSelected)
            {
                continue;
            }

            parameterSet.IsSelected = true;
        }

        // When the parameter is now selected, the sending set becomes the only selected set,
        // without triggering parameter deselection.
        if (e.Parameter.IsSelected)
        {
            SyncDisplaySetSelectionWithParameterSelection((sender as IDisplaySet).InstanceIdentifier);
        }

        isSelectingParameterSets = false;
    }

    private void HandleDisplaySetParameterRemoved(object sender, IdentifierEventArgs<Guid> e)
    {
        // Forwarded first, then surplus empty sets are pruned, or one is added if under the cap.
        DisplaySetParameterRemoved?.Invoke(this, e);

        RemoveEmptyDisplaySets();
    }

    private void HandleDisplaySetParametersSynchronised(object sender, EventArgs e)
    {
        if (sender is not IDisplaySet displaySet)
        {
            return;
        }

        // Forwarded as DisplaySetSynchronised carrying the set's identifier.
        NotifyDisplaySetSynchronised(displaySet);
    }

    private bool IsParameterAlreadyLoaded(IParameterController parameterController)
    {
        //Find the display sets which have the same parameter.
        var displaySetsContainingThatParameter = DisplaySets.Where(displaySet =>
            displaySet.ParameterControllers.Any(parameter => parameter != null && parameter.InstanceIdentifier == parameterController.InstanceIdentifier));

        //Check whether a display set with the same composite session key contains the parameter
        return DisplaySets.Any(displaySet =>
            displaySet.ParameterControllers != null &&
            displaySet.CompositeSessionKey == parameterController.CompositeSessionKey &&
            displaySetsContainingThatParameter.Contains(displaySet));
    }

    private void NotifyDisplaySetSynchronised(IDisplaySet displaySet)
    {
        DisplaySetSynchronised?.Invoke(this, new IdentifierEventArgs<Guid>(displaySet.InstanceIdentifier));
    }

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void RefreshDisplaySetCompositeSessionKeyFromParameters()
    {
        foreach (var displaySet in DisplaySets)
        {
            displaySet.RefreshCompositeSessionKeyFromParameters();
        }
    }

    private void ReleaseColorIfNotInUseByOtherDisplaySets(AtlasColor color)
    {
        // If the color is not used by other display sets, make that color available again
        if (DisplaySets.All(ds => ds.Color != color))
        {
            colorProvider.ReleaseColor(color);
        }
    }

    private void RemoveDisplaySetParameters(IEnumerable<IParameterController> parameterControllers)
    {
        foreach (var parameterController in parameterControllers)
        {
            parameterSetProvider.RemoveParameterController(parameterController, true);
        }

        // After the removals a complete set is reselected if the selection is no longer valid.
        SelectAvailableDisplaySet();
    }

    private void RemoveEmptyDisplaySets()
    {
        var emptyDisplaySets = DisplaySets.Where(ds => ds.IsEmpty).ToList();
        // Keeps the first empty set in list order, removes the others, then renumbers DisplayIndex
        // by position. Example: empty sets at positions 1, 3 and 4 lose 3 and 4, and the rest get
        // indexes 0 to n-1.
        if (emptyDisplaySets.Count > 1)
        {
            //Always keep the first one
            for (var i = 1; i <= emptyDisplaySets.Count - 1; i++)
            {
                RemoveDisplaySet(emptyDisplaySets[i]);
            }

            //Reset the DisplaySetIndex
            if (emptyDisplaySets.Any())
            {
                ResetDisplaySetIndexes();
            }
        }

        //Add empty display set if there's fewer than maximum and there is no empty display set
        if (DisplaySets.Count != 0 && DisplaySets.Any(a => a.IsEmpty))
        {
            return;
        }

        if (DisplaySets.Count < MaximumDisplaySetsCount)
        {
            AddEmptyDisplaySet();
        }
    }

    private void ResetDisplaySetIndexes()
    {
        // Indexes follow list order, and listeners are told through DisplaySetIndexesRefreshed.
        var index = 0;
        foreach (var displayset in displaySets)
        {
            displayset.DisplayIndex = index;
            index++;
        }

        DisplaySetIndexesRefreshed?.Invoke(this, EventArgs.Empty);
    }

    private void SelectFirstDisplaySet()
    {
        // Does nothing when there are no sets, and only sets IsSelected when it is not already
        // true.
        var firstDisplaySet = displaySets.FirstOrDefault();
        if (firstDisplaySet is { IsSelected: false })
        {
            firstDisplaySet.IsSelected = true;
        }
    }

    /// <summary>
    /// The same six handlers must be detached in UnsubscribeFromDisplaySetEvents.
    /// </summary>
    private void SubscribeToDisplaySetEvents(IDisplaySet displaySet)
    {
        displaySet.ParametersSynchronised += HandleDisplaySetParametersSynchronised;
        displaySet.ParameterAdded += HandleDisplaySetParameterAdded;
        displaySet.ParameterRemoved += HandleDisplaySetParameterRemoved;
        displaySet.ParameterIsSelected += HandleDisplaySetParameterIsSelected;
        displaySet.IsSelectedChanged += HandleDisplaySetIsSelectedChanged;
        displaySet.ColorChanged += HandleDisplaySetColorChanged;
    }

    private void SyncDisplaySetSelectionWithParameterSelection(Guid selectedDisplaySetInstanceIdentifier)
    {
        // Only the set with the given identifier ends up selected; every other set is set to
        // false.
        foreach (var displaySet in DisplaySets)
        {
            TemporarilyUnhookDisplaySetIsSelectedChangedAndUpdate(displaySet, displaySet.InstanceIdentifier == selectedDisplaySetInstanceIdentifier);
        }
    }

    private void TemporarilyUnhookDisplaySetIsSelectedChangedAndUpdate(IDisplaySet displaySet, bool isSelected)
    {
        // Detached while IsSelected changes, because the handler would deselect all selected
        // parameters, including the one whose selection caused this call.
        displaySet.IsSelectedChanged -= HandleDisplaySetIsSelectedChanged;

        displaySet.IsSelected = isSelected;

        displaySet.IsSelectedChanged += HandleDisplaySetIsSelectedChanged;
    }

    /// <summary>
    /// Mirrors SubscribeToDisplaySetEvents handler for handler.
    /// </summary>
    private void UnsubscribeFromDisplaySetEvents(IDisplaySet displaySet)
    {
        displaySet.ParametersSynchronised -= HandleDisplaySetParametersSynchronised;
        displaySet.ParameterAdded -= HandleDisplaySetParameterAdded;
        displaySet.ParameterRemoved -= HandleDisplaySetParameterRemoved;
        displaySet.ParameterIsSelected -= HandleDisplaySetParameterIsSelected;
        displaySet.IsSelectedChanged -= HandleDisplaySetIsSelectedChanged;
        displaySet.ColorChanged -= HandleDisplaySetColorChanged;
    }

    private void UpdateUsedDisplaySetColours()
    {
        // The new palette holds the current sets' colours in list order, so GetNextColor's
        // positions line up with existing sets and later sets draw from colorProvider.
        var count = DisplaySets.Count;
        var newColorPalette = new AtlasColor[count];
        for (var i = 0; i < count; i++)
        {
            newColorPalette[i] = DisplaySets[i].Color;
        }

        displaySetColors = newColorPalette;

        DisplaySetsColorsChanged?.Invoke(this, new ValueChangedEventArgs<AtlasColor[]>(newColorPalette));
    }
}
