using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Model;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IParameterSetController"/>: a parameter of a display across the composite sessions of its set, one
    /// parameter controller a session, the primary session's first.
    /// </summary>
    public sealed class ParameterSetController : IParameterSetController
    {
        private readonly object controllersLock = new object();
        private readonly AtlasColor color;
        /// <summary>
        /// Lists are never changed in place: adding, removing and clearing each store a new list
        /// under the lock. A list handed out by ParameterControllers therefore stays as it was
        /// while callers enumerate it without the lock.
        /// </summary>
        private List<IParameterController> parameterControllers = new List<IParameterController>();
        private bool isSelected;

        public ParameterSetController(IParameterSet parameterSet, ParameterSetModel model, AtlasColor color)
        {
            ParameterSet = parameterSet;
            Model = model;
            this.color = color;
        }

        public event EventHandler<ParameterControllerEventArgs> ParameterControllerAdded;

        public event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoved;

        public event EventHandler<ParameterControllerEventArgs> ParameterControllerCleared;

        public event AsyncCompletedEventHandler RefreshSampleDataCompleted;

        /// <summary>
        /// This is an alias: handlers added here are added to RefreshSampleDataCompleted, so both
        /// names receive the same raises.
        /// </summary>
        public event AsyncCompletedEventHandler RefreshCompleted
        {
            add => RefreshSampleDataCompleted += value;
            remove => RefreshSampleDataCompleted -= value;
        }

        public event EventHandler<ValueChangedEventArgs<bool>> IsSelectedChanged;

        public event EventHandler<ParameterControllerEventArgs> WeightedStatisticsChanged;

        public event EventHandler<ParameterControllerEventArgs> IsDifferenceChanged;

        /// <summary>
        /// The parameter (set) the controllers show.
        /// </summary>
        public IParameterSet ParameterSet { get; }

        public ParameterSetModel Model { get; }

        public string Identifier => ParameterSet.Identifier;

        public Guid InstanceIdentifier { get; } = Guid.NewGuid();

        public string Name => ParameterSet.Name;

        /// <summary>
        /// With no parameter controller yet, the display name falls back to the set's own name.
        /// </summary>
        public string DisplayName => Primary?.DisplayName ?? Name;

        public IReadOnlyList<IParameterController> ParameterControllers
        {
            get
            {
                lock (controllersLock)
                {
                    return parameterControllers;
                }
            }
        }

        public IParameterController Primary => ParameterControllers.FirstOrDefault();

        public bool IsAvailable => Primary?.IsAvailable ?? false;

        public IReadOnlyList<IParameterController> AvailableParameterControllers => ParameterControllers.Where(p => p.IsAvailable).ToList();

        public IParameterController FirstAvailableParameterController => ParameterControllers.FirstOrDefault(p => p.IsAvailable);

        public bool IsAtLeastOneParameterAvailable => ParameterControllers.Any(p => p.IsAvailable);

        /// <summary>
        /// While the set has no controller, the colour falls back to the one given at construction.
        /// </summary>
        public AtlasColor Color => Primary?.Color ?? color;

        public bool IsBackgroundParameter { get; set; }

        /// <summary>
        /// Whether the set is selected on the display; its parameter controllers follow it.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                var oldValue = isSelected;
                isSelected = value;
                // The event is raised only on a change, but the value is pushed to every
                // controller either way. A controller selected on its own is brought into line
                // even when the set's value is unchanged.
                if (oldValue != value)
                {
                    IsSelectedChanged?.Invoke(this, new ValueChangedEventArgs<bool>(InstanceIdentifier, oldValue, value));
                }

                foreach (var parameterController in ParameterControllers)
                {
                    parameterController.IsSelected = value;
                }
            }
        }

        public long Start { get; set; }

        public long End { get; set; }

        public int SampleCount { get; set; }

        public double AxisInterval { get; set; }

        public IXAxisMappingInstance AxisMappingInstance { get; set; }

        /// <summary>
        /// Reads, on the thread pool, the samples between Start and End of each parameter controller whose parameter is
        /// in its session; then raises <see cref="RefreshSampleDataCompleted"/> (with the error, if reading failed).
        /// </summary>
        public void RefreshSampleDataAsync(CompositeSessionContainerKey compositeSessionContainerKey, bool isLive, DataRequestFlags flags, object userState)
        {
            ReadAsync(Start, End, SampleCount, flags, 0, userState);
        }

        public void RefreshAsync(CompositeSessionContainerKey compositeSessionContainerKey, bool isLive, DataRequestFlags flags, object userState)
        {
            RefreshSampleDataAsync(compositeSessionContainerKey, isLive, flags, userState);
        }

        /// <summary>
        /// Reads the sampleCount values between start and end only (the part new since the last request): the request
        /// advances the data already read by currentSampleCount values.
        /// </summary>
        public void RefreshPartialAsync(long start, long end, int sampleCount, int currentSampleCount,
            CompositeSessionContainerKey compositeSessionContainerKey, bool isLive, DataRequestFlags flags, object userState)
        {
            ReadAsync(start, end, sampleCount, flags | DataRequestFlags.Advancing, currentSampleCount, userState);
        }

        private void ReadAsync(long start, long end, int sampleCount, DataRequestFlags flags, int partialSampleToAdvance, object userState)
        {
            Task.Run(() =>
            {
                Exception error = null;
                try
                {
                    // The list is taken once, at the start, so controllers added during the read
                    // are not read. Only ParameterController instances are read, one at a time.
                    // The first exception ends the loop, so later controllers keep their old data,
                    // and the error goes to the completed event.
                    foreach (var parameterController in AvailableParameterControllers.OfType<ParameterController>())
                    {
                        parameterController.Start = start;
                        parameterController.End = end;
                        // Every read gets its own new request identifier.
                        parameterController.ReadSampleData(Guid.NewGuid(), sampleCount, AxisInterval, flags, partialSampleToAdvance);
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }

                // The event is raised on the thread-pool thread, never as cancelled, and carries
                // the caller's user state.
                RefreshSampleDataCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, userState));
            });
        }

        /// <summary>
        /// Adds the parameter controller (the first added is the primary) and raises ParameterControllerAdded.
        /// </summary>
        internal void AddParameterController(IParameterController parameterController)
        {
            // The parent identifier is set before the controller joins the list, so it is already
            // set when ParameterControllerAdded handlers see the controller.
            if (parameterController is ParameterController controller)
            {
                controller.ParentInstanceIdentifier = InstanceIdentifier;
            }

            lock (controllersLock)
            {
                parameterControllers = parameterControllers.Append(parameterController).ToList();
            }

            parameterController.WeightedStatisticsChanged += HandleParameterControllerWeightedStatisticsChanged;
            parameterController.IsDifferenceChanged += HandleParameterControllerIsDifferenceChanged;

            // Appending keeps the existing first controller as the primary. Only the first
            // controller added to an empty set becomes primary.
            UpdatePrimary();

            ParameterControllerAdded?.Invoke(this, new ParameterControllerEventArgs(parameterController, this));
        }

        /// <summary>
        /// Removes the parameter controller; with notify, ParameterControllerRemoved is raised.
        /// </summary>
        internal bool RemoveParameterController(IParameterController parameterController, bool notify)
        {
            lock (controllersLock)
            {
                // A controller that is not held returns false, and it is neither unsubscribed nor
                // disposed.
                if (!parameterControllers.Contains(parameterController))
                {
                    return false;
                }

                parameterControllers = parameterControllers.Where(p => p != parameterController).ToList();
            }

            // When the primary is removed, the next controller becomes the primary.
            UpdatePrimary();
            Unsubscribe(parameterController);

            if (notify)
            {
                ParameterControllerRemoved?.Invoke(this, new ParameterControllerEventArgs(parameterController, this));
            }

            // The controller is disposed after the event, so handlers still get a live controller.
            parameterController.Dispose();
            return true;
        }

        /// <summary>
        /// Removes all the parameter controllers (before they are built again for the set's sessions), raising
        /// ParameterControllerCleared for each.
        /// </summary>
        internal IReadOnlyList<IParameterController> ClearParameterControllers()
        {
            List<IParameterController> cleared;
            lock (controllersLock)
            {
                // The list is swapped under the lock and the old one is worked through outside it,
                // so handlers run without the lock held.
                cleared = parameterControllers;
                parameterControllers = new List<IParameterController>();
            }

            foreach (var parameterController in cleared)
            {
                Unsubscribe(parameterController);
                ParameterControllerCleared?.Invoke(this, new ParameterControllerEventArgs(parameterController, this));
                parameterController.Dispose();
            }

            // Every controller returned here is already disposed.
            return cleared;
        }

        private void Unsubscribe(IParameterController parameterController)
        {
            parameterController.WeightedStatisticsChanged -= HandleParameterControllerWeightedStatisticsChanged;
            parameterController.IsDifferenceChanged -= HandleParameterControllerIsDifferenceChanged;
        }

        private void HandleParameterControllerWeightedStatisticsChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            // The sender must be the parameter controller itself, or the cast throws.
            WeightedStatisticsChanged?.Invoke(this, new ParameterControllerEventArgs((IParameterController)sender, this));
        }

        private void HandleParameterControllerIsDifferenceChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            IsDifferenceChanged?.Invoke(this, new ParameterControllerEventArgs((IParameterController)sender, this));
        }

        /// <summary>
        /// Marks the first parameter controller of the set as the primary and the others as not.
        /// </summary>
        private void UpdatePrimary()
        {
            var controllers = ParameterControllers;
            // The index counts every controller, but only ParameterController instances get the
            // flag. If the first controller is of another type, none is marked primary.
            for (var i = 0; i < controllers.Count; i++)
            {
                if (controllers[i] is ParameterController controller)
                {
                    controller.IsPrimary = i == 0;
                }
            }
        }

        public void Dispose()
        {
            foreach (var parameterController in ParameterControllers)
            {
                parameterController.Dispose();
            }
        }
    }
}
