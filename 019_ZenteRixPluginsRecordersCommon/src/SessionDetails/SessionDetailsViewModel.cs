/*
 * View model for editing a list of session details and choosing where they come from. Each
 * SessionDetail marks itself modified when its name or value changes, and
 * GetModifiedSessionDetails collects and then clears those marks. Selection and source changes
 * raise property notifications and their events, while the add and delete commands edit the
 * collection. SessionDetails is null until UpdateSessionDetails or its setter assigns a list, so
 * the commands and GetModifiedSessionDetails need a list first.
 */
using ZenteRix.Api;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Plugins.Recorders.Common.SessionDetails
{
    public class SessionDetail : ViewModelBase
    {
        public string SessionDetailName
        {
            get { return sessionDetailName; }
            set
            {
                // A change sets IsModified, and an unchanged value leaves the flag as it was;
                // clearing it is left to GetModifiedSessionDetails or a direct assignment.
                bool changed = SetProperty(ref sessionDetailName, value);
                if (changed)
                    IsModified = true;
            }
        }

        public string SessionDetailValue
        {
            get { return sessionDetailValue; }
            set
            {
                bool changed = SetProperty(ref sessionDetailValue, value);
                if (changed)
                    IsModified = true;
            }
        }

        public bool IsFixedDetail { get; set; }

        public bool IsModified { get; set; }

        private string sessionDetailName;
        private string sessionDetailValue;
    }

    public class SessionDetailsViewModel : ViewModelBase, ISessionDetailsViewModel
    {
        public event EventHandler<SessionDetailsSource> SessionDetailsSourceChanged;
        public event EventHandler<SessionDetail> SessionDetailDeleted;
        public event EventHandler<SessionDetail> SessionDetailItemChanged;
        public IDeferredNotificationObservableCollection<SessionDetail> SessionDetails { get; set; }
        public System.Windows.Input.ICommand AddSessionDetailCommand { get; set; }
        public System.Windows.Input.ICommand DeleteSessionDetailCommand { get; set; }

        public SessionDetail SelectedSessionDetail
        {
            get { return this.selectedSessionDetail; }
            set
            {
                // CanDeleteSessionDetail depends on the selection, so its notification is raised
                // again; the event passes the new selection, which can be null.
                bool changed = SetProperty(ref selectedSessionDetail, value);
                if (changed)
                {
                    NotifyPropertyChanged(nameof(CanDeleteSessionDetail));
                    SessionDetailItemChanged?.Invoke(this, SelectedSessionDetail);
                }
            }
        }

        public SessionDetailsSource SelectedSessionDetailsSource
        {
            get { return this.selectedSessionDetailsSource; }
            set
            {
                bool changed = SetProperty(ref selectedSessionDetailsSource, value);
                if (changed)
                {
                    NotifyPropertyChanged(nameof(IsManualEntry));
                    SessionDetailsSourceChanged?.Invoke(this, SelectedSessionDetailsSource);
                }
            }
        }


        public IEnumerable<SessionDetailsSource> SessionDetailsSources { get; }

        public bool IsManualEntry => selectedSessionDetailsSource == SessionDetailsSource.ManualEntry;

        public bool CanDeleteSessionDetail => SelectedSessionDetail != null && !SelectedSessionDetail.IsFixedDetail;

        /// <summary>
        /// Setting the source through its property runs its change logic when the value differs
        /// from the field's default, but no event handler can be subscribed during construction.
        /// </summary>
        public SessionDetailsViewModel(SessionDetailsSource sessionDetailsSource, IEnumerable<SessionDetailsSource> sessionDetailsSources)
        {
            AddSessionDetailCommand = new DelegateCommand(HandleAddSessionDetail);
            DeleteSessionDetailCommand = new DelegateCommand(HandleDeleteSessionDetail, () => CanDeleteSessionDetail);
            this.SelectedSessionDetailsSource = sessionDetailsSource;
            this.SessionDetailsSources = sessionDetailsSources;
        }

        /// <summary>
        /// Returns the rows whose flag is set, then clears the flag on every row, so each edit is
        /// reported once: after edits to two rows the first call returns both and a second call
        /// returns none.
        /// </summary>
        public IList<SessionDetail> GetModifiedSessionDetails()
        {
            List<SessionDetail> modifiedSessionDetails = this.SessionDetails.Where(s => s.IsModified).ToList();
            foreach (SessionDetail sessionDetail in SessionDetails)
            {
                sessionDetail.IsModified = false;
            }
            
            return modifiedSessionDetails;
        }

        public void UpdateSessionDetails(IList<SessionDetail> sessionDetails)
        {
            // Replaces the collection instead of copying items into it. The SessionDetails setter
            // raises no change notification, so it is raised here.
            this.SessionDetails = new DeferredNotificationObservableCollection<SessionDetail>(sessionDetails);
            NotifyPropertyChanged(nameof(SessionDetails));
        }

        private void HandleDeleteSessionDetail()
        {
            // The event fires before removal, so handlers still find the detail in the collection.
            SessionDetailDeleted?.Invoke(this, SelectedSessionDetail);
            SessionDetails.Remove(SelectedSessionDetail);
        }

        /// <summary>
        /// The new row has no name or value and is not fixed, so it can be deleted; it is not
        /// marked modified until one of its fields changes. Selecting it raises
        /// SessionDetailItemChanged.
        /// </summary>
        private void HandleAddSessionDetail()
        {
            var newSessionDetail = new SessionDetail();
            SessionDetails.Add(newSessionDetail);
            SelectedSessionDetail = newSessionDetail;
        }

        private SessionDetail selectedSessionDetail;
        private SessionDetailsSource selectedSessionDetailsSource;
    }
}
