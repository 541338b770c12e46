/*
 * Moves the session cursor, and in some cases the timebase, to a selected marker or lap, or to an
 * exact time or axis value typed by the user. Assigning Session detaches handlers from the
 * previous controller, rebuilds markers through the abstract SyncMarkers, rebuilds the day list on
 * the dispatcher and then attaches lap and marker handlers to the new controller. The OK and GoTo
 * commands both run ApplyGoToCommand, and OK also raises OnCloseRequested unless the requested
 * point lay outside the session. Assigning XAxisMappingInstance switches between time and distance
 * definitions, and each definition assignment zeroes the matching input value.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Reactive.Concurrency;

using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.GoTo.Enums;
using ZenteRix.Plugins.GoTo.Interfaces;
using ZenteRix.Plugins.GoTo.Properties;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;

namespace ZenteRix.Plugins.GoTo.ViewModels
{
    /// <summary>
    /// Base view model class for the services which provide a set of markers and laps.
    /// e.g - EventMarkers, RangeMarkers or Laps
    /// </summary>
    internal abstract class GoToMarkersViewModelBase : ViewModelBase, IGoToMarkersViewModelBase
    {
        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private ICompositeSessionController compositeSession;
        private ICompositeSessionContainerController activeSessionContainer;
        /// <summary>
        /// Time-based definitions. SetTimeOrDistanceValueForSelectedDefinition checks membership
        /// here to decide whether TimeValue or DistanceValue is zeroed.
        /// </summary>
        private readonly ObservableCollection<ExactSettingDefinitions> exactDefinitionsTimeSettings = new ObservableCollection<ExactSettingDefinitions>
        { ExactSettingDefinitions.ExactTime, ExactSettingDefinitions.StartLapTime, ExactSettingDefinitions.EndLapTime };
        /// <summary>
        /// Mapping name treated as plain time mode; any other mapping name counts as a generic
        /// axis.
        /// </summary>
        private const string DefaultXAxisMode = "Time";
        private const ExactSettingDefinitions DefaultDistanceDefinition = ExactSettingDefinitions.ExactValue;
        private const ExactSettingDefinitions DefaultTimeDefinition = ExactSettingDefinitions.ExactTime;
        private IXAxisMappingInstance xAxisMappingInstance;
        private ExactSettingDefinitions selectedDefinition;
        private long timeValue;
        private double distanceValue;
        private int selectedDay;
        public abstract IGotoMarkersComponentViewModelBase MarkersComponent { get; }
        public event System.EventHandler OnCloseRequested;
        public ICommand OKCommand { get; private set; }
        public ICommand GoToCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// A null mapping counts as time mode, so distance mode needs a mapping whose name differs
        /// from "Time".
        /// </summary>
        public bool IsGenericXAxisMode => xAxisMappingInstance != null && xAxisMappingInstance.MappingName != DefaultXAxisMode;
        public IDialogProvider DialogProvider => dialogProvider;
        /// <summary>
        /// True only for the lap-relative definitions, in both the time list and the distance list.
        /// </summary>
        public bool ExactValueOrTimeNotSelected => SelectedDefinition != ExactSettingDefinitions.ExactValue && SelectedDefinition != ExactSettingDefinitions.ExactTime;
        public bool ExactTimeSelected => SelectedDefinition == ExactSettingDefinitions.ExactTime;
        /// <summary>
        /// Day selection applies in time mode only. For example, a session lasting 50 hours gives
        /// ListOfDays {0, 1, 2}, so this is true.
        /// </summary>
        public bool SessionExtendsOverMultipleDays => ListOfDays.Count > 1 && !IsGenericXAxisMode;
        public ICompositeSessionContainerController ActiveCompositeSessionContainer
        {
            get => activeSessionContainer;
            set => SetProperty(ref activeSessionContainer, value, nameof(ActiveCompositeSessionContainer));
        }
        public string DistanceUnit
        {
            get
            {
                // Empty in time mode. In distance mode the mapping's DisplayUnits is used, falling
                // back to the default resource unit when it is null.
                var res = IsGenericXAxisMode ? Resources.DefaultUnit : string.Empty;
                if (IsGenericXAxisMode)
                {
                    if (xAxisMappingInstance?.DisplayUnits != null)
                    {
                        res = xAxisMappingInstance.DisplayUnits;
                    }
                }
                return res;
            }
        }
        public long TimeValue
        {
            get => timeValue;
            set => SetProperty(ref timeValue, value, nameof(TimeValue));
        }
        public double DistanceValue
        {
            get => distanceValue;
            set => SetProperty(ref distanceValue, value, nameof(DistanceValue));
        }
        public ObservableCollection<ExactSettingDefinitions> ExactSettingsDefinitionsDistanceList { get; } = new ObservableCollection<ExactSettingDefinitions>
        { ExactSettingDefinitions.ExactValue, ExactSettingDefinitions.StartLapValue, ExactSettingDefinitions.EndLapValue };
        public ObservableCollection<ExactSettingDefinitions> ExactSettingsDefinitionsTimeList => exactDefinitionsTimeSettings;
        public int SelectedDay
        {
            get => selectedDay;
            set => SetProperty(ref selectedDay, value, nameof(SelectedDay));
        }
        public ExactSettingDefinitions SelectedDefinition
        {
            get => selectedDefinition;
            set
            {
                // Assigns without an equality check, so reassigning the same definition still
                // notifies dependents and zeroes the matching input.
                selectedDefinition = value;
                NotifyPropertyChanged(nameof(ExactValueOrTimeNotSelected));
                NotifyPropertyChanged(nameof(ExactTimeSelected));
                NotifyPropertyChanged(nameof(DistanceUnit));
                SetTimeOrDistanceValueForSelectedDefinition();
                NotifyPropertyChanged(nameof(SelectedDefinition));
            }
        }
        public ICompositeSessionController Session
        {
            get => compositeSession;
            set
            {
                // Handlers must come off the old controller before the field is replaced, or that
                // session would keep calling SyncMarkers.
                UnsubscribeFromCompositeSessionControllerEvents();
                compositeSession = value;
                NotifyPropertyChanged(nameof(Session));
                // Rebuilds markers for the new session with selectDefault set; the subclass
                // decides what is selected.
                SyncMarkers(true);
                SetDaySelectionListForSession();
                NotifyPropertyChanged(nameof(SessionExtendsOverMultipleDays));
                // A null session leaves no handlers attached.
                SubscribeToCompositeSessionControllerEvents();
            }
        }
        public DeferredNotificationObservableCollection<int> ListOfDays { get; set; }
        public IXAxisMappingInstance XAxisMappingInstance
        {
            get => xAxisMappingInstance;
            set
            {
                // When SetProperty reports no change, the current definition and inputs are kept.
                if (!SetProperty(ref xAxisMappingInstance, value, nameof(XAxisMappingInstance)))
                {
                    return;
                }

                NotifyPropertyChanged(nameof(IsGenericXAxisMode));
                NotifyPropertyChanged(nameof(DistanceUnit));
                NotifyPropertyChanged(nameof(SessionExtendsOverMultipleDays));
                // A mode switch picks ExactValue for distance or ExactTime for time, and the
                // setter then zeroes the matching input.
                SelectedDefinition = IsGenericXAxisMode ? DefaultDistanceDefinition : DefaultTimeDefinition;
            }
        }
        protected abstract void SyncMarkers(bool selectDefault = false, System.Guid? selectedMarkerId = null);
        protected GoToMarkersViewModelBase(IDialogProvider dialogProvider, IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            this.dialogProvider = dialogProvider;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            InitialiseCommands();
            // Assigned to the field directly, so construction raises no notifications and resets
            // no value.
            selectedDefinition = ExactSettingDefinitions.ExactTime;
            ListOfDays = new DeferredNotificationObservableCollection<int>();
        }

        private void SetDaySelectionListForSession()
        {
            if (compositeSession == null)
            {
                // ListOfDays is only changed through the dispatcher scheduler, including when it
                // is emptied for a null session.
                Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () => ListOfDays.ClearRange());
                return;
            }
            var dayNumberList = new DeferredNotificationObservableCollection<int>();
            var startDate = compositeSession.StartTime.ToDateTime(compositeSession.SessionEpochDate);
            // One entry per whole day of session length plus one. For example, a start at 08:00
            // and an end 50 hours later give Days = 2, so the list is {0, 1, 2}.
            for (var i = 0; i < (compositeSession.EndTime.ToDateTime(compositeSession.SessionEpochDate) - startDate).Days + 1; i++) dayNumberList.Add(i);

            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                // Selects day 0 and notifies again after the list really changes, because the
                // notification in the Session setter may run before this scheduled update.
                ListOfDays.ClearAndAddRange(dayNumberList);
                SelectedDay = ListOfDays.FirstOrDefault();
                NotifyPropertyChanged(nameof(SessionExtendsOverMultipleDays));
            });
        }

        private void SubscribeToCompositeSessionControllerEvents()
        {
            if (compositeSession == null) return;
            compositeSession.LapsRebuilt += HandleLapsRebuilt;
            compositeSession.MarkerAdded += HandleMarkerAdded;
        }

        private void UnsubscribeFromCompositeSessionControllerEvents()
        {
            if (compositeSession == null) return;
            compositeSession.LapsRebuilt -= HandleLapsRebuilt;
            compositeSession.MarkerAdded -= HandleMarkerAdded;
        }
        /// <summary>
        /// Disposal also detaches from the current controller.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();
            UnsubscribeFromCompositeSessionControllerEvents();
        }
        /// <summary>
        /// After laps are rebuilt or a marker is added, markers are resynced while keeping the
        /// current selection by its GUID. The GUID is null when the selection is not a marker item.
        /// </summary>
        private void HandleLapsRebuilt(object sender, System.EventArgs e) => SyncMarkers(selectedMarkerId: (MarkersComponent.SelectedItem as IGoToMarkerItemViewModel)?.MarkerGuid);
        private void HandleMarkerAdded(object sender, System.EventArgs e) => SyncMarkers(selectedMarkerId: (MarkersComponent.SelectedItem as IGoToMarkerItemViewModel)?.MarkerGuid);
        /// <summary>
        /// Shifts a time of day by whole days converted with ToNanoseconds. Day 0 returns
        /// timeOfDayLong unchanged, and day 2 adds two days in that unit.
        /// </summary>
        private static long SetTimeValueForSpecificDay(int day, long timeOfDayLong)
        {
            var dayLong = (new System.TimeSpan(day, 0, 0, 0)).ToNanoseconds();
            return timeOfDayLong + dayLong;
        }
        /// <summary>
        /// Zeroes TimeValue for time definitions and DistanceValue for all others, so a value typed
        /// for the previous definition is not reused.
        /// </summary>
        private void SetTimeOrDistanceValueForSelectedDefinition()
        {
            if (exactDefinitionsTimeSettings.Contains(SelectedDefinition)) TimeValue = 0;
            else DistanceValue = 0;
        }
        private void PausePanner()
        {
            ActiveCompositeSessionContainer?.PausePanner();
        }
        /// <summary>
        /// Applies only to live sessions, so the view shows the area around an exact cursor point.
        /// </summary>
        private void SetTimeBaseForExactCursorPointInLiveMode(long cursorPoint)
        {
            if (Session?.State != SessionState.Live)
            {
                return;
            }

            // Takes the first item whose span strictly contains the cursor. Items that implement
            // the interface but are not GoToMarkerItemViewModel become null here and go to the
            // else branch.
            var markerItemInCurrentView = MarkersComponent.Items.FirstOrDefault(x => x is IGoToMarkerItemViewModel markerItemInView && markerItemInView.StartTime < cursorPoint && cursorPoint < markerItemInView.EndTime) as GoToMarkerItemViewModel;
            if (markerItemInCurrentView != null)
            {
                compositeSession?.SetTimebase(markerItemInCurrentView.StartTime, markerItemInCurrentView.EndTime, true);
            }
            else
            {
                // With no containing item, the timebase runs from the latest-starting marker item
                // to the session end, or from the session start when no item is found.
                var lastEnabledMarkerItemInCurrentView = MarkersComponent.Items.OfType<IGoToMarkerItemViewModel>().MaxBy(x => x.StartTime);
                compositeSession?.SetTimebase(lastEnabledMarkerItemInCurrentView?.StartTime ?? compositeSession.StartTime, compositeSession.EndTime, true);
            }
        }
        private void ApplyGoToCommand(out bool outOfRange)
        {
            outOfRange = false;
            // Subclasses other than GoToExactSettingsViewModel navigate to the selected item, and
            // the exact-settings subclass computes a point from the typed value.
            var isNotExactsettingsViewModel = GetType() != typeof(GoToExactSettingsViewModel);
            var goToItem = MarkersComponent.SelectedItem as IGoToMarkerItemViewModel;
            // Single-point items of type "MARKER" only move the cursor to their start and leave
            // the timebase unchanged.
            if (goToItem is
                {
                    IsRange: false,
                    MarkerType: "MARKER"
                }
                && isNotExactsettingsViewModel)
            {
                PausePanner();
                compositeSession?.SetPoint(goToItem.StartTime, false);
                return;
            }

            // With nothing selected both bounds are 0. Exact settings can still run then, through
            // GoToCanBeEnabledWithoutMarker, using ExactTime or ExactValue, which ignore the lap
            // bounds.
            var startTime = goToItem?.StartTime ?? 0;
            var endTime = goToItem?.EndTime ?? 0;
            // NaN when no mapping is set; these values are used only in distance mode.
            var startDistance = xAxisMappingInstance?.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSession, startTime) ?? double.NaN;
            var endDistance = xAxisMappingInstance?.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSession, endTime) ?? double.NaN;
            var cursorPoint = 0L;
            if (isNotExactsettingsViewModel)
            {
                PausePanner();
                // Cursor goes to the item's midpoint. For example, start 1000 and end 3000 give
                // 2000, after the timebase has been set to the item's span.
                cursorPoint = startTime + (endTime - startTime) / 2;
                compositeSession?.SetTimebase(startTime, endTime, true);
                compositeSession?.SetPoint(cursorPoint, false);
            }
            else
            {
                if (IsGenericXAxisMode && xAxisMappingInstance != null)
                {
                    GetCursorPointForDistanceMode(startDistance, endDistance, out outOfRange, out cursorPoint);
                }
                else
                {
                    GetCursorPointForTimeMode(startTime, endTime, out outOfRange, out cursorPoint);
                }
                // The error dialog has already been shown. Nothing moves, and OnOKCommand keeps
                // the dialog open.
                if (outOfRange)
                {
                    return;
                }
                PausePanner();
                SetTimeBaseForExactCursorPointInLiveMode(cursorPoint);
                compositeSession?.SetPoint(cursorPoint, false);
            }
        }
        /// <summary>
        /// Works in axis units and converts back to a timestamp only after the range check passes.
        /// </summary>
        private void GetCursorPointForDistanceMode(double startDistance, double endDistance, out bool outOfRange, out long cursorPoint)
        {
            cursorPoint = 0;
            var distance = 0.0;
            outOfRange = false;
            var startTime = compositeSession?.StartTime;
            var endTime = compositeSession?.EndTime;
            // Session bounds expressed in axis units, for the range check below.
            var distanceOfStartTime = startTime.HasValue ? xAxisMappingInstance?.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSession, startTime.Value) : double.NaN;
            var distanceOfEndTime = endTime.HasValue ? xAxisMappingInstance?.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSession, endTime.Value) : double.NaN;

            // For example, with a lap starting at 1200 and DistanceValue 300, StartLapValue gives
            // 1500. With the lap ending at 5200, EndLapValue gives 4900. ExactValue is absolute.
            switch (SelectedDefinition)
            {
                case ExactSettingDefinitions.ExactValue:
                    distance = DistanceValue;
                    break;
                case ExactSettingDefinitions.StartLapValue:
                    distance = startDistance + DistanceValue;
                    break;
                case ExactSettingDefinitions.EndLapValue:
                    distance = endDistance - DistanceValue;
                    break;
            }

            if (distance < distanceOfStartTime || distance > distanceOfEndTime)
            {
                outOfRange = true;
                dialogProvider.ShowErrorMessageBox(Resources.DistanceValueErrorMessage, null);
                return;
            }

            // Maps the axis value back to the timestamp used as the cursor point.
            cursorPoint = xAxisMappingInstance?.CalculateTimeFromAbsoluteValue(compositeSession, distance) ?? 0;
        }
        private void GetCursorPointForTimeMode(long startTime, long endTime, out bool outOfRange, out long cursorPoint)
        {
            cursorPoint = 0;
            outOfRange = false;
            var sessionStartTime = compositeSession?.StartTime;
            var sessionEndTime = compositeSession?.EndTime;
            switch (SelectedDefinition)
            {
                // ExactTime is absolute. On multi-day sessions TimeValue is read as a time of day
                // and shifted by SelectedDay.
                case ExactSettingDefinitions.ExactTime:
                    cursorPoint = TimeValue;
                    if (SessionExtendsOverMultipleDays)
                    {
                        cursorPoint = SetTimeValueForSpecificDay(SelectedDay, TimeValue);
                    }
                    break;
                case ExactSettingDefinitions.StartLapTime:
                    cursorPoint = startTime + TimeValue;
                    break;
                // Counts back from the lap end. In a live session with a non-range item selected,
                // it counts back from the session end instead.
                case ExactSettingDefinitions.EndLapTime:
                    cursorPoint = endTime - TimeValue;
                    if (compositeSession?.State == SessionState.Live)
                    {
                        if (MarkersComponent.SelectedItem is IGoToMarkerItemViewModel { IsRange: false } && sessionEndTime != null)
                        {
                            cursorPoint = sessionEndTime.Value - TimeValue;
                        }
                    }
                    break;
            }

            // Lifted nullable comparison: with no session both sides are null, the test is false
            // and no error is shown.
            if (cursorPoint < sessionStartTime || cursorPoint > sessionEndTime)
            {
                outOfRange = true;
                dialogProvider.ShowErrorMessageBox(Resources.TimeValueErrorMessage, null);
            }
        }
        /// <summary>
        /// GoTo ignores the range result, so the dialog stays open whether or not the point was
        /// applied.
        /// </summary>
        private void OnGoToCommand() => ApplyGoToCommand(out _);
        private void OnOKCommand()
        {
            // OK closes the dialog only when the point was inside the session.
            ApplyGoToCommand(out var outOfRange);
            if (!outOfRange)
            {
                OnCancelCommand();
            }
        }
        /// <summary>
        /// Closing is only signalled; the owner of OnCloseRequested handles it.
        /// </summary>
        private void OnCancelCommand() => OnCloseRequested?.Invoke(this, System.EventArgs.Empty);
        private void InitialiseCommands()
        {
            // Both navigation commands share one condition: a marker item is selected, or exact
            // settings can run without one.
            OKCommand = new DelegateCommand(OnOKCommand, () => MarkersComponent.SelectedItem is IGoToMarkerItemViewModel || GoToCanBeEnabledWithoutMarker());
            GoToCommand = new DelegateCommand(OnGoToCommand, () => MarkersComponent.SelectedItem is IGoToMarkerItemViewModel || GoToCanBeEnabledWithoutMarker());
            CancelCommand = new DelegateCommand(OnCancelCommand);
        }

        /// <summary>
        /// Allowed only for GoToExactSettingsViewModel with nothing selected and ExactTime or
        /// ExactValue chosen, because the lap-relative definitions need a lap's bounds.
        /// </summary>
        private bool GoToCanBeEnabledWithoutMarker() => MarkersComponent.SelectedItem == null && GetType() == typeof(GoToExactSettingsViewModel) && !ExactValueOrTimeNotSelected;
    }
}
