namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using ZenteRix.Api;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Presentation.Commands;
    using ZenteRix.Api.Presentation.ViewModels;
    using ZenteRix.Plugins.Circuit.Common;
    using ZenteRix.Plugins.Circuit.Common.Extensions;
    using ZenteRix.Plugins.CircuitDisplay.Services;

    /// <summary>
    /// Defines the <see cref="CircuitPositionsViewModel{TItemViewModel, TModel}" />.
    /// </summary>
    /// <typeparam name="TItemViewModel">.</typeparam>
    /// <typeparam name="TModel">.</typeparam>
    internal abstract class CircuitPositionsViewModel<TItemViewModel, TModel> : SelectableWrapperViewModel<Plugins.Circuit.Common.Circuit>
        where TItemViewModel : CircuitPositionViewModel<TModel>
        where TModel : CircuitPosition
    {
        #region Protected Constants

        /// <summary>
        /// Defines the DistanceIncrease.
        /// </summary>
        protected const double DistanceIncrease = 100.0d;
        /// <summary>
        /// Defines the HalfRoundingValue.
        /// </summary>
        protected const double HalfRoundingValue = 5.0d;
        /// <summary>
        /// Defines the RoundingValue.
        /// </summary>
        protected const double RoundingValue = 10.0d;

        #endregion

        #region Private Fields

        /// <summary>
        /// Defines the initialNamePosition.
        /// </summary>
        private Point initialNamePosition;

        /// <summary>
        /// Defines the nextDistance.
        /// </summary>
        private double nextDistance;

        /// <summary>
        /// Defines the previousDistance.
        /// </summary>
        private double previousDistance;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="CircuitPositionsViewModel{TItemViewModel, TModel}"/> class.
        /// </summary>
        /// <param name="model">The model<see cref="Circuit.Common.Circuit"/>.</param>
        /// <param name="circuitDataProvider">The circuitDataProvider<see cref="CircuitDataProvider"/>.</param>
        /// <param name="isInEditMode">The isInEditMode<see cref="bool"/>.</param>
        protected CircuitPositionsViewModel(Plugins.Circuit.Common.Circuit model, CircuitDataProvider circuitDataProvider, bool isInEditMode)
            : base(model)
        {
            this.CircuitDataProvider = circuitDataProvider;
            // Both commands require an item; a null parameter leaves them disabled.
            this.UpdateBoundariesCommand = new DelegateCommand<TItemViewModel>(this.UpdateBoundaries, e => e != null);
            this.UpdateTrackDistanceCommand = new DelegateCommand<TItemViewModel>(this.UpdateTrackDistance, e => e != null);
            this.ChangeRoundModeCommand = new DelegateCommand<bool?>(this.ChangeRoundMode, null);

            // Two editors share the selection and commit handlers: one drags an item's label, the
            // other drags its end point along the track.
            this.NamePositionEditor = new Editor<TItemViewModel>(isInEditMode);
            this.NamePositionEditor.Started += this.StartNamePositionUpdate;
            this.NamePositionEditor.SelectionChanged += this.SelectionChanged;
            this.NamePositionEditor.Updated += this.UpdateNamePosition;
            this.NamePositionEditor.Commited += this.CommitSectionChanges;

            this.SizeEditor = new Editor<TItemViewModel>(isInEditMode);
            this.SizeEditor.SelectionChanged += this.SelectionChanged;
            // Boundaries must be set before a drag starts, since UpdateData clamps the new
            // distance against them.
            this.SizeEditor.Started += this.StartSectionUpdate;
            this.SizeEditor.Updated += this.UpdateData;
            this.SizeEditor.Commited += this.CommitSectionChanges;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the AddCommand.
        /// </summary>
        public ICommand AddCommand { get; protected set; }

        /// <summary>
        /// Gets or sets the ChangeRoundModeCommand.
        /// </summary>
        public DelegateCommand<bool?> ChangeRoundModeCommand { get; set; }

        /// <summary>
        /// Gets the CircuitDirection.
        /// </summary>
        public int CircuitDirection
        {
            get { return this.CircuitDataProvider.CircuitDirection; }
        }

        /// <summary>
        /// Gets the DeleteCommand.
        /// </summary>
        public ICommand DeleteCommand { get; protected set; }

        /// <summary>
        /// Gets the InitialEndPoint.
        /// </summary>
        protected Point InitialEndPoint { get; private set; }

        /// <summary>
        /// Gets the InsertCommand.
        /// </summary>
        public DelegateCommand<Point?> InsertCommand { get; protected set; }

        /// <summary>
        /// Gets the Items.
        /// </summary>
        public IDeferredNotificationObservableCollection<TItemViewModel> Items { get; protected set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the NamePositionEditor.
        /// </summary>
        public Editor<TItemViewModel> NamePositionEditor { get; protected set; }

        /// <summary>
        /// Gets or sets the NextDistance.
        /// </summary>
        public double NextDistance
        {
            get { return this.nextDistance; }
            protected set { this.SetProperty(ref this.nextDistance, value); }
        }

        /// <summary>
        /// Gets or sets the PreviousDistance.
        /// </summary>
        public double PreviousDistance
        {
            get { return this.previousDistance; }
            protected set { this.SetProperty(ref this.previousDistance, value); }
        }

        /// <summary>
        /// Gets the Round.
        /// </summary>
        protected bool Round { get; private set; }

        /// <summary>
        /// Gets the SizeEditor.
        /// </summary>
        public Editor<TItemViewModel> SizeEditor { get; protected set; }

        /// <summary>
        /// Gets the UpdateBoundariesCommand.
        /// </summary>
        public DelegateCommand<TItemViewModel> UpdateBoundariesCommand { get; private set; }

        /// <summary>
        /// Gets the UpdateTrackDistanceCommand.
        /// </summary>
        public DelegateCommand<TItemViewModel> UpdateTrackDistanceCommand { get; private set; }

        /// <summary>
        /// Gets the CircuitDataProvider.
        /// </summary>
        protected CircuitDataProvider CircuitDataProvider { get; private set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// The CalculateNewDistance.
        /// </summary>
        /// <returns>The <see cref="double"/>.</returns>
        protected double CalculateNewDistance()
        {
            var lastItem = this.Items.LastOrDefault();
            // A new item goes 100 past the last item's distance, or at 100 when there are none,
            // but never past the lap distance; e.g. last at 4950 on a 5000 lap gives 5000.
            var newDistance = lastItem != null ? lastItem.Distance + DistanceIncrease : DistanceIncrease;

            if (newDistance >= this.Model.Distance)
            {
                return this.Model.Distance;
            }

            return newDistance;
        }

        /// <summary>
        /// The CalculateNewIndex.
        /// </summary>
        /// <param name="circuitPosition">The circuitPosition<see cref="CircuitPosition"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        protected int CalculateNewIndex(CircuitPosition circuitPosition)
        {
            // Number of items before the given distance, which is the index that keeps Items in
            // ascending distance order.
            return this.Items.TakeWhile(i => i.Distance < circuitPosition.Distance).Count();
        }

        /// <summary>
        /// The CanAddItem.
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        protected bool CanAddItem()
        {
            // Another item can be added only while the last item ends before the lap distance.
            return !this.Items.Any() || this.Items.Last().Distance < this.Model.Distance;
        }

        /// <summary>
        /// The SelectOne.
        /// </summary>
        /// <param name="editedElement">The editedElement<see cref="ISelectable"/>.</param>
        protected void SelectOne(ISelectable editedElement)
        {
            foreach (var item in this.Items.Where(i => i != editedElement))
            {
                item.IsSelected = false;
            }

            editedElement.IsSelected = true;
        }

        /// <summary>
        /// The UpdateData.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="vector">The vector<see cref="Vector"/>.</param>
        protected void UpdateData(object sender, Vector vector)
        {
            // The drag vector is subtracted from the end point captured at drag start, then
            // snapped onto the track by the data provider.
            var point = this.InitialEndPoint - vector;
            var circuitPositionData = this.CircuitDataProvider.GetCircuitPositionData(point);

            var editedSector = this.SizeEditor.EditedElement;

            var dataPoints = circuitPositionData.DataPoints;
            var endPoint = circuitPositionData.EndPoint;

            // No change is made while the pointer stays on the same track point.
            if (editedSector.EndPosition != endPoint)
            {
                var distance = circuitPositionData.Distance;

                if (this.Round)
                {
                    // Rounding to the nearest 10: 1234 becomes 1230 and 1236 becomes 1240; a
                    // remainder of exactly 5 rounds up.
                    var @remainder = distance % RoundingValue;
                    if (remainder > 0)
                    {
                        distance -= @remainder < HalfRoundingValue ? remainder : remainder - RoundingValue;
                    }
                }

                // Past the next boundary the end snaps to it. When the item is last on the lap, a
                // distance below half the previous boundary is also treated as wrapping past the
                // finish and snaps to the lap end.
                if (distance >= this.NextDistance || (this.NextDistance.Equals(this.Model.Distance) && distance <= this.PreviousDistance / 2))
                {
                    var sectorIndex = this.Items.IndexOf(editedSector);
                    distance = this.NextDistance;
                    // The last item borrows the whole circuit's points; any other borrows the
                    // following item's points.
                    dataPoints = sectorIndex == this.Items.Count - 1 ? this.Model.DataPoints : this.Items[sectorIndex + 1].DataPoints;
                    endPoint = dataPoints.Last();
                }
                else if (distance <= this.PreviousDistance)
                {
                    var sectorIndex = this.Items.IndexOf(editedSector);
                    distance = this.PreviousDistance;
                    // Snapping back to the previous boundary: the first item collapses to the
                    // circuit's first point, any other takes the previous item's points.
                    dataPoints = sectorIndex == 0 ? new List<Point> { this.Model.DataPoints.First() } : this.Items[sectorIndex - 1].DataPoints;
                    endPoint = dataPoints.Last();
                }

                editedSector.DataPoints = dataPoints;
                // With fewer than two points the heading is taken from the circuit's last point so
                // an angle can still be computed.
                var startPoint = editedSector.DataPoints.Count < 2 ? this.Model.DataPoints.Last() : editedSector.DataPoints[editedSector.DataPoints.Count - 2];
                var finalPoint = editedSector.DataPoints.Last();

                editedSector.EndPosition = endPoint;
                // The end marker is drawn perpendicular to the track, hence the 90 degree offset
                // from the heading of the last segment.
                editedSector.EndPositionAngle = startPoint.GetAngle(finalPoint) - 90.0;
                editedSector.Distance = distance;

                this.OnPropertyChanged(nameof(this.UpdateData));
            }
        }

        /// <summary>
        /// The ChangeRoundMode.
        /// </summary>
        /// <param name="value">The value<see cref="bool?"/>.</param>
        private void ChangeRoundMode(bool? value)
        {
            // A null from the toggle counts as rounding off.
            this.Round = value.HasValue && value.Value;
        }

        /// <summary>
        /// The CommitSectionChanges.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="sectorViewModel">The sectorViewModel<see cref="CircuitPositionViewModel"/>.</param>
        private void CommitSectionChanges(object sender, CircuitPositionViewModel<TModel> sectorViewModel)
        {
        }

        /// <summary>
        /// The SelectionChanged.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="editedElement">The editedElement<see cref="CircuitPositionViewModel"/>.</param>
        private void SelectionChanged(object sender, CircuitPositionViewModel<TModel> editedElement)
        {
            this.SelectOne(editedElement);
        }

        /// <summary>
        /// The StartNamePositionUpdate.
        /// </summary>
        /// <param name="editedElement">The editedElement<see cref="CircuitPositionViewModel"/>.</param>
        /// <param name="offset">The offset<see cref="Vector"/>.</param>
        private void StartNamePositionUpdate(CircuitPositionViewModel<TModel> editedElement, Vector offset)
        {
            // Start point is captured minus the pointer offset so the label does not jump on the
            // first move.
            this.initialNamePosition = (editedElement.NamePosition - offset).GetValueOrDefault();
        }

        /// <summary>
        /// The StartSectionUpdate.
        /// </summary>
        /// <param name="editedElement">The editedElement<see cref="TItemViewModel"/>.</param>
        /// <param name="offset">The offset<see cref="Vector"/>.</param>
        private void StartSectionUpdate(TItemViewModel editedElement, Vector offset)
        {
            this.UpdateBoundaries(editedElement);
            this.InitialEndPoint = (editedElement.EndPosition - offset).GetValueOrDefault();
        }

        /// <summary>
        /// The UpdateBoundaries.
        /// </summary>
        /// <param name="item">The item<see cref="TItemViewModel"/>.</param>
        private void UpdateBoundaries(TItemViewModel item)
        {
            var index = this.Items.IndexOf(item);
            // The movable range is bounded by the neighbours' end distances, with 0 and the lap
            // distance at the ends.
            this.PreviousDistance = index == 0 ? 0 : this.Items[index - 1].Distance;
            this.NextDistance = index == this.Items.Count - 1 ? this.Model.Distance : this.Items[index + 1].Distance;
        }

        /// <summary>
        /// The UpdateTrackDistance.
        /// </summary>
        /// <param name="item">The item<see cref="TItemViewModel"/>.</param>
        private void UpdateTrackDistance(TItemViewModel item)
        {
            var index = this.Items.IndexOf(item);
            if (index > 0)
            {
                // An item's start is the previous item's end, so the previous item's distance is
                // set to match; the first item has none.
                this.Items[index - 1].Distance = item.StartDistance;
            }
        }

        /// <summary>
        /// The UpdateNamePosition.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="vector">The vector<see cref="Vector"/>.</param>
        private void UpdateNamePosition(object sender, Vector vector)
        {
            var point = this.initialNamePosition - vector;
            // The label position is limited by the data provider so it cannot be dragged out of
            // the drawn area.
            this.NamePositionEditor.EditedElement.NamePosition = this.CircuitDataProvider.LimitPosition(point);
        }
        #endregion
    }
}
