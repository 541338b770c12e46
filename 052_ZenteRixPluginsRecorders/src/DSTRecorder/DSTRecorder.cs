/*
 * Wraps a native data server telemetry recorder, through DSTRecorderAdapter, on top of
 * A9RecorderBase. It adds a default and a selected data server and the acquire-identifier flag,
 * each forwarded to the adapter and announced through NotifyRecorderSettingChanged. Server list
 * refreshes are guarded by ServersRefreshing, bracketed by the RefreshingServers and
 * ServersRefreshed events, and normally run on the task pool scheduler. Initialise runs one
 * synchronous refresh and then the base initialisation on a background task, and GetSettings and
 * SetSettings round-trip the configuration as string pairs, with booleans written by ToString and
 * read back by bool.Parse.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Common;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.Recorders.Interfaces;

namespace ZenteRix.Plugins.Recorders.DSTRecorder
{
    internal sealed class DSTRecorder : A9RecorderBase, IDSTRecorder
    {
        internal static readonly Guid UniqueId = new Guid("{1EA12FAA-5004-4BCA-B448-C264C048F17A}");

        private const string AcquireIdentifierFromServerKey = "AcquireIdentifierFromServer";
        private const string SelectedDataServerKey = "SelectedDataServer";

        private readonly ILogger dstRecorderLogger;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

        private bool acquireIdentifierFromServer;

        private IDSTServer defaultDataServer;
        private IDSTServer selectedDataServer;

        public DSTRecorder(
            ILogger logger,
            IRecorderBaseDependencies recorderBaseDependencies,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IDialogProvider dialogProvider, 
            ILegacyConfigurationService legacyConfigurationService)
            : base(logger, recorderBaseDependencies, dispatcherSchedulerProvider, dialogProvider, legacyConfigurationService)
        {
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.dstRecorderLogger = logger;

            // Recorder casts the base adapter back to DSTRecorderAdapter, so the adapter installed
            // here is what every server and session call below goes through.
            SetRecorder(new DSTRecorderAdapter(SELNEVO.ATLAS.Recording.Recorders.CreateDataServerTelemetryRecorder()));
        }

        public event EventHandler RefreshingServers;

        public event EventHandler ServersRefreshed;

        public bool AcquireIdentifierFromServer
        {
            get => this.acquireIdentifierFromServer;
            set
            {
                // Forwards and notifies only on a real change; the bool returned by the adapter
                // call is not used.
                if (this.acquireIdentifierFromServer != value)
                {
                    this.acquireIdentifierFromServer = value;
                    this.Recorder.SetAcquireIdentifierFromServer(value);
                    NotifyRecorderSettingChanged(AcquireIdentifierFromServerKey);
                }
            }
        }

        public IDSTServer DefaultDataServer
        {
            get => this.defaultDataServer;
            set
            {
                // Compared by reference; assigning null clears the field without raising a setting
                // change.
                if (this.defaultDataServer != value)
                {
                    this.defaultDataServer = value;
                    if (value != null)
                    {
                        NotifyRecorderSettingChanged("DefaultDataServer");
                    }
                }
            }
        }

        private DSTRecorderAdapter Recorder => RecorderAdapter as DSTRecorderAdapter;

        public IDSTServer SelectedDataServer
        {
            get => this.selectedDataServer;
            set
            {
                // Compared by ServerName, so assigning another instance with the same name keeps
                // the old instance. Clearing to null stores null but neither tells the adapter nor
                // notifies.
                if (this.selectedDataServer?.ServerName != value?.ServerName)
                {
                    this.selectedDataServer = value;

                    if (this.selectedDataServer != null)
                    {
                        this.Recorder.SetDataServer(this.selectedDataServer.ServerName);
                        NotifyRecorderSettingChanged(SelectedDataServerKey);
                    }
                }
            }
        }

        public IReadOnlyList<string> ServerList
        {
            get
            {
                // Before initialisation a new empty list is returned instead of querying the
                // native recorder.
                if (!IsInitialised)
                {
                    return new List<string>();
                }

                return this.Recorder.GetServerList();
            }
        }

        public bool ServersRefreshing { get; private set; }

        public void RefreshServerList(bool onInitialise = false)
        {
            // A call made while a refresh is running is dropped rather than queued.
            if (!ServersRefreshing)
            {
                RefreshingServers?.Invoke(this, EventArgs.Empty);

                ServersRefreshing = true;
                Action action = () =>
                {
                    try
                    {
                        this.Recorder.RefreshServerList();

                        // Raised only when the native refresh succeeds; on failure the error is
                        // logged and not rethrown, so subscribers see RefreshingServers without a
                        // matching ServersRefreshed.
                        ServersRefreshed?.Invoke(this, EventArgs.Empty);
                    }
                    catch (Exception e)
                    {
                        this.dstRecorderLogger.Error("Error occurred RefreshServerList.", e);
                    }
                    finally
                    {
                        // Cleared even when the native refresh throws, so later refreshes still run.
                        ServersRefreshing = false;
                    }
                };

                if (onInitialise)
                {
                    // Executing synchronously so that we can update the ServerList as normal.
                    action();
                }
                else
                {
                    // Returns at once; the refresh and its events then run on a task pool thread,
                    // not the dispatcher.
                    this.dispatcherSchedulerProvider.TaskPool.Schedule(action);
                }
            }
        }

        public override IDictionary<string, string> GetSettings()
        {
            // No selection is saved as an empty string, and booleans as "True" or "False", which
            // bool.Parse in SetSettings accepts.
            return new Dictionary<string, string>
            {
                { SelectedDataServerKey, SelectedDataServer == null ? string.Empty : SelectedDataServer.ServerName },
                { "AutoRecordEnabled", AutoRecordEnabled.ToString() },
                { AcquireIdentifierFromServerKey, AcquireIdentifierFromServer.ToString() },
                { "SessionDetails", SessionDetails.SessionDetailHelper.GetSessionDetailSettingString(this.Recorder.GetSessionDetails()) },
                { "SessionDetailsSource", this.Recorder.GetCurrentSessionDetailsSource().ToString() },
                { "DeleteSessionOnClose", this.DeleteRecordedSessionOnClose.ToString() },
                { "AutoExportSessionsEnabled", this.AutoExportSessionsEnabled.ToString() }
            };
        }

        /// <summary>
        /// Because the refresh is called with onInitialise true inside this scheduled action,
        /// base.Initialise only starts after the server list has been fetched or the fetch has
        /// failed.
        /// </summary>
        public override void Initialise()
        {
            // Run this on the background thread to stop it from freezing Atlas while attempting to refresh the list of servers.
            this.dispatcherSchedulerProvider.TaskPool.Schedule(() =>
            {
                // Refresh the list of available servers.
                this.RefreshServerList(true);

                // Initialise the base recorder.
                base.Initialise();
            });
        }

        public override void SetSettings(IDictionary<string, string> recorderSettings)
        {
            // Base settings are applied first, then the keys this recorder adds.
            base.SetSettings(recorderSettings);

            if (recorderSettings.TryGetValue(SelectedDataServerKey, out string selectedServerName))
            {
                // The saved name becomes both the default and the selection as a new online
                // server; an empty saved name, as GetSettings writes for no selection, still
                // creates a server whose name is an empty string.
                DefaultDataServer = new DSTServer(selectedServerName);
                SelectedDataServer = DefaultDataServer;
            }

            if (recorderSettings.TryGetValue("AutoRecordEnabled", out string autoRecordEnabled))
            {
                // bool.Parse throws on a malformed value, leaving the remaining keys unapplied,
                // unlike DeleteSessionOnClose below, which uses TryParse.
                AutoRecordEnabled = bool.Parse(autoRecordEnabled);
            }

            if (recorderSettings.ContainsKey(AcquireIdentifierFromServerKey))
            {
                AcquireIdentifierFromServer = bool.Parse(recorderSettings[AcquireIdentifierFromServerKey]);
            }

            if (recorderSettings.ContainsKey("RecorderColor"))
            {
                RecorderColor = new AtlasColor(recorderSettings["RecorderColor"]);
            }

            if (recorderSettings.ContainsKey("SessionDetailsSource"))
            {
                var sessionDetailsSourceString = recorderSettings["SessionDetailsSource"];
                // Enum.Parse throws on a name that is not a SessionDetailsSource member.
                Recorder.UpdateSessionDetailsSource((SessionDetailsSource)Enum.Parse(typeof(SessionDetailsSource), sessionDetailsSourceString));
            }

            // Checked after the source update above, so the saved source decides whether the saved
            // session details are applied at all.
            if (this.Recorder.GetCurrentSessionDetailsSource() == SessionDetailsSource.VSC)
            {
                if (recorderSettings.ContainsKey("SessionDetails"))
                {
                    var setXpSessionDetails = recorderSettings["SessionDetails"];

                    var sessionDetails = SessionDetails.SessionDetailHelper.GetSessionDetailsFromString(setXpSessionDetails);

                    foreach (var sessionDetail in sessionDetails)
                    {
                        this.Recorder.SetSessionDetail(sessionDetail.DetailName, sessionDetail.DetailValue);
                    }
                }
            }

            if (recorderSettings.ContainsKey("PromoteToPrimary"))
            {
                this.PromoteToPrimary = bool.Parse(recorderSettings["PromoteToPrimary"]);
            }

            if (recorderSettings.ContainsKey("DeleteSessionOnClose"))
            {
                // A malformed value leaves the current setting unchanged instead of throwing.
                if (bool.TryParse(recorderSettings["DeleteSessionOnClose"], out var deleteRecordedSessionOnClose))
                {
                    this.DeleteRecordedSessionOnClose = deleteRecordedSessionOnClose;
                }
            }
        }

        public override bool ValidateConfiguration()
        {
            // Valid only with a selected server that is not marked offline and a non-empty string
            // from GetSQLRaceConnectionString.
            return SelectedDataServer != null && !SelectedDataServer.IsOffline && !string.IsNullOrEmpty(GetSQLRaceConnectionString());
        }

        protected override void OnRecorderStateChanged(object sender, RecordStateChangeEventArgs eventArgs)
        {
            try
            {
                // The previous state is captured before overwriting so the change notification can
                // report both.
                var oldRecorderState = this.RecorderState;
                this.RecorderState = eventArgs.State;

                this.dstRecorderLogger.Trace("DST Recorder '{0}' state changed:{1}", Name, RecorderState);

                if (this.IsRecording)
                {
                    SubscribeToLiveSessionUpdateEvent();

                    if (this.RecorderState == RecorderState.Recording && SelectedDataServer != null && SelectedDataServer.IsOffline)
                    {
                        // A server marked offline because it was missing from the list is shown
                        // online again once recording actually starts.
                        SelectedDataServer.IsOffline = false;
                    }
                }

                NotifyRecorderStateChanged(oldRecorderState, RecorderState);
                NotifyRecorderStatusChanged(RecorderState.GetRecorderDataSourceState());
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed so the handler never throws back into the
                // recorder's event source.
                this.dstRecorderLogger.Error("Error occurred OnRecorderStateChanged.", e);
            }
        }
    }
}
