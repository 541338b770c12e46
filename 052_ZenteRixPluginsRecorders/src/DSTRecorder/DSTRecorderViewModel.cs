/*
 * Presents a DST recorder for editing: its properties pass straight through to IDSTRecorder, while
 * ServerList holds bindable DSTServer copies rebuilt from the recorder's server names. Rebuilds
 * happen when the recorder raises ServersRefreshed, when a RecorderInitialised signal arrives for
 * this recorder instance, and from RefreshRecorderDetails when no refresh is running, and
 * ServersRefreshing follows the RefreshingServers and ServersRefreshed events. Since
 * ServersRefreshed can be raised on a task pool thread, ServerList is changed under a lock
 * registered with WPF collection synchronization. Session detail edits, deletions and source
 * changes flow from SessionDetailsViewModel events to the recorder.
 */
using System;
using System.Data;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Data;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.Recorders.Interfaces;

namespace ZenteRix.Plugins.Recorders.DSTRecorder
{
    internal sealed class DSTRecorderViewModel : RecorderViewModelBase
    {
        private IDSTRecorder dstRecorder;

        // This is used for synchronizing the access to the collection ServerList, which can be
        // modified from a thread other than the Dispatcher thread. All of the modification accesses
        // to the list are synchronized with reads to it using serverListLock:
        //
        //      BindingOperations.EnableCollectionSynchronization(ServerList, serverListLock);
        private readonly object serverListLock = new();

        public DSTRecorderViewModel(
            ISignalBus signalBus,
            IRecorder recorder,
            ILogger logger, 
            ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel,
            IDispatcherSchedulerProvider schedulerProvider) : base(signalBus, logger, recorder, sqlRaceConfigurationViewModel, schedulerProvider)
        {
            #region register the lock used to synchronize the access to the ServerList.
            // Registered before the first UpdateServerList below so every later change, on
            // whatever thread, is coordinated with the binding engine's reads.
            BindingOperations.EnableCollectionSynchronization(ServerList, this.serverListLock);
            #endregion

            this.RefreshServersCommand = new DelegateCommand(ExecuteRefreshServersCommand);

            this.Disposables.AddSubscriptionOnUiThread<RecorderInitialised>(this.SignalBus, this.HandleRecorderInitialised);
            // Subscribing first and then checking covers a recorder that was initialised before
            // this view model existed.
            if (Recorder.IsInitialised)
            {
                UpdateServerList();
            }

            SessionDetailsViewModel = new SessionDetailsViewModel(DSTRecorder.GetCurrentSessionDetailsSource(), Enum.GetValues<SessionDetailsSource>().Where(x =>
                // VSC_VPC is an Advanced Mode only source, this will not be exposed to an user
                x != SessionDetailsSource.VSC_VPC));

            // Seeds the editor with the recorder's current details.
            SessionDetailsViewModel.UpdateSessionDetails(this.DSTRecorder.GetSessionDetails());

            SessionDetailsViewModel.SessionDetailItemChanged += HandleSessionDetailItemChanged;
            SessionDetailsViewModel.SessionDetailDeleted += HandleSessionDetailItemDeleted;
            SessionDetailsViewModel.SessionDetailsSourceChanged += HandleSessionDetailsSourceChanged;
        }

        public bool AcquireIdentifierFromServer
        {
            get => this.DSTRecorder.AcquireIdentifierFromServer;
            set
            {
                if (this.DSTRecorder.AcquireIdentifierFromServer != value)
                {
                    this.DSTRecorder.AcquireIdentifierFromServer = value;
                    OnPropertyChanged();
                }
            }
        }

        public override bool AutoRecordEnabled
        {
            get => this.DSTRecorder.AutoRecordEnabled;

            set
            {
                if (this.DSTRecorder.AutoRecordEnabled != value)
                {
                    //Save off the current configuration for when the recorder is disabled.
                    SaveSqlRaceConfig();

                    // Update the control.
                    this.DSTRecorder.AutoRecordEnabled = value;
                    OnPropertyChanged();

                    // Send up the session details in case they have been updated.
                    UpdateModifiedSessionDetails();
                }
            }
        }

        public DeferredNotificationObservableCollection<IDSTServer> ServerList { get; } = new();

        /// <summary>
        /// Caches the first successful cast; if Recorder is not an IDSTRecorder the result stays
        /// null and the cast is retried on each access.
        /// </summary>
        private IDSTRecorder DSTRecorder => this.dstRecorder ??= Recorder as IDSTRecorder;

        public ICommand RefreshServersCommand { get; set; }

        public IDSTServer SelectedDataServer
        {
            get => this.DSTRecorder.SelectedDataServer;
            set
            {
                // Compared by reference, and the default server is set first so the choice is kept
                // as the default; assigning null therefore also clears DefaultDataServer.
                if (this.DSTRecorder.SelectedDataServer != value)
                {
                    DSTRecorder.DefaultDataServer = value;
                    this.DSTRecorder.SelectedDataServer = value;
                    OnPropertyChanged();

                    // Send up the session details in case they have been updated.
                    UpdateModifiedSessionDetails();
                }
            }
        }

        /// <summary>
        /// Starts true, so the view shows a refresh in progress until RefreshRecorderDetails or a
        /// refresh event sets the real value.
        /// </summary>
        private bool serversRefreshing = true;
        public bool ServersRefreshing
        {
            get => serversRefreshing;
            private set
            {
                SetProperty(ref serversRefreshing, value);
                // Mirrors the value into the base class Refreshing property.
                Refreshing = value;
            }
        }

        public ISessionDetailsViewModel SessionDetailsViewModel { get; }

        protected override void RefreshRecorderDetails()
        {
            ServersRefreshing = this.DSTRecorder.ServersRefreshing;
            NotifyRecorderStateChanged();

            // While a refresh runs the list is left alone, since its ServersRefreshed event will
            // rebuild it.
            if (!ServersRefreshing)
            {
                UpdateServerList();
            }
        }

        protected override void SubscribeToRecorderEvents()
        {
            this.DSTRecorder.RefreshingServers += HandleRefreshingServers;
            this.DSTRecorder.ServersRefreshed += HandleServersRefreshed;
            this.DSTRecorder.RecorderSettingChanged += HandleRecorderSettingChanged;
        }

        protected override void UnsubscribeFromRecorderEvents()
        {
            this.DSTRecorder.RefreshingServers -= this.HandleRefreshingServers;
            this.DSTRecorder.ServersRefreshed -= this.HandleServersRefreshed;
            this.DSTRecorder.RecorderSettingChanged -= this.HandleRecorderSettingChanged;

            // The session detail handlers attached in the constructor are detached here as well.
            SessionDetailsViewModel.SessionDetailItemChanged -= HandleSessionDetailItemChanged;
            SessionDetailsViewModel.SessionDetailDeleted -= HandleSessionDetailItemDeleted;
            SessionDetailsViewModel.SessionDetailsSourceChanged -= HandleSessionDetailsSourceChanged;
        }

        private void ExecuteRefreshServersCommand()
        {
            this.DSTRecorder.RefreshServerList();
        }

        private void HandleRecorderInitialised(RecorderInitialised payload)
        {
            // The signal is published for any recorder, so only this view model's own instance
            // triggers a rebuild.
            if (payload.Recorder.InstanceIdentifier == Recorder.InstanceIdentifier)
            {
                UpdateServerList();
            }
        }

        private void HandleRecorderSettingChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // The recorder passes its setting key as NewValue; keys such as SelectedDataServer and
            // AcquireIdentifierFromServer match property names here, so bindings refresh.
            OnPropertyChanged(e.NewValue);
        }

        private void HandleRefreshingServers(object sender, EventArgs eventArgs)
        {
            ServersRefreshing = true;
        }

        private void HandleServersRefreshed(object sender, EventArgs eventArgs)
        {
            UpdateServerList();
            ServersRefreshing = false;
            OnPropertyChanged(nameof(HandleServersRefreshed));
        }

        private void HandleSessionDetailItemChanged(object sender, SessionDetail e)
        {
            UpdateModifiedSessionDetails();
        }

        private void HandleSessionDetailItemDeleted(object sender, SessionDetail e)
        {
            DSTRecorder.DeleteSessionDetail(e.SessionDetailName);
        }

        private void HandleSessionDetailsSourceChanged(object sender, SessionDetailsSource e)
        {
            DSTRecorder.UpdateSessionDetailsSource(e);
        }

        private void UpdateModifiedSessionDetails()
        {
            // Needed because the constructor's first UpdateServerList can set SelectedDataServer,
            // which calls here, before SessionDetailsViewModel is assigned.
            if (SessionDetailsViewModel == null)
            {
                return;
            }

            // Send up any editable values.
            var setMissionDetails = SessionDetailsViewModel.GetModifiedSessionDetails();
            // Only details reported as modified are sent.
            foreach (var mdItem in setMissionDetails)
            {
                DSTRecorder.SetSessionDetail(mdItem.SessionDetailName, mdItem.SessionDetailValue);
            }
        }

        private void UpdateServerList()
        {
            // An empty list starts a background refresh; the rebuild below then uses the
            // still-empty list, and ServersRefreshed rebuilds again once names arrive. If a
            // refresh is already running the request is dropped.
            if (!DSTRecorder.ServerList.Any())
            {
                DSTRecorder.RefreshServerList();
            }

            this.UpdateServerList(DSTRecorder, EventArgs.Empty);
        }

        private void UpdateServerList(object sender, EventArgs e)
        {
            // The selection is captured before clearing because the rebuilt list holds new
            // instances.
            IDSTServer selectedServer = SelectedDataServer;

            var servers = DSTRecorder.ServerList;

            // Clearing first keeps the selection from pointing at a removed item; when a server
            // was selected this also clears DefaultDataServer through the setter, and the branches
            // below set it again.
            SelectedDataServer = null;
            lock (this.serverListLock)
            {
                ServerList.Clear();

                foreach (var server in servers)
                {
                    // Every rebuilt entry starts online, since the recorder only supplies names.
                    ServerList.Add(new DSTServer(server));
                }
            }

            if (selectedServer != null)
            {
                // Matched by name to the freshly created instance, so a previous "srv:1234"
                // selects the new "srv:1234" entry.
                var foundServer = this.ServerList.FirstOrDefault(s => s.ServerName == selectedServer.ServerName);
                if (foundServer != null)
                {
                    SelectedDataServer = foundServer;
                }
                else
                {
                    // Keep the previously selected server in the list, marked as offline.
                    selectedServer.IsOffline = true;
                    // The old instance is re-added under the lock, so a vanished server stays
                    // visible and selected with its offline display name.
                    lock (this.serverListLock)
                    {
                        ServerList.Add(selectedServer);
                    }
                    SelectedDataServer = selectedServer;
                }
            }
            else if (DSTRecorder.DefaultDataServer != null)
            {
                var defaultServer = ServerList.FirstOrDefault(a => a.ServerName == DSTRecorder.DefaultDataServer.ServerName);
                if (defaultServer != null)
                {
                    SelectedDataServer = defaultServer;
                }
            }

            // Raised unconditionally because the setter stays silent when the final selection
            // equals the null set above, for example when nothing is selected.
            OnPropertyChanged(nameof(this.SelectedDataServer));
        }
    }
}
