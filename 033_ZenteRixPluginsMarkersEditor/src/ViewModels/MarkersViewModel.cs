/*
 * Base view model for a marker list bound to a composite session. It rebuilds marker items from
 * the session's markers of one subclass-chosen type, mirrors the selected item into the shared
 * marker editor, and exposes add, delete, edit, go-to and update commands. Setting Session
 * unsubscribes from the old controller, syncs the editor and the list, then subscribes to events
 * that rerun the sync or the edit-permission check. Deletes and updates write to the session whose
 * lap lies under the marker's start time, then resync both this list and that session.
 */
using System;
using System.Linq;
using System.Windows.Input;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Data;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.MarkersEditor.Extensions;
using ZenteRix.Plugins.MarkersEditor.Interfaces;
using ZenteRix.Plugins.MarkersEditor.Models;
using ZenteRix.Api;
using SELNEVO.Core;
using Marker = ZenteRix.Plugins.MarkersEditor.Models.Marker;
using ZenteRix.Plugins.MarkersEditor.Properties;

namespace ZenteRix.Plugins.MarkersEditor.ViewModels
{
    /// <summary>
    /// Subclasses supply the marker type to show, how a new marker is built, and the text of the
    /// delete prompt.
    /// </summary>
    internal abstract class MarkersViewModel : ViewModelBase, IMarkersViewModel
    {
        private IXAxisMappingInstance xAxisMappingInstance;
        private IMarkerEditorViewModel markerEditor;
        private readonly ILogger logger;

        #region Fields

        private bool canAddOrEditMarkers;
        /// <summary>
        /// Replaced as a whole on each sync rather than edited in place; set to null while no
        /// session is set.
        /// </summary>
        private DeferredNotificationObservableCollection<MarkerItemViewModel> items;
        private MarkerItemViewModel selectedMarker;
        protected ICompositeSessionController CompositeSession;
        /// <summary>
        /// Set by Add so that Update can run for a new marker that has not been modified yet;
        /// cleared by selection changes and by Edit.
        /// </summary>
        private bool canUpdate;
        protected readonly IDialogProvider DialogProvider;

        #endregion

        #region Properties

        public ICommand AddCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand GotoCommand { get; private set; }
        public ICommand UpdateCommand { get; private set; }

        public bool CanAddOrEditMarkers
        {
            get => canAddOrEditMarkers;
            private set
            {
                canAddOrEditMarkers = value;
                NotifyPropertyChanged(nameof(CanAddOrEditMarkers));
            }
        }

        public bool IsSelected { get; set; }

        public DeferredNotificationObservableCollection<MarkerItemViewModel> Items
        {
            get => items;
            private set
            {
                items = value;
                NotifyPropertyChanged(nameof(Items));
            }
        }

        public MarkerItemViewModel SelectedMarker
        {
            get => selectedMarker;
            set
            {
                // Compares by MarkerGuid, so assigning a rebuilt item for the same marker is
                // ignored, while null is always applied; any change also pushes the item into the
                // editor and clears the pending-add flag.
                if (!Equals(selectedMarker?.MarkerGuid, value?.MarkerGuid) || value == null)
                {
                    selectedMarker = value;
                    MarkerEditor.Marker = selectedMarker;
                    canUpdate = false;
                    NotifyPropertyChanged(nameof(SelectedMarker));
                }
            }
        }

        public IMarkerEditorViewModel MarkerEditor
        {
            get => markerEditor;
            set
            {
                markerEditor = value;
                NotifyPropertyChanged(nameof(MarkerEditor));
            }
        }

        #region IAtlasToolSessionSource

        public ICompositeSessionController Session
        {
            get => CompositeSession;
            set
            {
                // Order matters: unsubscribing must happen while CompositeSession still holds the
                // old controller, and the editor must get the new session before SyncMarkers(true)
                // rebuilds the list and selects its first item.
                UnsubscribeFromCompositeSessionControllerEvents();
                CompositeSession = value;
                NotifyPropertyChanged(nameof(Session));
                UpdateCanAddOrEditMarkers();
                MarkerEditor.CompositeSession = CompositeSession;
                SyncMarkers(true);
                SubscribeToCompositeSessionControllerEvents();
            }
        }

        #endregion

        #region IAxisMappableTool

        public IXAxisMappingInstance XAxisMappingInstance
        {
            get => xAxisMappingInstance;
            set
            {
                if (!SetProperty(ref xAxisMappingInstance, value))
                {
                    return;
                }

                // The editor only receives the new mapping when a session and a selection exist;
                // otherwise it keeps its previous mapping.
                if (CompositeSession != null && selectedMarker != null)
                {
                    MarkerEditor.XAxisMappingInstance = xAxisMappingInstance;
                }
            }
        }

        #endregion

        #endregion

        #region Protected Constructors

        protected MarkersViewModel(IMarkerEditorViewModel markerEditor, ILogger logger, IDialogProvider dialogProvider)
        {
            this.markerEditor = markerEditor;
            this.logger = logger;
            DialogProvider = dialogProvider;
            InitialiseCommands();

            IsSelected = true;
        }

        #endregion

        #region Private Methods

        #region CompositeSession Event Handlers

        private bool AreAllSessionsInCompositeSessionSqlRaceType()
        {
            // True only when a session exists and every controller's SessionType is "Session";
            // comparing with true turns the null from a missing session into false, and an empty
            // controller list gives true.
            return CompositeSession?.SessionControllers.All(s => s.SessionType == "Session") == true;
        }

        private bool SessionsInCompositeSessionDoNotIntersect()
        {
            return CompositeSession != null && !CompositeSession.SessionControllers.ContainIntersections();
        }

        private void HandleCompositeSessionControllerPrimarySessionChanged(object sender, PrimarySessionChangedEventArgs e)
        {
            UpdateCanAddOrEditMarkers();
        }

        private void HandleCompositeSessionControllerSessionAdded(object sender, SessionAddedEventArgs e)
        {
            SyncMarkers(true);
            UpdateCanAddOrEditMarkers();
        }

        private void HandleCompositeSessionControllerSessionRemoved(object sender, SessionRemovedEventArgs e)
        {
            SyncMarkers(true);
            UpdateCanAddOrEditMarkers();
        }

        #endregion

        #region Commands

        private void InitialiseCommands()
        {
            // Go to and Edit need only a selection, while Add and Delete also need edit
            // permission.
            AddCommand = new DelegateCommand(OnAddCommand, () => Session != null && CanAddOrEditMarkers);
            GotoCommand = new DelegateCommand(OnGotoCommand, () => SelectedMarker != null);
            DeleteCommand = new DelegateCommand(OnDeleteCommand, () => CanDeleteMarker);
            UpdateCommand = new DelegateCommand(OnUpdateCommand, CanPerformUpdateCommand);
            EditCommand = new DelegateCommand(OnEditCommand, () => SelectedMarker != null);
        }

        private bool CanPerformUpdateCommand()
        {
            // Update needs edit permission and a valid editor, plus either unsaved changes or a
            // marker just created by Add.
            return CanAddOrEditMarkers && MarkerEditor != null && MarkerEditor.IsValid &&
                   (MarkerEditor.IsModified || canUpdate);
        }

        protected virtual bool CanDeleteMarker => SelectedMarker != null && CanAddOrEditMarkers && !SelectedMarker.IsTransient;

        /// <summary>
        /// The marker type of the lap triggers that the sessions' laps are built from.
        /// </summary>
        protected const string SupportedLapTriggerMarkerType = "lapTrigger";

        protected abstract string SupportedMarkerType { get; }
        protected abstract Marker CreateNewMarker();
        protected virtual void OnAddCommand()
        {
            // A null result from the subclass cancels the add. The new marker goes only into the
            // editor, not into Items or SelectedMarker, and it reaches the session when Update
            // saves it.
            var newMarker = CreateNewMarker();
            if (newMarker == null) return;
            canUpdate = true;
            MarkerEditor.Marker = ToItemViewModel(newMarker);
        }

        private void OnDeleteCommand()
        {
            var markerStartTime = SelectedMarker.StartTime;
            // The owning session comes from the lap under the marker's start time; an empty key
            // means there is no lap there, and the delete stops before asking the user.
            var lap = CompositeSession.GetLapUnderPoint(markerStartTime);
            var sessionKey = lap.SessionKey;

            if (sessionKey == SessionKey.Empty)
            {
                return;
            }

            var confirmationResult = DialogProvider.ShowYesNoMessageBox(DeleteMarkerConfirmationMessage, null);
            if (confirmationResult != DialogResult.Yes)
            {
                return;
            }

            try
            {
                // The index is taken before the list is rebuilt so that the selection can move to
                // the previous neighbour. For example, deleting item 3 selects item 2 of the new
                // list, and deleting item 0 selects the new item 0.
                var index = Items.FindIndex(m => m.MarkerGuid == SelectedMarker.MarkerGuid);
                CompositeSession?.RemoveMarker(SelectedMarker.ToDto(), sessionKey);
                // Called with no arguments, so the rebuild leaves the selection alone until the
                // lines below replace it.
                SyncMarkers();
                CompositeSession.SyncMarkers(sessionKey);

                var newIndex = index == 0 ? 0 : index - 1;
                SelectedMarker = Items.Count == 0 ? null : Items[newIndex];
            }
            catch (Exception e)
            {
                logger.Error("Error deleting marker", e);
                DialogProvider.ShowErrorMessageBox(Resources.ErrorDuringMarkerDeleteMessage ?? "", Resources.ErrorDuringMarkerDeleteTitle);
            }
        }

        private void OnEditCommand()
        {
            // Edit only clears the pending-add flag, so afterwards Update is enabled only by real
            // changes in the editor.
            canUpdate = false;
        }

        private void OnGotoCommand()
        {
            if (!SelectedMarker.IsRange)
            {
                CompositeSession.SetPoint(SelectedMarker.StartTime);
            }
            else
            {
                var startTime = SelectedMarker.StartTime;
                var endTime = SelectedMarker.EndTime;
                // A range is shown by zooming the timebase to its start and end and putting the
                // cursor at the midpoint. For start 100 and end 300, the point is 100 + 200 / 2 =
                // 200.
                var midPointTime = startTime + (endTime - startTime) / 2;
                CompositeSession.SetTimebase(startTime, endTime, true);
                CompositeSession.SetPoint(midPointTime);
            }
        }

        protected void OnUpdateCommand()
        {
            // A transient marker in the editor, or an invalid editor, makes Update do nothing.
            var isTransientMarker = MarkerEditor.Marker != null && MarkerEditor.Marker.IsTransient;
            if ((MarkerEditor == null || !MarkerEditor.IsValid) || isTransientMarker)
            {
                return;
            }
            var selectedMarkerStartTime = MarkerEditor.StartTime;
            // The target session is chosen from the editor's current start time, not the selected
            // item's, so the lap under the edited time decides where the marker is written.
            var sessionKey = CompositeSession.GetLapUnderPoint(selectedMarkerStartTime).SessionKey;

            if (sessionKey == SessionKey.Empty)
            {
                return;
            }

            try
            {
                var marker = MarkerEditor.ToDto();
                CompositeSession.AddOrUpdateMarker(marker, sessionKey);
                // Passing the editor's MarkerGuid keeps that marker selected after the rebuild,
                // and follows its new id if the session reports the old id as the previous id of a
                // marker.
                SyncMarkers(false, MarkerEditor.MarkerGuid);
                CompositeSession.SyncMarkers(sessionKey);
                if (SelectedMarker == null)
                {
                    // After a new marker is added nothing is selected, so the new item is found by
                    // its start time and label; if several match, the earliest in list order is
                    // taken.
                    SelectedMarker = Items.FirstOrDefault(m => m.StartTime == selectedMarkerStartTime && m.Label == marker.Label);
                }
            }
            catch (Exception e)
            {
                logger.Error("Error updating marker", e);
                DialogProvider.ShowErrorMessageBox(Resources.ErrorDuringMarkerUpdateMessage ?? "", Resources.ErrorDuringMarkerUpdateTitle);
            }
        }

        #endregion
        
        #endregion

        #region Protected Methods

        /// <summary>
        /// Overrides that add handlers must stay paired with the unsubscribe method, which Session
        /// calls before it swaps controllers.
        /// </summary>
        protected virtual void SubscribeToCompositeSessionControllerEvents()
        {
            if (CompositeSession == null)
            {
                return;
            }

            CompositeSession.PrimarySessionChanged +=
                HandleCompositeSessionControllerPrimarySessionChanged;
            CompositeSession.SessionAdded += HandleCompositeSessionControllerSessionAdded;
            CompositeSession.SessionRemoved += HandleCompositeSessionControllerSessionRemoved;
            CompositeSession.StateChanged +=
                HandleCompositeSessionControllerSessionStateChanged;
        }
        
        protected virtual void UnsubscribeFromCompositeSessionControllerEvents()
        {
            if (CompositeSession == null)
            {
                return;
            }

            CompositeSession.PrimarySessionChanged -=
                HandleCompositeSessionControllerPrimarySessionChanged;
            CompositeSession.SessionAdded -= HandleCompositeSessionControllerSessionAdded;
            CompositeSession.SessionRemoved -= HandleCompositeSessionControllerSessionRemoved;
            CompositeSession.StateChanged -=
                HandleCompositeSessionControllerSessionStateChanged;
        }

        /// <summary>
        /// Builds a fresh collection from the session's markers of SupportedMarkerType in
        /// start-time order and replaces Items with it. With selectDefault, the first item is
        /// selected, or null when the list is empty. Otherwise a given selectedMarkerId is selected
        /// if it is found, and the selection is left as it is if it is not.
        /// </summary>
        protected void SyncMarkers(bool selectDefault = false, Guid? selectedMarkerId = default)
        {
            if (CompositeSession == null)
            {
                Items = null;
                return;
            }

            var items = new DeferredNotificationObservableCollection<MarkerItemViewModel>();

            // Each marker comes paired with a second value that is ignored here; ordering by a
            // nullable start puts markers without a start first.
            foreach (var (marker, _) in CompositeSession.Markers.OrderBy(m => m.Item1.StartTimestamp))
            {
                if (marker.MarkerType != SupportedMarkerType) continue;
                // When a marker's previous id differs from its own id and matches the requested
                // selection, the request moves to the current id, so a marker that the session now
                // holds under a new id stays selected.
                if (marker.PreviousMarkerGuid != marker.MarkerGuid)
                {
                    if (selectedMarkerId == marker.PreviousMarkerGuid)
                    {
                        selectedMarkerId = marker.MarkerGuid;
                    }
                }
                items.Add(ToItemViewModel(marker));
            }

            Items = items;
            if (selectDefault)
            {
                SelectedMarker = Items.FirstOrDefault();
            }
            else if (selectedMarkerId != null)
            {
                var item = Items.FirstOrDefault(m => m.MarkerGuid == selectedMarkerId.Value);
                if (item != null)
                {
                    SelectedMarker = item;
                }
            }
        }

        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();
            // Detaching on dispose keeps the session's event handlers from holding references to
            // this view model.
            UnsubscribeFromCompositeSessionControllerEvents();
        }
        #endregion

        #region Helper Methods

        private MarkerItemViewModel ToItemViewModel(IMarker marker)
        {
            // Every item is given the whole composite session's start-to-end range, as read at the
            // moment of conversion.
            return new MarkerItemViewModel(marker, new TimeRange(CompositeSession.StartTime, CompositeSession.EndTime));
        }

        protected abstract string DeleteMarkerConfirmationMessage { get; }
        private void UpdateCanAddOrEditMarkers()
        {
            UpdateCanAddOrEditMarkers(CompositeSession?.State);
        }

        private void UpdateCanAddOrEditMarkers(SessionState? compositeSessionState)
        {
            // Editing is allowed only when the state is Open, every session has type "Session" and
            // no sessions intersect; a null state from a missing session gives false.
            CanAddOrEditMarkers = compositeSessionState == SessionState.Open &&
                    AreAllSessionsInCompositeSessionSqlRaceType() && SessionsInCompositeSessionDoNotIntersect();
        }

        private void HandleCompositeSessionControllerSessionStateChanged(object sender,
            SessionStateChangedEventArgs eventArgs)
        {
            // Only state changes of the session under the current point are handled. The new state
            // comes from the event arguments rather than being re-read from the composite session.
            if (eventArgs.SessionKey != CompositeSession.GetLapUnderCurrentPoint().SessionKey)
            {
                return;
            }

            if (MarkerEditor != null)
            {
                MarkerEditor.CompositeSession = CompositeSession;
            }

            UpdateCanAddOrEditMarkers(eventArgs.NewState);
        }

        #endregion
    }
}
