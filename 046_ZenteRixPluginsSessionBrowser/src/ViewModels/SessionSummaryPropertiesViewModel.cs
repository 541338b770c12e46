/*
 * Keeps a sorted, bindable list of name/value rows in step with one session summary and writes
 * user edits back to it. Construction or UpdateSessionSummary subscribes to the summary's
 * refreshed and item-removed events and runs SynchronisePropertyViewModels. That method merges the
 * summary's properties, plus a set of fixed fields, into PropertiesList by display name: it
 * updates rows that are not being edited and inserts new rows in name order. Grid edits arrive
 * through RowEditEndingCommand, which rejects duplicate names, saves committed rows through
 * SaveProperty and drops blank rows. Transient values and summary-raised removals are scheduled on
 * the dispatcher before they touch the list, and the copy and delete commands act on
 * SelectedSessionProperty.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Views.Converters;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal class SessionSummaryPropertiesViewModel : ViewModelBase, ISessionSummaryPropertiesViewModel
    {
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISignalBus signalBus;
        private readonly IClipboardService clipboardService;
        private PropertyViewModel selectedSessionProperty;
        private ISessionSummary sessionSummary;
        private bool isSessionReadOnly;

        /// <summary>
        /// Orders rows by Name using current-culture string comparison. AddSorted uses it, so every
        /// inserted row keeps the list alphabetical.
        /// </summary>
        private readonly Comparer<PropertyViewModel> propertyViewModelComparer = Comparer<PropertyViewModel>.Create((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCulture));
        public DeferredNotificationObservableCollection<PropertyViewModel> PropertiesList { get; } = new DeferredNotificationObservableCollection<PropertyViewModel>();

        public SessionSummaryPropertiesViewModel(ISessionSummary sessionSummary, ILogger logger, ISignalBus signalBus, IDispatcherSchedulerProvider schedulerProvider, IClipboardService clipboardService)
        {
            this.sessionSummary = sessionSummary;
            this.logger = logger;
            this.signalBus = signalBus;
            this.schedulerProvider = schedulerProvider;
            this.clipboardService = clipboardService;

            // With a null summary, no events are subscribed and the list stays empty until
            // UpdateSessionSummary supplies a summary.
            if (this.sessionSummary != null)
            {
                SubscribeToSessionSummaryEvents(this.sessionSummary);
                SynchronisePropertyViewModels();
            }

            RowEditEndingCommand = new DelegateCommand<DataGridRowEditEndingEventArgs>(ExecuteRowEditEndingCommand);
            CopyCommand = new DelegateCommand(HandleCopyCommand, CanCopy);
            DeleteCommand = new DelegateCommand(HandleDeleteCommandExecuted, HandleDeleteCommandCanExecute);
        }

        public DelegateCommand CopyCommand { get; }
        public DelegateCommand DeleteCommand { get; }

        public bool IsSessionReadOnly
        {
            get => isSessionReadOnly;
            set => SetProperty(ref isSessionReadOnly, value);
        }

        public DelegateCommand<DataGridRowEditEndingEventArgs> RowEditEndingCommand { get; set; }

        public PropertyViewModel SelectedSessionProperty
        {
            get => selectedSessionProperty;
            set => SetProperty(ref selectedSessionProperty, value);
        }

        public void ClearEmptyProperties()
        {
            // An entry that is itself null also matches, because x?.Name yields null. This is
            // called at the end of every row edit, so a row that was added and then left unnamed
            // does not stay in the grid.
            PropertiesList.RemoveAll(x => string.IsNullOrEmpty(x?.Name));
        }

        public void SaveProperty(PropertyViewModel property)
        {
            // Unnamed rows are skipped, so nothing is stored under an empty key.
            if (string.IsNullOrEmpty(property?.Name))
            {
                return;
            }

            try
            {
                sessionSummary.AddOrUpdateProperty(property.Name, property.Value, true);
                // Once the value is stored, the row's name can no longer be edited.
                property.IsNameEditable = false;
            }
            catch (Exception ex)
            {
                // On failure the error is logged and reported through the signal bus, and the row
                // stays in the list with its name still editable.
                Utilities.HandleSessionDetailSaveException(signalBus, logger, ex);
            }
        }

        public void AddOrUpdateTransientProperty(string propertyName, object value)
        {
            // Only queues the work on the dispatcher and returns before any row is created or
            // updated, so callers on other threads never change PropertiesList directly.
            schedulerProvider.Dispatcher.Schedule(s => AddOrUpdateTransientPropertyViewModel((propertyName, value)));
        }

        /// <summary>
        /// Writes a row's value into the summary's transient store and then locks its name.
        /// Failures here are only logged, whereas SaveProperty also sends them to the user.
        /// </summary>
        public void AddOrUpdateTransientProperty(PropertyViewModel transientProperty)
        {
            if (string.IsNullOrEmpty(transientProperty?.Name))
            {
                return;
            }

            try
            {
                sessionSummary.AddOrUpdateTransientProperty(transientProperty.Name, transientProperty.Value);
                transientProperty.IsNameEditable = false;
            }
            catch (Exception ex)
            {
                logger.Error("Error occurred adding value to the session summary.", ex);
            }
        }

        public void UpdateSessionSummary(ISessionSummary newSessionSummary)
        {
            if (newSessionSummary == null)
            {
                throw new ArgumentException(nameof(newSessionSummary));
            }

            // The old summary is detached first, so its events stop reaching this view model once
            // the new one is in place.
            if (sessionSummary != null)
            {
                UnsubscribeFromSessionSummaryEvents(sessionSummary);
            }

            sessionSummary = newSessionSummary;
            SubscribeToSessionSummaryEvents(sessionSummary);
            // Runs before synchronising, so rows created by that pass take the new session's
            // read-only flag.
            IsSessionReadOnly = IsSessionSummaryReadOnly(newSessionSummary);
            SynchronisePropertyViewModels();
        }

        protected override void OnDisposeManagedResources()
        {
            if (sessionSummary != null)
            {
                sessionSummary.SessionSummaryRefreshed -= HandleSessionSummaryRefreshed;
            }

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// A summary counts as read-only exactly when its key is SessionKey.Empty.
        /// </summary>
        private static bool IsSessionSummaryReadOnly(ISessionSummary sessionSummary)
        {
            return sessionSummary.Key == SessionKey.Empty;
        }

        /// <summary>
        /// CreatePropertyViewModel checks this set to decide which rows are created non-editable.
        /// The set holds all seven names that SynchronisePropertyViewModels appends as fixed
        /// fields, plus DataSourceRoot, FriendlyName, Fastest Lap and LapCount.
        /// </summary>
        private static readonly HashSet<string> NonEditableProperties =
            new List<string>()
            {
                "DataSourceRoot",
                "FriendlyName",
                "Fastest Lap",
                "LapCount",
                "State",
                "Start Time",
                "Time of Recording",
                "Key",
                "End Time",
                "Session Type",
                "Identifier"
            }.ToHashSet();

        /// <summary>
        /// Merges one summary entry into the list, matching rows on the display name so that a row
        /// is found by what the grid shows. A match only has its value updated. Otherwise the new
        /// row is recorded in the dictionary before being inserted, so that a later entry in the
        /// same pass with the same display name updates that row instead of adding a second one.
        /// </summary>
        private void AddOrUpdatePropertyViewModel(string name, object value, IDictionary<string, PropertyViewModel> existingProperties)
        {
            string displayName = WellKnownSessionPropertyDisplayNames.GetDisplayName(name);

            existingProperties.TryGetValue(displayName, out PropertyViewModel propertyVm);

            if (propertyVm != null)
            {
                UpdateExistingPropertyViewModel(propertyVm, value);
                return;
            }

            PropertyViewModel newPropertyVm = CreatePropertyViewModel(name, value);
            existingProperties.Add(displayName, newPropertyVm);
            PropertiesList.AddSorted(newPropertyVm, propertyViewModelComparer);
        }

        /// <summary>
        /// Runs on the dispatcher. It finds a row by a linear scan for the first Name equal to the
        /// display name. Because CreatePropertyViewModel receives the display name here, its
        /// display mapping and NonEditableProperties check run on the mapped name rather than the
        /// raw key.
        /// </summary>
        private void AddOrUpdateTransientPropertyViewModel((string Key, object Value) property)
        {
            string displayName = WellKnownSessionPropertyDisplayNames.GetDisplayName(property.Key);
            PropertyViewModel existingPropertyVm = PropertiesList.FirstOrDefault(s => s?.Name == displayName);

            if (existingPropertyVm != null)
            {
                UpdateExistingPropertyViewModel(existingPropertyVm, property.Value);
                // A row under edit gets neither the new value nor a write-back, so the user's
                // pending input is not overwritten or stored early.
                if (!existingPropertyVm.IsEditing)
                {
                    AddOrUpdateTransientProperty(existingPropertyVm);
                }

                return;
            }

            PropertyViewModel newPropertyVm = CreatePropertyViewModel(displayName, property.Value);
            PropertiesList.AddSorted(newPropertyVm, propertyViewModelComparer);
            AddOrUpdateTransientProperty(newPropertyVm);
        }

        private static void UpdateExistingPropertyViewModel(PropertyViewModel existingPropertyVm, object newValue)
        {
            // The incoming value is dropped rather than held, so a row that was being edited shows
            // the old value until the next update arrives.
            if (existingPropertyVm.IsEditing)
            {
                return;
            }


            existingPropertyVm.Value = newValue;
        }

        private PropertyViewModel CreatePropertyViewModel(string name, object value)
        {
            // A row is editable only when the session is writable and the name is not in
            // NonEditableProperties. For example, "State" in a writable session gives a locked
            // row, while "Notes" gives an editable one.
            return new PropertyViewModel(WellKnownSessionPropertyDisplayNames.GetDisplayName(name), value, !IsSessionReadOnly && !NonEditableProperties.Contains(name));
        }

        private void ExecuteRowEditEndingCommand(DataGridRowEditEndingEventArgs arg)
        {
            // Rows whose DataContext is not a PropertyViewModel are ignored.
            PropertyViewModel sessionSummaryProperty = arg.Row.DataContext as PropertyViewModel;
            if (sessionSummaryProperty == null)
            {
                return;
            }

            // IsEditing is cleared before any other check, so the row accepts refreshed values
            // again even if it is then removed or the edit was cancelled.
            sessionSummaryProperty.IsEditing = false;

            // The count includes the edited row itself, and names are compared ordinally and
            // case-sensitively. For example, typing "Key" into a new row while a Key row already
            // exists gives a count of 2, so an error is sent and the new row is removed before
            // anything is saved.
            if (PropertiesList.Count(s => string.Equals(s.Name, sessionSummaryProperty.Name, StringComparison.Ordinal)) > 1)
            {
                signalBus.SendErrorMessage("A session detail named " + sessionSummaryProperty.Name + " already exists.");
                PropertiesList.Remove(sessionSummaryProperty);
                return;
            }

            // A cancelled edit is never written to the summary.
            if (arg.EditAction == DataGridEditAction.Commit)
            {
                SaveProperty(sessionSummaryProperty);
            }

            // This runs after both commit and cancel.
            ClearEmptyProperties();
        }

        private void HandleCopyCommand()
        {
            clipboardService.CopyToClipboard(SelectedSessionProperty.Value.ToString());
        }

        private bool CanCopy()
        {
            // Copy is enabled only when a row is selected and the string form of its value is
            // non-empty.
            return SelectedSessionProperty != null && !string.IsNullOrEmpty(SelectedSessionProperty.Value?.ToString());
        }

        private bool HandleDeleteCommandCanExecute()
        {
            // Delete is enabled only for a writable session, with a row selected whose name is not
            // in FixedSessionDetailNames.
            return !IsSessionReadOnly && SelectedSessionProperty != null && !WellKnownSessionDetailNames.FixedSessionDetailNames.Contains(SelectedSessionProperty.Name);
        }

        private void HandleDeleteCommandExecuted()
        {
            if (SelectedSessionProperty == null || WellKnownSessionDetailNames.FixedSessionDetailNames.Contains(SelectedSessionProperty?.Name))
            {
                return;
            }

            // The property is removed from the summary before the row is removed. If the summary
            // raises SessionSummaryItemRemoved for it, the scheduled RemoveAll then finds no row
            // left.
            sessionSummary.RemoveProperty(SelectedSessionProperty.Name, false);
            PropertiesList.Remove(SelectedSessionProperty);
        }

        private void HandleSessionSummaryItemRemoved(object sender, string propertyName)
        {
            RemovePropertyViewModelByName(propertyName);
        }

        private void HandleSessionSummaryRefreshed(object sender, EventArgs e)
        {
            SynchronisePropertyViewModels();
        }

        private void RemovePropertyViewModelByName(string propertyName)
        {
            // The removal runs on the dispatcher whatever thread raised the event. It drops every
            // row whose Name equals the raw property name exactly.
            schedulerProvider.Dispatcher.Schedule(_ => PropertiesList.RemoveAll(x => x.Name == propertyName));
        }

        private void SubscribeToSessionSummaryEvents(ISessionSummary sessionSummaryToSubscribe)
        {
            sessionSummaryToSubscribe.SessionSummaryRefreshed += HandleSessionSummaryRefreshed;
            sessionSummaryToSubscribe.SessionSummaryItemRemoved += HandleSessionSummaryItemRemoved;
        }

        private void SynchronisePropertyViewModels()
        {
            // A summary with an empty key leaves the list untouched.
            if (sessionSummary.Key == SessionKey.Empty)
            {
                return;
            }

            // Use DistinctBy in order to prevent exceptions from duplicate values present in the PropertiesList
            IDictionary<string, PropertyViewModel> existingSessionProperties = PropertiesList.DistinctBy(s => s.Name).ToDictionary(x => x.Name, x => x);

            // The properties are copied into a new list so the fixed fields can be appended
            // without changing sessionSummary.Properties.
            var properties = sessionSummary.Properties.ToList();

            {
                // The fixed fields come after the summary's own entries. If the summary also holds
                // one of these names, the later fixed value overwrites that row's value in the
                // same pass, as long as the row is not being edited.
                properties.Add(new KeyValuePair<string, object>("Identifier", sessionSummary.Identifier));
                properties.Add(new KeyValuePair<string, object>("State", sessionSummary.State.ToString()));
                // Start and end times are converted from nanoseconds to text here, so these rows
                // hold strings.
                properties.Add(new KeyValuePair<string, object>("Start Time", NanosecondToDateTimeConverter.ConvertNanosecondsToDateTimeString(sessionSummary.StartTime).ToString()));
                properties.Add(new KeyValuePair<string, object>("End Time", NanosecondToDateTimeConverter.ConvertNanosecondsToDateTimeString(sessionSummary.EndTime).ToString()));
                properties.Add(new KeyValuePair<string, object>("Session Type", sessionSummary.SessionType));
                properties.Add(new KeyValuePair<string, object>("Time of Recording", sessionSummary.TimeOfRecording));
                properties.Add(new KeyValuePair<string, object>("Key", sessionSummary.Key));
            }

            // This pass only adds and updates rows. A row whose property has left the summary
            // stays until an item-removed event or the delete command removes it.
            foreach (KeyValuePair<string, object> property in properties)
            {
                AddOrUpdatePropertyViewModel(property.Key, property.Value, existingSessionProperties);
            }
        }

        private void UnsubscribeFromSessionSummaryEvents(ISessionSummary sessionSummaryToUnsubscribe)
        {
            sessionSummaryToUnsubscribe.SessionSummaryRefreshed -= HandleSessionSummaryRefreshed;
            sessionSummaryToUnsubscribe.SessionSummaryItemRemoved -= HandleSessionSummaryItemRemoved;
        }
    }
}
