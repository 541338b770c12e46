/*
 * Groups up to two parameter controllers into one display set held in a fixed two-slot array, and
 * tracks their count, the set's empty state, color, display index, composite session key and a
 * shared batch data result. Controllers are placed, removed, substituted or swapped under
 * parameterCollectionLock. Each placed controller is subscribed to, so its display range and
 * selection events are relayed as the set's own events, and each removed one is unsubscribed. The
 * data result sits under a separate lock, with Lock and Unlock paired so the set holds one lock on
 * the result it stores. Disposal unsubscribes from every controller, drops the array and releases
 * the data result.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

using SELNEVO.Core;

using System.ComponentModel;

using System.Reactive.Disposables;
using System.Windows.Media;

#nullable enable

namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets
{
    internal sealed class DisplaySet : DisposableBase, IDisplaySet
    {
        private readonly ILogger logger;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;

        private AtlasColor color;
        /// <summary>
        /// Guards dataResult and the Lock and Unlock calls made on it, separately from the
        /// parameter lock, so data access does not wait on slot changes.
        /// </summary>
        private readonly object dataResultLock = new object();
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private IBatchSampleDataResult? dataResult;
        private int displayIndex;
        private bool isEmpty;
        private bool isSelected;
        /// <summary>
        /// Serialises changes to the slots and ParameterCount in the add, remove, substitute and
        /// swap methods. It is a Monitor lock, so SubstituteParameter can call AddParameter while
        /// already holding it.
        /// </summary>
        private readonly object parameterCollectionLock = new object();

        /// <summary>
        /// Two slots indexed by position in the set; a null entry is an empty slot, and the array
        /// itself is null only after disposal.
        /// </summary>
        private IParameterController?[]? parameters;

        /// <summary>
        /// InitialiseParametersArray runs here, so ParameterControllers is a two-slot array from
        /// construction on, and ResetTargetIndex starts TargetIndex at -1.
        /// </summary>
        public DisplaySet(ILogger logger, ISessionService sessionService, ISignalBus signalBus)
        {
            this.logger = logger;
            this.sessionService = sessionService;
            this.signalBus = signalBus;

            this.InstanceIdentifier = Guid.NewGuid();
            this.IsEmpty = true;
            this.ParameterCount = 0;
            this.ResetTargetIndex();
            this.InitialiseParametersArray();
        }

        public event EventHandler<ValueChangedEventArgs<AtlasColor>>? ColorChanged;
        public event EventHandler? DataResultChanged;
        public event EventHandler? DisplayIndexChanged;
        public event EventHandler<ParameterControllerEventArgs>? DisplayMaximumChanged;
        public event EventHandler<ParameterControllerEventArgs>? DisplayMinimumChanged;
        public event EventHandler? IsEmptyChanged;
        public event EventHandler? IsSelectedChanged;
        public event EventHandler<ParameterControllerEventArgs>? ParameterAdded;
        public event EventHandler? ParameterArrayLengthChanged;
        public event EventHandler<ParameterControllerEventArgs>? ParameterIsSelected;
        public event EventHandler<IdentifierEventArgs<Guid>>? ParameterRemoved;
        public event EventHandler? ParametersSynchronised;
        public event PropertyChangedEventHandler? PropertyChanged;
        public event EventHandler? SyncedToCompositeSessionKey;

        /// <summary>
        /// True when every occupied slot holds an available controller. With both slots empty, All
        /// over no items gives true; after disposal the null array gives false.
        /// </summary>
        public bool AreParametersSynchronised =>
            (this.parameters is null) switch
            {
                false => this.parameters!
                    .Where(p => p is not null)
                    .All(p => p!.IsAvailable),
                _ => false,
            };

        public AtlasColor[] AvailableColors => AtlasColors.AtlasSystemColoursOrdered;

        public int Capacity => 2;

        public AtlasColor Color
        {
            get => this.color;
            set
            {
                // A change raises ColorChanged with the old and new values, then PropertyChanged
                // for Color and for MColor, since MColor is derived from Color.
                if (value != this.color)
                {
                    var previousValue = this.color;
                    this.color = value;

                    this.ColorChanged?.Invoke(this, new ValueChangedEventArgs<AtlasColor>(previousValue, value));
                    this.OnPropertyChanged();
                    this.OnPropertyChanged(nameof(this.MColor));
                }
            }
        }

        public CompositeSessionKey CompositeSessionKey { get; private set; }

        public int DisplayIndex
        {
            get => this.displayIndex;
            set
            {
                if (this.displayIndex == value) { return; }

                this.displayIndex = value;
                // Each controller's model gets the new index before DisplayIndexChanged fires, so
                // handlers already see the models in step.
                this.SetParameterControllerDisplayIndexes(value);
                this.DisplayIndexChanged?.Invoke(this, new EventArgs());
            }
        }

        public bool HideTrace { get; set; }

        public Guid InstanceIdentifier { get; }

        private bool IsActive =>
            this.ParameterControllers.Length < 2 ? false :
                this.ParameterControllers
                .Take(2)
                .All(pc => pc is not null && pc.IsAvailable);

        /// <summary>
        /// True only when ParameterCount reaches Capacity and both slots are non-null; for example,
        /// one controller in slot 0 gives a count of 1 and false.
        /// </summary>
        public bool IsComplete =>
            this.ParameterCount == this.Capacity ? this.ParameterControllers
                .All(pc => pc is not null) : false;

        public bool IsEmpty
        {
            get => this.isEmpty;
            private set
            {
                // Raises IsEmptyChanged only on an actual change, so repeated removals that keep
                // the set empty stay quiet.
                if (this.isEmpty == value) { return; }

                this.isEmpty = value;
                this.IsEmptyChanged?.Invoke(this, new EventArgs());
            }
        }

        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                if (this.isSelected == value) { return; }
                this.isSelected = value;
                this.IsSelectedChanged?.Invoke(this, new EventArgs());
                this.OnPropertyChanged();
            }
        }

        public System.Windows.Media.Color MColor
        {
            get => this.Color.ToMediaColor();
        }

        /// <summary>
        /// Returns name as "Parameter 1 DisplayName, Parameter 2 DisplayName"
        /// </summary>
        public string Name
        {
            get
            {
                // An empty slot contributes an empty display name.
                if(this.ParameterControllers.Length < 2 ) { return string.Empty; }

                // A null slot makes the conditional access yield null, which concatenation treats
                // as empty: controller A in slot 0 and nothing in slot 1 give "A, ".
                return this.ParameterControllers[0]?.DisplayName + ", " + this.ParameterControllers[1]?.DisplayName;
            }
        }

        public IParameterController?[] ParameterControllers
        {
            get => this.parameters!;
            // Only disposal uses this setter, to null the array, and a null value skips
            // UpdateParameterArrayLength.
            private set
            {
                this.parameters = value;

                if (this.parameters is not null)
                {
                    this.UpdateParameterArrayLength();
                }
            }
        }

        /// <summary>
        /// Counts occupied slots. AddParameter raises it only when it fills an empty slot, and
        /// RemoveParameter lowers it only when the slot was occupied.
        /// </summary>
        public int ParameterCount { get; private set; }

        public int TargetIndex { get; set; }

        public bool Visible { get; set; }

        #region Interface Methods

        /// <summary>
        /// Takes an extra Lock on the current result inside dataResultLock, so SetDataResult cannot
        /// swap or unlock it in between. This class never releases that extra lock, so the caller
        /// must Unlock it. Returns null when no result is held.
        /// </summary>
        public IBatchSampleDataResult? GetDataResultLocked()
        {
            lock (dataResultLock)
            {
                dataResult?.Lock();
                return dataResult;
            }
        }

        public void SetDataResult(IBatchSampleDataResult? result)
        {
            lock (dataResultLock)
            {
                // Passing the result already held does nothing and raises no event.
                if (result == dataResult) { return; }

                // The new result is locked before the old one is unlocked, so the set always holds
                // one lock on whichever result it stores; null clears it without locking anything.
                result?.Lock();
                dataResult?.Unlock();
                dataResult = result;
            }

            // Raised after leaving the lock, so handlers run without dataResultLock held.
            DataResultChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// A parameterIndex of -1 means the lowest empty slot; an explicit index must be 0 or 1 and
        /// overwrites whatever is in that slot.
        /// </summary>
        public void AddParameter(IParameterController parameterController, int parameterIndex = -1)
        {
            var addedToCollection = false;
            var synchronised = false;

            lock (this.parameterCollectionLock)
            {
                var slotIndex = parameterIndex != -1 ?
                    parameterIndex
                    : this.GetNextEmptyParameterSlotIndex();

                // slotIndex is -1 only when no slot is free, for example with both slots filled
                // and no explicit index; that case logs an error and adds nothing.
                if (slotIndex is >= 0 and var slot) // valid slot
                {
                    // Replacing an occupied slot leaves ParameterCount and IsEmpty unchanged; only
                    // filling an empty slot counts as a new parameter.
                    var isNewParameter = this.ParameterControllers[slot] is null;

                    this.ParameterControllers[slot] = parameterController;

                    // The first controller added while the key is Empty supplies the set's
                    // composite session key, and later additions leave it as it is.
                    if (this.CompositeSessionKey == CompositeSessionKey.Empty)
                    {
                        this.CompositeSessionKey = parameterController.CompositeSessionKey;
                    }

                    this.SubscribeToParameterEvents(parameterController);

                    if (isNewParameter)
                    {
                        this.ParameterCount++;
                        this.IsEmpty = false;
                    }

                    if(this.AreParametersSynchronised)
                    {
                        synchronised = true;
                    }

                    addedToCollection = true;
                }
                else
                {
                    this.logger.Error("Attempt to add parameter to a full display set");
                }
            }

            // Events are raised after leaving the lock so handlers do not run while holding it.
            // The exception is a call from SubstituteParameter, whose outer lock is still held.
            if (addedToCollection)
            {
                this.ParameterAdded?.Invoke(this, new ParameterControllerEventArgs(parameterController));

                if (synchronised) { this.NotifyParametersSynchronised(); }
            }
        }

        public void Clear()
        {
            this.CompositeSessionKey = CompositeSessionKey.Empty;
        }

        public void RefreshCompositeSessionKeyFromParameters()
        {
            // Takes the key of the first occupied slot, so slot 1 is used when slot 0 is empty;
            // with both slots empty, FirstOrDefault yields the type's default.
            this.CompositeSessionKey = this.ParameterControllers
                .Where(x => x is not null)
                .Select(x => x!.CompositeSessionKey)
                .FirstOrDefault();
        }

        /// <summary>
        /// Unlike SubstituteParameter, this disposes the removed controller and marks the set empty
        /// once the count reaches zero; an identifier found in neither slot throws
        /// InvalidOperationException.
        /// </summary>
        public void RemoveParameter(Guid instanceIdentifier)
        {
            lock (this.parameterCollectionLock)
            {
                var parameterSlotIndex = this.GetParameterSlotIndex(instanceIdentifier);
                if (parameterSlotIndex == -1)
                {
                    throw new InvalidOperationException($"Failed to remove parameter {instanceIdentifier} from parameter display set {this.InstanceIdentifier}");
                }

                this.RemoveParameter(parameterSlotIndex, true, true);
            }
        }

        public void ResetTargetIndex()
        {
            this.TargetIndex = -1;
        }

        /// <summary>
        /// Replaces one controller with another as a single step under the lock. The removed
        /// controller is not disposed and cannot flag the set empty, so swapping the last
        /// controller for a new one raises no IsEmptyChanged. Either argument may be null to only
        /// add or only remove. The new controller goes to the lowest empty slot, which is the one
        /// just freed when the set was full.
        /// </summary>
        public void SubstituteParameter(IParameterController? parameterToRemove, IParameterController? parameterToAdd)
        {
            lock (this.parameterCollectionLock)
            {
                if (parameterToRemove is not null)
                {
                    var parameterSlotIndex = this.GetParameterSlotIndex(parameterToRemove.InstanceIdentifier);
                    if (parameterSlotIndex == -1)
                    {
                        throw new InvalidOperationException($"Failed to remove parameter {parameterToRemove.InstanceIdentifier} from parameter display set {this.InstanceIdentifier}");
                    }

                    this.RemoveParameter(parameterSlotIndex, false, false);
                }

                if (parameterToAdd is not null)
                {
                    this.AddParameter(parameterToAdd);
                }
            }
        }

        /// <summary>
        /// Indices outside 0 to 1 are ignored silently. Each occupant is unsubscribed and reported
        /// through ParameterRemoved, the two slots are exchanged, and then each is resubscribed and
        /// reported through ParameterAdded, so listeners see the move as a removal and a
        /// re-addition.
        /// </summary>
        public void SwapParameters(int parameterControllerIndex1, int parameterControllerIndex2)
        {
            const int maxParameterCount = 2;

            if (parameterControllerIndex1 is < 0 or > maxParameterCount - 1
                || parameterControllerIndex2 is < 0 or > maxParameterCount - 1)
            {
                return;
            }

            lock (parameterCollectionLock)
            {
                // Colors and stored indices are captured before the exchange; an empty slot leaves
                // the defaults, a new AtlasColor and -1.
                var parameter1Color = new AtlasColor();
                var parameter2Color = new AtlasColor();
                var parameter1Index = -1;
                var parameter2Index = -1;
                var p2Original = this.ParameterControllers[parameterControllerIndex2];

                if (this.ParameterControllers[parameterControllerIndex1] is not null)
                {
                    parameter1Color = this.ParameterControllers[parameterControllerIndex1]!.Color;//sets up values for later
                    parameter1Index = this.ParameterControllers[parameterControllerIndex1]!.Model.GetValue("DisplaySetParameterIndex", -1);

                    this.UnsubscribeFromParameterEvents(this.ParameterControllers[parameterControllerIndex1]!);

                    this.ParameterRemoved?.Invoke(this, new IdentifierEventArgs<Guid>(this.ParameterControllers[parameterControllerIndex1]!.InstanceIdentifier));
                }

                if (p2Original is not null)
                {
                    parameter2Color = p2Original!.Color;
                    parameter2Index = p2Original!.Model.GetValue("DisplaySetParameterIndex", -1);

                    this.UnsubscribeFromParameterEvents(this.ParameterControllers[parameterControllerIndex2]!);

                    this.ParameterRemoved?.Invoke(this, new IdentifierEventArgs<Guid>(this.ParameterControllers[parameterControllerIndex2]!.InstanceIdentifier));
                }

                ObjectExtensions.Swap(ref this.ParameterControllers[parameterControllerIndex1], ref this.ParameterControllers[parameterControllerIndex2]);


                //Update the Atlas.Model to reflect the change - needed to re-open the layout persisted
                if (this.dataResult is not null)
                {
                    // Rewrites only the first two positions of the result's parameter list, and
                    // fewer if the list is shorter.
                    for (var i = 0; i < Math.Min(this.dataResult.Parameters.Count, maxParameterCount); i++)
                    {
                        this.dataResult.Parameters[i] = this.ParameterControllers[i];
                    }
                }

                //trigger the property updates as if we changed the parameters individually rather than swapped them
                if (this.ParameterControllers[parameterControllerIndex1] is not null)
                {
                    this.SubscribeToParameterEvents(this.ParameterControllers[parameterControllerIndex1]!);
                    // Each controller gets back its own captured color, while
                    // "DisplaySetParameterIndex" stays with the slot. With A in slot 0 and B in
                    // slot 1, B ends in slot 0 holding A's old value and A ends in slot 1 holding
                    // B's. With slot 1 empty, A receives -1.
                    this.ParameterControllers[parameterControllerIndex1]!.Color = parameter2Color;
                    this.ParameterControllers[parameterControllerIndex1]!.Model.SetValue("DisplaySetParameterIndex", parameter1Index);

                    this.ParameterAdded?.Invoke(this, new ParameterControllerEventArgs(this.ParameterControllers[parameterControllerIndex1]!));
                }

                if (this.ParameterControllers[parameterControllerIndex2] is not null)
                {
                    this.SubscribeToParameterEvents(this.ParameterControllers[parameterControllerIndex2]!);
                    this.ParameterControllers[parameterControllerIndex2]!.Color = parameter1Color;
                    this.ParameterControllers[parameterControllerIndex2]!.Model.SetValue("DisplaySetParameterIndex", parameter2Index);

                    this.ParameterAdded?.Invoke(this, new ParameterControllerEventArgs(this.ParameterControllers[parameterControllerIndex2]!));
                }

            }
        }

        /// <summary>
        /// Copies the key from slot 0 only, so an empty slot 0 keeps the current key even if slot 1
        /// holds a controller. SyncedToCompositeSessionKey fires only when the resulting key is not
        /// Empty.
        /// </summary>
        public void SyncCompositeSessionKey()
        {
            if (this.ParameterControllers.Any() && this.ParameterControllers[0] is not null)
            {
                this.CompositeSessionKey = this.ParameterControllers[0]!.CompositeSessionKey;
            }

            if (this.CompositeSessionKey != CompositeSessionKey.Empty)
            {
                this.SyncedToCompositeSessionKey?.Invoke(this, new EventArgs());
            }
        }

        #region Overrides of DisposableBase

        /// <summary>
        /// Unsubscribing first stops the controllers from calling back into this set; the
        /// controllers themselves are not disposed here. SetDataResult(null) then releases the held
        /// result and raises DataResultChanged.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            foreach (var parameterController in this.ParameterControllers)
            {
                if (parameterController is not null)
                {
                    this.UnsubscribeFromParameterEvents(parameterController);
                }
            }

            this.ParameterControllers = null!;

            this.SetDataResult(null);

            this.disposables.Dispose();
        }

        #endregion

        /// <summary>
        /// Returns the lowest empty slot, or -1 when both are filled: A in slot 0 with slot 1 empty
        /// gives 1, and B in slot 1 with slot 0 empty gives 0.
        /// </summary>
        private int GetNextEmptyParameterSlotIndex()
        {
            var slotIndex = 0;
            while (slotIndex < this.ParameterControllers.Length)
            {
                if (this.ParameterControllers[slotIndex] is null) { break; }
                slotIndex++;
            }

            if (slotIndex >= this.ParameterControllers.Length)
            {
                return -1;
            }

            return slotIndex;
        }

        /// <summary>
        /// Searches from the last slot down; when nothing matches, the loop ends with slotIndex at
        /// -1, which callers treat as not found.
        /// </summary>
        private int GetParameterSlotIndex(Guid instanceIdentifier)
        {
            var slotIndex = this.ParameterControllers.Length - 1;
            while (slotIndex >= 0)
            {
                if (this.ParameterControllers[slotIndex] is not null
                    && this.ParameterControllers[slotIndex]!.InstanceIdentifier == instanceIdentifier)
                {
                    break;
                }
                slotIndex--;
            }


            if (slotIndex >= this.ParameterControllers.Length)
            {
                return -1;
            }

            return slotIndex;
        }

        /// <summary>
        /// The sender is passed on as the controller; a sender that is not an IParameterController
        /// arrives as null in the event args.
        /// </summary>
        private void HandleDisplayMaximumChanged(object? sender, EventArgs e)
        {
            this.DisplayMaximumChanged?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
        }

        private void HandleDisplayMinimumChanged(object? sender, EventArgs e)
        {
            this.DisplayMinimumChanged?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
        }
        /// <summary>
        /// Only a change to selected is relayed; deselection raises nothing.
        /// </summary>
        private void HandleIsSelectedChanged(object? sender, ValueChangedEventArgs<bool> e)
        {
            if (e.NewValue is true)
            {
                this.ParameterIsSelected?.Invoke(this, new ParameterControllerEventArgs(sender as IParameterController));
            }
        }

        /// <summary>
        /// Creates the two slots on the first call. Otherwise it resizes the array to two, dropping
        /// extra entries or padding with nulls, and raises ParameterArrayLengthChanged.
        /// </summary>
        private void InitialiseParametersArray()
        {
            const int parameterCount = 2;

            if (this.parameters is null)
            {
                this.parameters = new IParameterController[parameterCount];
            }
            else
            {
                Array.Resize(ref this.parameters, parameterCount);
                this.ParameterArrayLengthChanged?.Invoke(this, new EventArgs());
            }
        }

        private void NotifyParametersSynchronised()
        {
            this.ParametersSynchronised?.Invoke(this, new EventArgs());
        }

        private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Clears a slot and lowers the count only if the slot was occupied, but ParameterRemoved
        /// is raised either way, with Guid.Empty for an empty slot. With checkEmpty, reaching zero
        /// controllers marks the set empty and clears its key. The event fires while the caller
        /// holds parameterCollectionLock.
        /// </summary>
        private void RemoveParameter(int parameterSlot, bool checkEmpty, bool disposeRemovedParameter)
        {
            var parameterControllerIdentifier = Guid.Empty;

            var parameterController = this.ParameterControllers[parameterSlot];
            if (parameterController is not null)
            {
                parameterControllerIdentifier = parameterController.InstanceIdentifier;

                this.UnsubscribeFromParameterEvents(parameterController);

                this.ParameterControllers[parameterSlot] = null;

                if (disposeRemovedParameter)
                {
                    parameterController.Dispose();
                }

                this.ParameterCount--;
            }

            if ((checkEmpty && this.ParameterCount == 0) ||
                 this.ParameterControllers.All(x => x is not null && !x.IsAvailable))
            {
                this.IsEmpty = true;
                this.CompositeSessionKey = CompositeSessionKey.Empty;
            }

            this.ParameterRemoved?.Invoke(this, new IdentifierEventArgs<Guid>(parameterControllerIdentifier));
        }

        private void SetParameterControllerDisplayIndexes(int index)
        {
            foreach (var p in this.ParameterControllers)
            {
                if (p is null) { continue; }

                var model = p.Model;
                if (model is null) { continue; }

                model.SetValue("DisplaySetIndex", index);
            }
        }

        /// <summary>
        /// Each call adds the handlers again, so every subscribe must be matched by one unsubscribe
        /// or the set relays duplicate events.
        /// </summary>
        private void SubscribeToParameterEvents(IParameterController parameterController)
        {
            this.logger.Trace("DisplaySet Id:{0} is subscribing to events on ParameterController Id:{1} ({2})", this.InstanceIdentifier, parameterController.InstanceIdentifier, parameterController.Identifier);

            parameterController.DisplayMaximumChanged += this.HandleDisplayMaximumChanged;
            parameterController.DisplayMinimumChanged += this.HandleDisplayMinimumChanged;
            parameterController.IsSelectedChanged += this.HandleIsSelectedChanged;
        }

        private void UnsubscribeFromParameterEvents(IParameterController parameterController)
        {
            this.logger.Trace("DisplaySet Id:{0} is unsubscribing from events on ParameterController Id:{1} ({2})", this.InstanceIdentifier, parameterController.InstanceIdentifier, parameterController.Identifier);

            parameterController.DisplayMaximumChanged -= this.HandleDisplayMaximumChanged;
            parameterController.DisplayMinimumChanged -= this.HandleDisplayMinimumChanged;
            parameterController.IsSelectedChanged -= this.HandleIsSelectedChanged;
        }

        private void UpdateParameterArrayLength()
        {
            this.RemoveParameter(2, true, true);

            this.InitialiseParametersArray();
        }
    }
}
