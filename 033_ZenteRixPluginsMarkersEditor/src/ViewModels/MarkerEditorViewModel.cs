/*
 * Backs a form for editing one marker: a label, a description and either a single timestamp or a
 * start/end range, checked against the time bounds of a composite session. Setting Marker loads
 * its values through the reset routine, which does nothing until CompositeSession has been set.
 * The session controller's events keep a cached cursor point and timebase current, and the
 * set-to-current command copies them into the marker. When an x-axis mapping whose name is not
 * "Time" is present, distance properties mirror the times, and writing a distance converts it to a
 * time through that mapping.
 */
using System;
using System.Windows.Input;

using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.MarkersEditor.Interfaces;
using ZenteRix.Plugins.MarkersEditor.Properties;

namespace ZenteRix.Plugins.MarkersEditor.ViewModels
{
    public sealed class MarkerEditorViewModel : ViewModelBase, IMarkerEditorViewModel
    {
        #region Fields

        /// <summary>
        /// The marker that reset restores; when it is null, reset falls back to an empty label and
        /// description, the session cursor as start and end, and an empty Guid.
        /// </summary>
        private IMarkerItemViewModel defaultMarker;
        private ICompositeSessionController compositeSessionController;
        private IXAxisMappingInstance xAxisMappingInstance;

        private string description;
        private double endDistance;
        private long endTime;
        private bool isRange;
        private string label;
        private double startDistance;
        private long startTime;

        /// <summary>
        /// Allowed bounds read by Validate: the times come from the session start and end, and the
        /// distances are those times mapped through the x-axis mapping.
        /// </summary>
        private long minAllowedTime;
        private long maxAllowedTime;
        private double minAllowedDistance;
        private double maxAllowedDistance;

        /// <summary>
        /// Latest cursor point and timebase reported by the session controller; the set-to-current
        /// command reads them instead of querying the controller.
        /// </summary>
        private long currentCursorPoint;
        private IDataRange currentTimebase;
        /// <summary>
        /// Values remembered across IsRange toggles, so that switching a marker between point and
        /// range and back restores what it held before.
        /// </summary>
        private long previousMarkerStartTime;
        private IDataRange previousMarkerDataRange;

        #endregion

        #region Constructors

        public MarkerEditorViewModel()
        {
            InitialiseCommands();
        }

        #endregion

        #region Properties

        public ICommand ResetToDefaultCommand { get; private set; }

        public ICommand SetToCurrentCommand { get; private set; }

        public ICompositeSessionController CompositeSession
        {
            get => compositeSessionController;
            // Handlers are removed from the old controller before the field is replaced, so events
            // from it stop arriving here; a null value leaves the view model detached, with the
            // bounds and cached cursor values unchanged.
            set
            {
                UnsubscribeFromCompositeSessionControllerEvents();

                SetProperty(ref compositeSessionController, value);
                if (compositeSessionController == null)
                {
                    return;
                }
                SubscribeToCompositeSessionControllerEvents();
                UpdateSessionTimeProperties();
            }
        }

        public string Description
        {
            get => description;
            set
            {
                if (SetProperty(ref description, value))
                {
                    IsModified = true;
                }
            }
        }

        public double EndDistance
        {
            get => endDistance;
            set
            {
                // Only a changed distance is converted; the mapped time becomes EndTime, so this
                // setter needs XAxisMappingInstance to be set.
                if (!SetProperty(ref endDistance, value))
                {
                    return;
                }
                EndTime = xAxisMappingInstance.CalculateTimeFromAbsoluteValue(compositeSessionController, endDistance);
                IsModified = true;
            }
        }

        public long EndTime
        {
            get => endTime;
            set
            {
                if (!SetProperty(ref endTime, value))
                {
                    return;
                }
                IsModified = true;
            }
        }

        /// <summary>
        /// True only when a mapping is set and its name differs from "Time"; it selects the
        /// distance labels and the distance-based editing paths.
        /// </summary>
        public bool IsGenericXAxisMode => xAxisMappingInstance != null && xAxisMappingInstance.MappingName != "Time";

        /// <summary>
        /// Set by any setter that sees a changed value and cleared only at the end of reset;
        /// ResetToDefaultCommand can execute only while it is true.
        /// </summary>
        public bool IsModified { get; private set; }

        public bool IsRange
        {
            get => isRange;
            set
            {
                if (!SetProperty(ref isRange, value))
                {
                    return;
                }
                IsModified = true;

                // Turning range on remembers the point time and restores the last range; turning
                // it off saves the current range and collapses back to the remembered point.
                // Example: a point at 200 with remembered range 0..1000 becomes 0..1000 when
                // switched on; editing it to 100..500 and switching off gives 200..200, and
                // switching on again gives 100..500.
                if (isRange)
                {
                    previousMarkerStartTime = StartTime;

                    StartTime = previousMarkerDataRange.Start;
                    EndTime = previousMarkerDataRange.End;
                }
                else
                {
                    previousMarkerDataRange = new DataRange(StartTime, EndTime);

                    StartTime = previousMarkerStartTime;
                    EndTime = StartTime;
                }
            }
        }

        public bool IsVisible { get; set; }

        public string Label
        {
            get => label;
            set
            {
                if (SetProperty(ref label, value))
                {
                    IsModified = true;
                }
            }
        }

        public IMarkerItemViewModel Marker
        {
            get => defaultMarker;
            set
            {
                // Assigning a marker overwrites the editor fields with its values and clears
                // IsModified, but only when a session is already set; IsEditable is raised because
                // it depends on the marker.
                SetProperty(ref defaultMarker, value);
                OnResetToDefaultCommand();
                NotifyPropertyChanged(nameof(IsEditable));
            }
        }

        public Guid MarkerGuid { get; private set; }

        public double MaxAllowedDistance
        {
            get => maxAllowedDistance;
            private set => SetProperty(ref maxAllowedDistance, value);
        }

        public double MinAllowedDistance
        {
            get => minAllowedDistance;
            private set => SetProperty(ref minAllowedDistance, value);
        }

        public long MaxAllowedTime
        {
            get => maxAllowedTime;
            private set => SetProperty(ref maxAllowedTime, value);
        }

        public long MinAllowedTime
        {
            get => minAllowedTime;
            private set => SetProperty(ref minAllowedTime, value);
        }

        public double StartDistance
        {
            get => startDistance;
            set
            {
                // Same conversion as EndDistance: a changed distance is mapped to a time that
                // becomes StartTime.
                if (!SetProperty(ref startDistance, value))
                {
                    return;
                }
                StartTime = xAxisMappingInstance.CalculateTimeFromAbsoluteValue(compositeSessionController, startDistance);
                IsModified = true;
            }
        }

        public long StartTime
        {
            get => startTime;
            set
            {
                if (!SetProperty(ref startTime, value))
                {
                    return;
                }
                IsModified = true;
            }
        }

        public string StartTimeOrDistanceLabel
        {
            get
            {
                // In generic mode the distance wording is used and the mapping's display units are
                // appended in parentheses right after it, so units "km" give the start-distance
                // text followed by "(km)".
                var startLabel = IsGenericXAxisMode ? Resources.MarkerStartDistanceText : Resources.MarkerStartTimeText;

                if (IsGenericXAxisMode && xAxisMappingInstance.DisplayUnits != null)
                {
                    startLabel += "(" + xAxisMappingInstance.DisplayUnits + ")";
                }

                return startLabel;
            }
        }

        public IXAxisMappingInstance XAxisMappingInstance
        {
            get => xAxisMappingInstance;
            set
            {
                if (!SetProperty(ref xAxisMappingInstance, value))
                {
                    return;
                }
                NotifyPropertyChanged(nameof(IsGenericXAxisMode));
                NotifyPropertyChanged(nameof(StartTimeOrDistanceLabel));
                NotifyPropertyChanged(nameof(EndTimeOrDistanceLabel));

                // In time mode the distance properties are not refreshed and keep whatever they
                // last held.
                if (!IsGenericXAxisMode)
                {
                    return;
                }

                // Distances are recomputed from the current times; each distance setter that sees
                // a change also rewrites the matching time from the mapped value and sets
                // IsModified. A point marker takes its end distance from its start.
                StartDistance = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, StartTime);
                EndDistance = IsRange ? xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, EndTime) : StartDistance;

                // The allowed distance range is the allowed time range mapped through the new
                // instance.
                MinAllowedDistance = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, MinAllowedTime);
                MaxAllowedDistance = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, MaxAllowedTime);
            }
        }

        public string EndTimeOrDistanceLabel
        {
            get
            {
                var endLabel = IsGenericXAxisMode ? Resources.MarkerEndDistanceText : Resources.MarkerEndTimeText;

                if (IsGenericXAxisMode && xAxisMappingInstance.DisplayUnits != null)
                {
                    endLabel += "(" + xAxisMappingInstance.DisplayUnits + ")";
                }
                
                return endLabel;
            }
        }

        public string MarkerType => Marker?.MarkerType;

        /// <summary>
        /// A transient marker, or no marker at all, cannot be edited.
        /// </summary>
        public bool IsEditable => Marker != null && !Marker.IsTransient;

        #endregion

        #region Methods

        protected override void OnDisposeManagedResources()
        {
            // Detaching stops the controller from calling into a disposed view model.
            UnsubscribeFromCompositeSessionControllerEvents();
        }

        /// <summary>
        /// Fails on a null or empty label, on either end outside the allowed time bounds, or on a
        /// range whose end precedes its start; equal ends pass. Example: with bounds 0..1000, the
        /// range 900..800 fails and the point 500..500 passes. Only times are checked, not
        /// distances.
        /// </summary>
        protected override bool Validate()
        {
            if (!base.Validate())
            {
                return false;
            }

            if (string.IsNullOrEmpty(Label))
            {
                return false;
            }

            if (StartTime < MinAllowedTime || StartTime > MaxAllowedTime || EndTime < MinAllowedTime || EndTime > MaxAllowedTime)
            {
                return false;
            }

            return !IsRange || !(EndTime < StartTime);
        }

        private void HandleCompositeSessionControllerPointChanged(object sender, PointChangedEventArgs e)
        {
            currentCursorPoint = e.Point;
        }

        private void HandleCompositeSessionControllerTimebaseChanged(object sender, TimebaseChangedEventArgs e)
        {
            currentTimebase = e.Timebase;
        }

        private void InitialiseCommands()
        {
            // Set-to-current needs a session because it reads the cursor and timebase cached from
            // it.
            ResetToDefaultCommand = new DelegateCommand(OnResetToDefaultCommand, () => IsModified);
            SetToCurrentCommand = new DelegateCommand(OnSetToCurrentCommand, () => CompositeSession != null);
        }

        private void OnSetToCurrentCommand()
        {
            // A range marker takes the visible timebase as its bounds and a point marker takes the
            // cursor; in generic mode the values go through the distance setters, which derive the
            // times from them.
            if (IsRange)
            {
                if (IsGenericXAxisMode)
                {
                    StartDistance = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(currentTimebase.Start);
                    EndDistance = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(currentTimebase.End);
                }
                else
                {
                    StartTime = currentTimebase.Start;
                    EndTime = currentTimebase.End;
                }
            }
            else
            {
                if (IsGenericXAxisMode)
                {
                    StartDistance = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(currentCursorPoint);
                    EndDistance = StartDistance;
                }
                else
                {
                    StartTime = currentCursorPoint;
                    EndTime = StartTime;
                }
            }
        }

        private void OnResetToDefaultCommand()
        {
            // Without a session nothing changes, because the fallbacks below read the session's
            // cursor and timebase.
            if (compositeSessionController == null)
            {
                return;
            }

            Label = defaultMarker?.Label ?? string.Empty;
            StartTime = defaultMarker?.StartTime ?? compositeSessionController.Point;
            EndTime = defaultMarker?.EndTime ?? StartTime;
            MarkerGuid = defaultMarker?.MarkerGuid ?? Guid.Empty;
            Description = defaultMarker?.Description ?? string.Empty;

            // The remembered values are primed before IsRange is set, so the toggle in its setter
            // swaps in these same values and leaves the loaded times as they are. A marker whose
            // start and end differ is a range; otherwise the session timebase becomes the range
            // offered when range is later switched on.
            previousMarkerStartTime = StartTime;
            var isRange = StartTime != EndTime;
            previousMarkerDataRange = isRange ? new DataRange(StartTime, EndTime) : compositeSessionController.Timebase;

            IsRange = isRange;

            // Switching IsRange from true to false made the setter store the collapsed point
            // range; this puts the timebase back as the remembered range.
            if (!isRange)
            {
                previousMarkerDataRange = compositeSessionController.Timebase;
            }

            // Distances are brought in line with the times just loaded.
            if (IsGenericXAxisMode)
            {
                StartDistance = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, StartTime);
                EndDistance = IsRange ? xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, EndTime) : StartDistance;
            }

            // Cleared last because the setters above mark the editor as modified.
            IsModified = false;
        }

        private void HandleCompositeSessionControllerOnSessionAdded(object sender, SessionAddedEventArgs e)
        {
            UpdateSessionTimeProperties();
        }

        private void HandleCompositeSessionControllerOnSessionRemoved(object sender, SessionRemovedEventArgs e)
        {
            UpdateSessionTimeProperties();
        }

        /// <summary>
        /// Runs when a controller is attached and whenever a session is added or removed,
        /// re-reading the cursor, the timebase and the allowed bounds.
        /// </summary>
        private void UpdateSessionTimeProperties()
        {
            currentCursorPoint = compositeSessionController.Point;
            currentTimebase = compositeSessionController.Timebase;
            MinAllowedTime = compositeSessionController.StartTime;
            MaxAllowedTime = compositeSessionController.EndTime;

            if (IsGenericXAxisMode)
            {
                MinAllowedDistance = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, MinAllowedTime);
                MaxAllowedDistance = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, MaxAllowedTime);
            }
        }

        /// <summary>
        /// Must be paired with the unsubscribe method on the same controller instance; the
        /// CompositeSession setter does this before it replaces the field.
        /// </summary>
        private void SubscribeToCompositeSessionControllerEvents()
        {
            compositeSessionController.PointChanged += HandleCompositeSessionControllerPointChanged;
            compositeSessionController.TimebaseChanged += HandleCompositeSessionControllerTimebaseChanged;
            compositeSessionController.SessionAdded += HandleCompositeSessionControllerOnSessionAdded;
            compositeSessionController.SessionRemoved += HandleCompositeSessionControllerOnSessionRemoved;
        }

        private void UnsubscribeFromCompositeSessionControllerEvents()
        {
            if (compositeSessionController == null)
            {
                return;
            }

            compositeSessionController.PointChanged -= HandleCompositeSessionControllerPointChanged;
            compositeSessionController.TimebaseChanged -= HandleCompositeSessionControllerTimebaseChanged;
            compositeSessionController.SessionAdded -= HandleCompositeSessionControllerOnSessionAdded;
            compositeSessionController.SessionRemoved -= HandleCompositeSessionControllerOnSessionRemoved;
        }
        #endregion
    }
}
