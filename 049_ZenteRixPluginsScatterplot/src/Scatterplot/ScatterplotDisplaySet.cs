/*
 * Holds the two or three parameter controllers that make up one scatterplot series, in a slot
 * array whose length follows UseZAxis, and turns their individual change events into events on the
 * set. Controllers enter through AddParameter or SubstituteParameter and leave through
 * RemoveParameter or a z-axis shrink; removal unsubscribes the controller and keeps
 * ParameterCount, IsEmpty and CompositeSessionKey in step. Changes to the array run under
 * parameterCollectionLock. The batch sample result is held under a separate lock, and each
 * incoming result is locked before the outgoing one is unlocked. The set's colour is either a
 * configured colour or the colour of the controller in slot 1, and ColorChanged fires only when
 * that effective colour differs.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Api.Model;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    /// <summary>
    /// Slots are positional: slots 0 and 1 are always present, slot 2 exists only while UseZAxis is
    /// true, and an empty slot holds null rather than being compacted away.
    /// </summary>
    internal sealed class ScatterplotDisplaySet : DisposableBindableBase, IScatterplotDisplaySet
    {
        #region Fields
     
        /// <summary>
        /// Used to report an add into a full set and to trace each subscribe and unsubscribe on a
        /// controller.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Guards the hand-off of dataResult, so locking the current result in GetDataResultLocked
        /// cannot interleave with SetDataResult replacing and unlocking it.
        /// </summary>
        private readonly object dataResultLock = new object();

        private AtlasColor configuredColor;
        /// <summary>
        /// Any result stored here has had Lock called on it by SetDataResult, and it is unlocked
        /// when it is replaced or the set is disposed.
        /// </summary>
        private IBatchSampleDataResult dataResult;
        private int displayIndex;
        private bool isEmpty;
        private bool isSelected;
        /// <summary>
        /// Length always equals Capacity (2, or 3 with the z axis); Array.Resize replaces the array
        /// object on each length change.
        /// </summary>
        private IParameterController[] parameters;
        /// <summary>
        /// Cached colour of the controller in slot 1, refreshed by UpdateParameterColor; it keeps
        /// its last value when slot 1 becomes empty.
        /// </summary>
        private AtlasColor parameterColor;
        private bool useParameterColors;
        private bool useZAxis;

        /// <summary>
        /// Owns the signal bus subscription made in the constructor, so disposing the set ends
        /// delivery of ParameterPropertyChanged messages.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Serialises changes to the parameters array; AddParameter takes it again while
        /// SubstituteParameter already holds it, which works because a C# lock is re-entrant on the
        /// same thread.
        /// </summary>
        private readonly object parameterCollectionLock = new object();
        #endregion

        #region Constructor
        /// <summary>
        /// The parameters array is created before the signal bus subscription, because
        /// HandleParameterPropertyChanged searches it as soon as a message arrives.
        /// </summary>
        public ScatterplotDisplaySet(ILogger logger, ISignalBus signalBus)
        {
            this.logger = logger;

            InstanceIdentifier = Guid.NewGuid();

            // isEmpty starts false, so this assignment raises IsEmptyChanged at a point where
            // nobody can yet be subscribed.
            IsEmpty = true;
            ParameterCount = 0;
            // useZAxis is already false, so this setter does nothing; the two-slot array comes
            // from InitialiseParametersArray below.
            UseZAxis = false;

            ResetTargetIndex();
            InitialiseParametersArray();

            //Setup event subscriptions
            disposables.AddSubscription<ParameterPropertyChanged>(signalBus, HandleParameterPropertyChanged);
        }

        #endregion

        #region Events

        public event EventHandler<ValueChangedEventArgs<AtlasColor>> ColorChanged;
        public event EventHandler<ParameterControllerEventArgs> CriticalMaximumChanged;
        public event EventHandler<ParameterControllerEventArgs> CriticalMinimumChanged;
        public event EventHandler DataResultChanged;
        public event EventHandler DisplayIndexChanged;
        public event EventHandler<ParameterControllerEventArgs> DisplayMaximumChanged;
        public event EventHandler<ParameterControllerEventArgs> DisplayMinimumChanged;
        public event EventHandler IsEmptyChanged;
        public event EventHandler IsSelectedChanged;
        public event EventHandler<ParameterControllerEventArgs> ParameterAdded;
        public event EventHandler ParameterArrayLengthChanged;
        public event EventHandler<ParameterControllerEventArgs> ParameterIsSelected;
        public event EventHandler<IdentifierEventArgs<Guid>> ParameterRemoved;
        public event EventHandler ParametersSwapped;
        public event EventHandler ParametersSynchronised;
        public event EventHandler<ParameterControllerEventArgs> ShowCriticalLimitsChanged;
        public event EventHandler<ParameterControllerEventArgs> ShowWarningLimitsChanged;
        /// <summary>
        /// Occurs when the ScatterplotDisplaySet is synchronised to a CompositeSessionKey.
        /// </summary>
        public event EventHandler SyncedToCompositeSessionKey;
        public event EventHandler<ParameterControllerEventArgs> WarningMaximumChanged;
        public event EventHandler<ParameterControllerEventArgs> WarningMinimumChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the two underlying parameters contained in the <see cref="ScatterplotDisplaySet"/> 
        /// are synchronised.
        /// </summary>
        public bool AreParametersSynchronised => this.HasParametersCorrectlySynchronisedForScatterplot();

        public AtlasColor[] AvailableColors => AtlasColors.AtlasSystemColoursOrdered;

        /// <summary>
        /// Matches the length of the parameters array: 2 slots, or 3 when UseZAxis adds the z slot.
        /// IsComplete compares ParameterCount against it.
        /// </summary>
        public int Capacity => UseZAxis ? 3 : 2;

        public AtlasColor Color
        {
            get
            {
                // Switching UseParameterColors changes which backing value is read here, which is
                // why both colour setters compare old and new effective colours before raising
                // ColorChanged.
                if (UseParameterColors)
                {
                    return parameterColor;
                }
                else
                {
                    return configuredColor;
                }
            }
        }

        public CompositeSessionKey CompositeSessionKey { get; private set; }

        public AtlasColor ConfiguredColor
        {
            get => configuredColor;
            set
            {
                // Captured before SetProperty overwrites the field so the event can carry the
                // previous value. While parameter colours are in use the effective colour does not
                // move, so no ColorChanged is raised even though the stored value did.
                AtlasColor oldColor = configuredColor;

                if (SetProperty(ref configuredColor, value))
                {
                    if (!UseParameterColors)
                    {
                        OnColorChanged(oldColor, value);
                    }
                }
            }
        }

        public int DisplayIndex
        {
            get => displayIndex;
            set
            {
                // An unchanged value raises nothing; otherwise every occupied controller's model
                // gets the new index before DisplayIndexChanged fires, so handlers already see
                // updated models.
                if (displayIndex == value)
                {
                    return;
                }

                displayIndex = value;
                SetParameterControllerDisplayIndexes(value);
                DisplayIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Whether to hide the trace in the scatterplot.
        /// </summary>
        public bool HideTrace { get; set; }

        public Guid InstanceIdentifier { get; }

        /// <summary>
        /// Whether this <see cref="ScatterplotDisplaySet"/> is complete.
        /// </summary>
        /// <remarks>
        /// Complete means all parameter slots are filled.
        /// </remarks>
        public bool IsComplete => ParameterCount == Capacity && parameters.All(pc => pc != null);
        public bool IsEmpty
        {
            get => isEmpty;
            private set
            {
                // Apart from the constructor, only RemoveParameter sets this to true and only
                // AddParameter sets it to false, each raising IsEmptyChanged only on an actual
                // change.
                if (isEmpty == value)
                {
                    return;
                }

                isEmpty = value;
                IsEmptyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // SetProperty reports whether the value changed, so setting the same value again
                // raises no IsSelectedChanged.
                if (SetProperty(ref isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string Name
        {
            get
            {
                // A null slot contributes an empty string through the null-conditional, so a set
                // with only slot 0 filled is named like "Speed, " and an empty set is just ", ".
                if (parameters.Length < 2)
                    return string.Empty;
                return parameters[0]?.DisplayName + ", " + parameters[1]?.DisplayName;
            }
        }

        /// <summary>
        /// Exposes the array itself, so a reader sees later slot changes, but a list obtained
        /// before a z-axis toggle keeps referring to the old array that Array.Resize replaced.
        /// </summary>
        public IReadOnlyList<IParameterController> ParameterControllers => parameters;

        /// <summary>
        /// Counts occupied slots: incremented only when AddParameter fills a null slot and
        /// decremented only when RemoveParameter clears an occupied one.
        /// </summary>
        public int ParameterCount { get; private set; }

        ///<inheritdoc />
        public int TargetIndex { get; set; }

        public bool UseParameterColors
        {
            get => useParameterColors;
            set
            {
                // Read before the flag changes so the comparison is between effective colours;
                // with configured red and slot 1 also red, toggling raises nothing.
                AtlasColor oldColor = Color;

                if (SetProperty(ref useParameterColors, value))
                {
                    OnColorChanged(oldColor, Color);
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="ScatterplotDisplaySet" /> can contain up to three parameters, including the optional z-axis parameter.
        /// </summary>
        public bool UseZAxis
        {
            get => useZAxis;
            set
            {
                // Changing the flag resizes the array at once; turning it off first removes and
                // disposes any controller in slot 2.
                if (useZAxis != value)
                {
                    useZAxis = value;
                    UpdateParameterArrayLength();
                }
            }
        }
        #endregion

        #region Methods

        public IBatchSampleDataResult GetDataResultLocked()
        {
            lock (dataResultLock)
            {
                // Lock is called inside the same critical section SetDataResult uses, so the
                // returned result cannot be unlocked by a concurrent replacement between being
                // read and being locked. Returns null when no result is set.
                dataResult?.Lock();
                return dataResult;
            }
        }

        public void SetDataResult(IBatchSampleDataResult result)
        {
            lock (dataResultLock)
            {
                // Setting the same instance again returns early, so it is neither locked a second
                // time nor announced.
                if (ReferenceEquals(result, dataResult))
                {
                    return;
                }

                // The incoming result is locked before the outgoing one is unlocked, so the set
                // never holds an unlocked result; passing null just releases the current one.
                if (result != null)
                {
                    result.Lock();
                }

                dataResult?.Unlock();

                dataResult = result;
            }

            // Raised after leaving the lock, so handlers run without dataResultLock held.
            DataResultChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Add a parameter to the ParameterSet. Parameters are added in first available slot,
        /// there is no support at present for inserting a parameter earlier in the set.
        /// </summary>
        public void AddParameter(IParameterController parameterController, int parameterIndex = -1)
        {
            lock (parameterCollectionLock)
            {
                // An explicit index is used as given, even if that slot is occupied; -1 asks for
                // the lowest empty slot, for example 1 when the array is [A, null].
                int newParameterSlot = parameterIndex != -1 ? parameterIndex : GetNextEmptyParameterSlotIndex();

                // Covers both a full array (GetNextEmptyParameterSlotIndex returned -1) and an
                // explicit index outside the current length; nothing is added, but
                // UpdateParameterColor still runs after the lock.
                if (newParameterSlot < 0 || newParameterSlot >= parameters.Length)
                {
                    logger.Error("Attempt to add parameter to a full display set");
                }
                else
                {
                    // When the slot already held a controller it is overwritten, and
                    // ParameterCount and IsEmpty stay as they were.
                    bool isEmptyBeforeAdd = parameters[newParameterSlot] == null;

                    //First available slot used for insertion. No underlying collection
                    //to handle gaps in the parameter array.
                    parameters[newParameterSlot] = parameterController;

                    // The first controller added to a set whose key is Empty supplies the set's
                    // CompositeSessionKey; later additions leave it alone.
                    if (CompositeSessionKey == CompositeSessionKey.Empty)
                    {
                        CompositeSessionKey = parameterController.CompositeSessionKey;
                    }

                    //Update the parameter model
                    parameterController.SetScatterplotDisplaySet(newParameterSlot, displayIndex);

                    //Ensure you are subscribed to the events
                    SubscribeToParameterEvents(parameterController);

                    if (isEmptyBeforeAdd)
                    {
                        ParameterCount++;
                        IsEmpty = false;
                    }

                    ParameterAdded?.Invoke(this, new ParameterControllerEventArgs(parameterController, null));

                    // Evaluated after the new controller is in place, so ParametersSynchronised
                    // fires on the addition that completes synchronisation and again on any later
                    // addition while it still holds.
                    if (AreParametersSynchronised)
                    {
                        NotifyParametersSynchronised();
                    }
                }
            }

            // Runs outside the lock because slot 1 may now hold a different controller whose
            // colour has to be cached.
            UpdateParameterColor();
        }

        /// <summary>
        /// Clears the composite session key of this <see cref="ScatterplotDisplaySet"/>.
        /// </summary>
        public void Clear()
        {
            // Only the key is reset; the controllers, ParameterCount and IsEmpty are left
            // untouched.
            CompositeSessionKey = SELNEVO.Core.CompositeSessionKey.Empty;
        }

        public void RefreshCompositeSessionKeyFromParameters()
        {
            // Takes the key of the first slot, in slot order, holding an available controller;
            // with none, FirstOrDefault yields the default of the key type rather than an explicit
            // CompositeSessionKey.Empty.
            CompositeSessionKey = parameters.Where(x => x != null && x.IsAvailable).Select(x => x.CompositeSessionKey).FirstOrDefault();
        }

        /// <exception cref="InvalidOperationException"></exception>
        public void RemoveParameter(Guid instanceIdentifier)
        {
            lock (parameterCollectionLock)
            {
                // An identifier not found in any slot throws InvalidOperationException rather than
                // being ignored.
                int parameterToRemove = GetParameterSlotIndex(instanceIdentifier);
                if (parameterToRemove == -1)
                {
                    throw new InvalidOperationException($"Failed to remove parameter {instanceIdentifier} from parameter display set {InstanceIdentifier}");
                }

                //Automatically dispose the parameter that was removed.
                RemoveParameter(parameterToRemove, true, true);
            }
        }

        public void ResetTargetIndex()
        {
            TargetIndex = -1;
        }

        /// <inheritdoc />
        public void SubstituteParameter(IParameterController parameterToRemove, IParameterController parameterToAdd)
        {
            lock (parameterCollectionLock)
            {
                if (parameterToRemove != null)
                {
                    // The slot is looked up by InstanceIdentifier, so a controller not in this set
                    // throws before anything is changed.
                    int slotToRemove = GetParameterSlotIndex(parameterToRemove.InstanceIdentifier);

                    if (slotToRemove == -1)
                    {
                        throw new InvalidOperationException($"Failed to remove parameter {parameterToRemove.InstanceIdentifier} from parameter display set {InstanceIdentifier}");
                    }

                    //Do not automatically dispose the parameter that is being removed.
                    RemoveParameter(slotToRemove, false, false);
                    //Do not set isEmpty to ensure the ScatterplotDisplaySet does not fire the ScatterplotPanel_RemovingScatterplotDisplaySet.
                    //This would automatically remove the ScatterplotDisplaySet from the DisplayedTab
                }

                // The new controller takes the lowest empty slot, which is the one just freed
                // unless a lower slot was already empty: substituting B with C in [null, B] puts C
                // in slot 0. Either argument may be null, making this a plain remove or a plain
                // add.
                if (parameterToAdd != null)
                {
                    //Insert the parameter into the first slot available.
                    AddParameter(parameterToAdd);
                }
            }
        }

        public void SwapParameters(int parameterControllerIndex1, int parameterControllerIndex2)
        {
            // Same bound as Capacity; out-of-range indices return silently instead of throwing,
            // and passing the same index twice is not rejected.
            var maxIndex = UseZAxis ? 3 : 2;

            //Validate and early exit if necessary preventing exceptions being thrown.
            if (parameterControllerIndex1 < 0 || parameterControllerIndex1 > maxIndex - 1 ||
                parameterControllerIndex2 < 0 || parameterControllerIndex2 > maxIndex - 1)
            {
                return;
            }

            lock (parameterCollectionLock)
            {
                // A default AtlasColor and an index of -1 are what an empty slot contributes to
                // the exchange below.
                AtlasColor color1 = new AtlasColor();

                AtlasColor color2 = new AtlasColor();
                int model1index = -1;
                int model2index = -1;

                if (parameters[parameterControllerIndex1] != null)
                {
                    //Store the color associated with that Parameter Control.
                    color1 = parameters[parameterControllerIndex1].Color;
                    // The stored slot index is read from the controller now at the first position
                    // so it can be written back to whichever controller ends up there.
                    model1index = parameters[parameterControllerIndex1].Model.GetValue<int>("ScatterplotDisplaySetParameterIndex", -1);

                    //Need to ensure events are unsubscribed on the controller that we are going to overwrite and
                    //then resubscribed to the controller we are going to move into it.
                    UnsubscribeFromParameterEvents(parameters[parameterControllerIndex1]);
                    ParameterRemoved?.Invoke(this, new IdentifierEventArgs<Guid>(parameters[parameterControllerIndex1].InstanceIdentifier));
                }

                if (parameters[parameterControllerIndex2] != null)
                {
                    //Store the color associated with that Parameter Control.
                    color2 = parameters[parameterControllerIndex2].Color;
                    model2index = parameters[parameterControllerIndex2].Model.GetValue<int>("ScatterplotDisplaySetParameterIndex", -1);

                    //Need to ensure events are unsubscribed on the controller that we are going to overwrite and
                    //then resubscribed to the controller we are going to move into it.
                    UnsubscribeFromParameterEvents(parameters[parameterControllerIndex2]);
                    ParameterRemoved?.Invoke(this, new IdentifierEventArgs<Guid>(parameters[parameterControllerIndex2].InstanceIdentifier));
                }

                // Exchanges the two array elements in place by reference.
                ObjectExtensions.Swap(ref parameters[parameterControllerIndex1], ref parameters[parameterControllerIndex2]);

                //dataResult may have not yet been instantiated.
                if (dataResult != null)
                {
                    // Mirrors the new slot order into the result's parameter list, copying no more
                    // than Capacity entries and no more than the result holds.
                    for (int i = 0; i < Math.Min(dataResult.Parameters.Count, maxIndex); ++i)
                    {
                        dataResult.Parameters[i] = parameters[i];
                    }
                }

                if (parameters[parameterControllerIndex1] != null)
                {
                    //Subscribe to the new events on the new Parameter controllers that have been moved into that index position.
                    SubscribeToParameterEvents(parameters[parameterControllerIndex1]);
                    // color2 came from this same controller before the exchange, so each
                    // controller gets its own colour back while the stored index comes from the
                    // slot's previous occupant. Swapping X (red, index 0) and Y (blue, index 1)
                    // leaves Y in slot 0 with blue and index 0, and X in slot 1 with red and index
                    // 1. A controller moved into a formerly empty slot receives index -1.
                    parameters[parameterControllerIndex1].Color = color2;
                    parameters[parameterControllerIndex1].Model.SetValue<int>("ScatterplotDisplaySetParameterIndex", model1index);
                    ParameterAdded?.Invoke(this, new ParameterControllerEventArgs(parameters[parameterControllerIndex1]));
                }

                if (parameters[parameterControllerIndex2] != null)
                {
                    //Subscribe to the new events on the new Parameter controllers that have been moved into that index position.
                    SubscribeToParameterEvents(parameters[parameterControllerIndex2]);
                    parameters[parameterControllerIndex2].Color = color1;
                    parameters[parameterControllerIndex2].Model.SetValue<int>("ScatterplotDisplaySetParameterIndex", model2index);
                    ParameterAdded?.Invoke(this, new ParameterControllerEventArgs(parameters[parameterControllerIndex2]));
                }

                // Raised last, after each moved controller has been resubscribed and announced
                // through ParameterAdded.
                ParametersSwapped?.Invoke(this, EventArgs.Empty);
            }

            // Slot 1 may hold a different controller after the swap, so the cached parameter
            // colour is refreshed outside the lock.
            UpdateParameterColor();
        }

        public void SyncCompositeSessionKey()
        {
            // Slot 0 decides the key; when slot 0 is empty the current key is kept.
            if (parameters.Any() && parameters[0] != null)
            {
                CompositeSessionKey = parameters[0].CompositeSessionKey;
            }

            // Raised whenever the resulting key is non-empty, even if it did not change.
            if (CompositeSessionKey != CompositeSessionKey.Empty)
            {
                SyncedToCompositeSessionKey?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Protected Methods

        /// <inheritdoc />
        protected override void OnDisposeManagedResources()
        {
            //Remove subscriptions to all the child controllers
            foreach (var parameter in parameters.Where(controller => controller != null))
            {
                // Controllers are only unsubscribed here; this method does not dispose them.
                UnsubscribeFromParameterEvents(parameter);
            }

            // Unlocks the held result and raises DataResultChanged once more, now with no result.
            SetDataResult(null);
            // Ends the signal bus subscription so no further ParameterPropertyChanged reaches the
            // disposed set.
            disposables.Dispose();
        }
        #endregion

        #region Private Methods
        private int GetNextEmptyParameterSlotIndex()
        {
            // Returns the lowest null slot, for example 1 for [A, null, C], or -1 when every slot
            // is filled.
            int emptySlot = 0;
            for (; emptySlot < parameters.Length; ++emptySlot)
            {
                if (parameters[emptySlot] == null)
                {
                    break;
                }
            }

            //array is full
            return emptySlot >= parameters.Length ? -1 : emptySlot;
        }

        private int GetParameterSlotIndex(Guid instanceIdentifier)
        {
            // Searches from the highest slot down; when no slot matches, the loop runs out at -1,
            // the value callers test for.
            int parameterSlot = parameters.Length - 1;
            for (; parameterSlot >= 0; --parameterSlot)
            {
                if (parameters[parameterSlot] != null && parameters[parameterSlot].InstanceIdentifier == instanceIdentifier)
                {
                    break;
                }
            }

            //none found
            return parameterSlot >= parameters.Length ? -1 : parameterSlot;
        }

        private void HandleCriticalMaximumChanged(object sender, EventArgs e)
        {
            // This and the other limit handlers forward only once every slot is filled, so a
            // partly built set raises none of these limit events.
            if (IsComplete)
            {
                CriticalMaximumChanged?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
            }
        }

        private void HandleCriticalMinimumChanged(object sender, EventArgs e)
        {
            if (IsComplete)
            {
                CriticalMinimumChanged?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
            }
        }

        private void HandleDisplayMaximumChanged(object sender, EventArgs e)
        {
            if (IsComplete)
            {
                DisplayMaximumChanged?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
            }
        }

        private void HandleDisplayMinimumChanged(object sender, EventArgs e)
        {
            if (IsComplete)
            {
                DisplayMinimumChanged?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
            }
        }

        private void HandleIsSelectedChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            // Only selection is forwarded; deselection raises nothing on the set.
            if (e.NewValue)
            {
                ParameterIsSelected?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
            }
        }

        private void HandleParameterControllerColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
        {
            // UpdateParameterColor reads only slot 1, so a colour change on any other slot leaves
            // the set's colour as it was.
            UpdateParameterColor();
        }

        private void HandleParameterPropertyChanged(ParameterPropertyChanged e)
        {
            // Matches on Identifier, not InstanceIdentifier, and takes the first matching slot;
            // messages for controllers outside this set are ignored.
            IParameterController parameterController = parameters.FirstOrDefault(p => p != null && p.Identifier == e.Data.Identifier);
            if (parameterController == null)
            {
                return;
            }

            //Handle events raised by ParameterController
            switch (e.Data.PropertyName)
            {
                // Only the display-range properties are handled, routed through the same handlers
                // as the controller events and so also held back until IsComplete; other property
                // names fall through.
                case nameof(IParameterController.DisplayMaximum):
                    HandleDisplayMaximumChanged(parameterController, null);
                    break;

                case nameof(IParameterController.DisplayMinimum):
                    HandleDisplayMinimumChanged(parameterController, null);
                    break;
            }
        }

        private void HandleShowCriticalLimitsChanged(object sender, EventArgs e)
        {
            // Limit visibility changes are forwarded even while the set is incomplete.
            ShowCriticalLimitsChanged?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
        }

        private void HandleShowWarningLimitsChanged(object sender, EventArgs e)
        {
            ShowWarningLimitsChanged?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
        }

        private void HandleWarningMaximumChanged(object sender, EventArgs e)
        {
            if (IsComplete)
            {
                WarningMaximumChanged?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
            }
        }

        private void HandleWarningMinimumChanged(object sender, EventArgs e)
        {
            if (IsComplete)
            {
                WarningMinimumChanged?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
            }
        }

        private void InitialiseParametersArray()
        {
            int arrayCapacity = UseZAxis ? 3 : 2;

            if (parameters == null)
            {
                parameters = new IParameterController[arrayCapacity];
            }
            else
            {
                // Array.Resize keeps the leading elements: growing to 3 adds a null z slot and
                // shrinking drops slot 2, which UpdateParameterArrayLength has already emptied.
                // The length-changed event is raised only on this resize path, not on first
                // creation.
                Array.Resize(ref parameters, arrayCapacity);
                ParameterArrayLengthChanged?.Invoke(this, EventArgs.Empty);
            }

            // On first creation slot 1 is still null, so this returns without touching the colour.
            UpdateParameterColor();
        }

        private void NotifyParametersSynchronised()
        {
            ParametersSynchronised?.Invoke(this, EventArgs.Empty);
        }

        private void OnColorChanged(AtlasColor oldColor, AtlasColor newColor)
        {
            // Suppresses the event when the effective colour is unchanged.
            if (oldColor != newColor)
            {
                ColorChanged?.Invoke(this, new ValueChangedEventArgs<AtlasColor>(oldColor, newColor));
            }
        }

        private void RemoveParameter(int parameterSlot, bool checkEmpty, bool disposeRemovedParameter)
        {
            // Stays Guid.Empty when the slot was already empty, and ParameterRemoved is raised
            // with that value anyway.
            Guid instanceIdentifier = Guid.Empty;

            IParameterController removedParameterController = parameters[parameterSlot];
            if (removedParameterController != null)
            {
                instanceIdentifier = removedParameterController.InstanceIdentifier;

                //Unsubscribe from events on the parameter to be removed.
                UnsubscribeFromParameterEvents(removedParameterController);

                parameters[parameterSlot] = null;

                //Optionally dispose of the removed parameter.
                if (disposeRemovedParameter)
                {
                    removedParameterController.Dispose();
                }

                ParameterCount--;
            }

            // && binds tighter than ||, so the set is marked empty either when checkEmpty is true
            // and no controllers remain, or when every slot holds an unavailable controller.
            // Marking it empty also clears the session key.
            if (checkEmpty && ParameterCount == 0 || parameters.All(x => x != null && !x.IsAvailable))
            {
                IsEmpty = true;
                CompositeSessionKey = CompositeSessionKey.Empty;
            }

            ParameterRemoved?.Invoke(this, new IdentifierEventArgs<Guid>(instanceIdentifier));
            // If slot 1 was the one cleared, the cached parameter colour keeps its previous value.
            UpdateParameterColor();
        }

        private void SetParameterControllerDisplayIndexes(int index)
        {
            foreach (var parameterController in parameters)
            {
                if (parameterController == null)
                {
                    continue;
                }

                var parameterModel = parameterController.Model;
                if (parameterModel == null)
                {
                    continue;
                }

                // Written under the same key on each controller; null controllers and controllers
                // without a model are skipped.
                parameterModel.SetValue<int>("ScatterplotDisplaySetIndex", index);
            }
        }

        private void SubscribeToParameterEvents(IParameterController parameterController)
        {
            // The handler list must match UnsubscribeFromParameterEvents one for one, or a removed
            // controller would keep raising events into this set.
            logger.Trace("ScatterplotDisplaySet Id:{0} is subscribing to events on ParameterController Id:{1} ({2})", InstanceIdentifier, parameterController.InstanceIdentifier, parameterController.Identifier);
            parameterController.DisplayMaximumChanged += HandleDisplayMaximumChanged;
            parameterController.DisplayMinimumChanged += HandleDisplayMinimumChanged;
            parameterController.CriticalMaximumChanged += HandleCriticalMaximumChanged;
            parameterController.CriticalMinimumChanged += HandleCriticalMinimumChanged;
            parameterController.ShowCriticalLimitsChanged += HandleShowCriticalLimitsChanged;
            parameterController.ShowWarningLimitsChanged += HandleShowWarningLimitsChanged;
            parameterController.WarningMaximumChanged += HandleWarningMaximumChanged;
            parameterController.WarningMinimumChanged += HandleWarningMinimumChanged;
            parameterController.IsSelectedChanged += HandleIsSelectedChanged;
            parameterController.ColorChanged += HandleParameterControllerColorChanged;
        }

        private void UnsubscribeFromParameterEvents(IParameterController parameterController)
        {
            logger.Trace("ScatterplotDisplaySet Id:{0} is unsubscribing from events on ParameterController Id:{1} ({2})", InstanceIdentifier, parameterController.InstanceIdentifier, parameterController.Identifier);
            parameterController.DisplayMaximumChanged -= HandleDisplayMaximumChanged;
            parameterController.DisplayMinimumChanged -= HandleDisplayMinimumChanged;
            parameterController.CriticalMaximumChanged -= HandleCriticalMaximumChanged;
            parameterController.CriticalMinimumChanged -= HandleCriticalMinimumChanged;
            parameterController.ShowCriticalLimitsChanged -= HandleShowCriticalLimitsChanged;
            parameterController.ShowWarningLimitsChanged -= HandleShowWarningLimitsChanged;
            parameterController.WarningMaximumChanged -= HandleWarningMaximumChanged;
            parameterController.WarningMinimumChanged -= HandleWarningMinimumChanged;
            parameterController.IsSelectedChanged -= HandleIsSelectedChanged;
            parameterController.ColorChanged -= HandleParameterControllerColorChanged;
        }

        private void UpdateParameterArrayLength()
        {
            //When changing the length of the parameters array if we are making it shorter we assume
            //that we are removing the zAxis. In this situation we need to explicitly remove the
            //final parameter using the RemoveParameter method to ensure that subscriptions are removed.
            if (!UseZAxis)
            {
                // Runs while the array still has three slots, so a controller in slot 2 is
                // unsubscribed, disposed and counted down before the resize discards it. With slot
                // 2 empty it still raises ParameterRemoved with Guid.Empty and, if nothing
                // remains, marks the set empty.
                RemoveParameter(2, true, true);
            }

            InitialiseParametersArray();
        }

        private void UpdateParameterColor()
        {
            // The set's parameter colour comes from slot 1 only; with slot 1 empty nothing
            // changes.
            if (parameters.Length < 2 || parameters[1] == null)
            {
                return;
            }

            AtlasColor oldColor = parameterColor;

            parameterColor = parameters[1].Color;
            // The cache is refreshed either way, but ColorChanged is raised only while parameter
            // colours are the effective colour.
            if (UseParameterColors)
            {
                OnColorChanged(oldColor, parameterColor);
            }
        }
        #endregion
    }

    internal static class ScatterplotDisplaySetExtensions
    {
        internal static bool IsDisplaySetSlotAvailable(this IScatterplotDisplaySet scatterplotDisplaySet, int possibleTarget)
        {
            // Only negative indices are screened; an index past the end of ParameterControllers
            // goes straight to its indexer.
            if (possibleTarget < 0)
                return false;
            // A slot counts as available when it holds null.
            return scatterplotDisplaySet.ParameterControllers[possibleTarget] == null;
        }
    }
}
