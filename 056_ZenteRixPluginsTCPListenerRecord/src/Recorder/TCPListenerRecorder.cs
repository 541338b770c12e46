/*
 * Records data from one TCP client into a session. Enabling auto-record starts a TCPListenerServer
 * on the configured address and port, and that server calls back into this class as its message
 * handler. When a client connects, a session is created through ProcessData and the state moves to
 * Recording. The first valid config message after that loads a JSON configuration, writes it to
 * the database and starts a background task that feeds data into channels. Data and lap messages
 * go straight to ProcessData. A disconnect cancels that task, closes the session, returns the
 * state to Idle and clears the loaded configuration for the next client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Common;
using ZenteRix.Plugins.Recorders.Common.Configuration;
using ZenteRix.Plugins.Recorders.Common.Configuration.File;
using ZenteRix.Plugins.TCPListenerRecorder;
using ZenteRix.Plugins.TCPListenerRecorder.Interfaces;
using ZenteRix.Plugins.TCPListenerRecorder.Messages;
using ZenteRix.Platform.Presentation.Wpf.Properties;

namespace ZenteRix.Plugins.TCPListenerRecorder.Recorder
{
    internal sealed class TCPListenerRecorder : RecorderBase, ITCPListenerRecorder, IMessageHandler
    {
        internal static readonly Guid UniqueId = new Guid("AC2656E6-6A28-4147-9E08-611B8B5F1800");

        /// <summary>
        /// This list is passed to ConfigurationProcess and to the data-processing task. It is
        /// cleared on disconnect so the next configuration starts from an empty list.
        /// </summary>
        private readonly IList<ChannelDataInfo> channelDataDetails;
        private readonly ConfigurationParser configurationParser;
        private readonly IConfigurationService configurationService;
        private readonly ILogger logger;
        private readonly ProcessData processData;
        private readonly IRecorderConfigurationService recorderConfigurationService;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly ISystemEnvironmentInfoProvider systemEnvironmentInfoProvider;

        private bool autoRecordEnabled;
        /// <summary>
        /// A new source is created each time a configuration is applied. On disconnect it is
        /// cancelled and set to null, so it is non-null only while a data task may be running.
        /// </summary>
        private CancellationTokenSource dataProcessingCancellationTokenSource;
        private string ipAddress;
        private TCPListenerServer listenerServer;
        /// <summary>
        /// Filled from SessionIdentifierText when a client connects, then handed to
        /// ConfigurationProcess when the configuration arrives.
        /// </summary>
        private IList<string> parameterIdsInSessionIdentifier;
        private int port;
        /// <summary>
        /// Makes repeated start or stop requests no-ops that return true.
        /// </summary>
        private bool serverRunning;
        /// <summary>
        /// A non-null value means a configuration has been accepted for the current client.
        /// ProcessConfigMessage ignores further config messages until a disconnect resets this to
        /// null.
        /// </summary>
        private SessionConfiguration sessionConfiguration;

        /// <summary>
        /// Takes the scheduler and recorder configuration service from the base dependencies, and
        /// creates its own parser and ProcessData instance.
        /// </summary>
        public TCPListenerRecorder(
            ILogger logger,
            IRecorderBaseDependencies recorderBaseDependencies,
            ISystemEnvironmentInfoProvider systemEnvironmentInfoProvider,
            IConfigurationService configurationService) : base(logger, recorderBaseDependencies)
        {
            this.logger = logger;
            schedulerProvider = recorderBaseDependencies.SchedulerProvider;
            this.systemEnvironmentInfoProvider = systemEnvironmentInfoProvider;
            this.configurationService = configurationService;
            recorderConfigurationService = recorderBaseDependencies.RecorderConfigurationService;
            configurationParser = new ConfigurationParser(logger);
            processData = new ProcessData(logger);
            channelDataDetails = new List<ChannelDataInfo>();
            parameterIdsInSessionIdentifier = new List<string>();
        }

        public override bool AutoRecordAvailable => true;

        /// <summary>
        /// The stored value changes only if starting or stopping the server succeeds. For example,
        /// setting true while IPAddress is empty or Port is 0 leaves it false and raises no
        /// notification.
        /// </summary>
        public override bool AutoRecordEnabled
        {
            get { return autoRecordEnabled; }
            set
            {
                if (autoRecordEnabled != value)
                {
                    if (SetAutoRecordEnabled(value))
                    {
                        autoRecordEnabled = value;
                        NotifyRecorderSettingChanged(nameof(AutoRecordEnabled));
                    }
                }
            }
        }

        public IReadOnlyList<string> AvailableIPAddressList { get; private set; }

        public override bool Enabled { get; set; }

        /// <summary>
        /// The address is not validated here. It is parsed only when the server starts, so changing
        /// it while listening has no effect until auto-record is turned off and on again.
        /// </summary>
        public string IPAddress
        {
            get { return ipAddress; }
            set
            {
                ipAddress = value;
                NotifyRecorderSettingChanged(nameof(IPAddress));
            }
        }

        /// <summary>
        /// NotInitialised, the state while no server is running, also counts as idle.
        /// </summary>
        public override bool IsIdle => (RecorderState == RecorderState.Idle) || (RecorderState == RecorderState.NotInitialised);

        /// <summary>
        /// RecordStopInProgress also counts as recording.
        /// </summary>
        public override bool IsRecording => (RecorderState == RecorderState.Recording) || (RecorderState == RecorderState.RecordStopInProgress);

        public override bool ManualRecordAvailable => false;

        public int Port
        {
            get { return port; }
            set
            {
                port = value;
                NotifyRecorderSettingChanged(nameof(Port));
            }
        }

        public override string SessionIdentifierText { get; set; }

        public override SELNEVO.Core.SessionKey SessionKey => processData.SessionKey;

        /// <summary>
        /// Only the first config message that loads successfully while recording takes effect. A
        /// missing file is logged as an error. A file that fails to parse leaves
        /// sessionConfiguration null, so a later config message can try again.
        /// </summary>
        public void ProcessConfigMessage(ConfigMessage msg, EndPoint client)
        {
            if (sessionConfiguration != null || !IsRecording)
            {
                return;
            }

            var filePath = GetConfigFilePath(msg.ConfigIdentifier, out var folderPath);
            if (string.IsNullOrEmpty(filePath))
            {
                logger.Error("Unable to find the {0} in config folders {1}", msg.ConfigIdentifier, folderPath);
                return;
            }

            sessionConfiguration = configurationParser.LoadConfiguration(filePath);

            if (sessionConfiguration == null)
            {
                logger.Information("TCP listener recorder - received invalid config message ({0}) from {1}", msg.ConfigIdentifier, client);

                return;
            }

            ProcessConfig();
        }

        /// <summary>
        /// The payload is handed to ProcessData whether or not a configuration has been loaded. The
        /// client endpoint is not used.
        /// </summary>
        public void ProcessDataMessage(DataMessage msg, EndPoint client)
        {
            processData.AddDataMessage(msg.DataArray);
        }

        public void ProcessLapMessage(LapMessage msg, EndPoint client)
        {
            processData.AddLap(msg.StartTime, msg.Number, msg.TriggerSource, msg.Name, msg.CountForFastestLap);
        }

        /// <summary>
        /// Booleans and the port are written with ToString, so the TryParse calls in SetSettings
        /// can read them back under the same keys.
        /// </summary>
        public override IDictionary<string, string> GetSettings()
        {
            return new Dictionary<string, string>
            {
                { nameof(IPAddress), IPAddress },
                { nameof(Port), Port.ToString() },
                { nameof(AutoRecordEnabled), AutoRecordEnabled.ToString() },
                { "DeleteSessionOnClose", DeleteRecordedSessionOnClose.ToString() },
                { nameof(AutoExportSessionsEnabled), AutoExportSessionsEnabled.ToString() }
            };
        }

        /// <summary>
        /// Runs on the task pool. IsInitialised is set only after the address list has been fetched
        /// and the default identifier format has been applied.
        /// </summary>
        public override void Initialise()
        {
            Scheduler.Schedule(
                schedulerProvider.TaskPool,
                () =>
                {
                    RefreshAvailableIPAddressList();
                    SessionIdentifierText = PresentationResources.DefaultSessionIdentifierFormat;
                    IsInitialised = true;
                });
        }

        /// <summary>
        /// Address and port are restored before AutoRecordEnabled. This ordering means the server
        /// start triggered by a restored true value sees the saved endpoint. Values that fail to
        /// parse are skipped, and the current value is kept.
        /// </summary>
        public override void SetSettings(IDictionary<string, string> recorderSettings)
        {
            base.SetSettings(recorderSettings);

            if (recorderSettings.ContainsKey(nameof(IPAddress)))
            {
                IPAddress = recorderSettings[nameof(IPAddress)];
            }

            if (recorderSettings.ContainsKey(nameof(Port)) && int.TryParse(recorderSettings[nameof(Port)], out var portNumber))
            {
                Port = portNumber;
            }

            if (recorderSettings.ContainsKey(nameof(AutoRecordEnabled)) && bool.TryParse(recorderSettings[nameof(AutoRecordEnabled)], out var autoRecordEnabledSetting))
            {
                AutoRecordEnabled = autoRecordEnabledSetting;
            }

            if (recorderSettings.ContainsKey("DeleteSessionOnClose") && bool.TryParse(recorderSettings["DeleteSessionOnClose"], out var deleteSessionOnClose))
            {
                DeleteRecordedSessionOnClose = deleteSessionOnClose;
            }
        }

        /// <summary>
        /// Registers the database settings and the delete-on-close flag under this recorder
        /// instance's identifier.
        /// </summary>
        public override void SetSQLRaceConnectionString()
        {
            recorderConfigurationService.AddConfiguration(InstanceIdentifier, DbEngine, DataSource, GetConnectionIdentifierForRecorders(), GetSQLRaceConnectionString(), DeleteRecordedSessionOnClose);
        }

        public override bool ValidateConfiguration()
        {
            return true;
        }

        /// <summary>
        /// ProcessData stops recording first, then the listener server is shut down, which sets the
        /// state to NotInitialised, and then the base stop runs.
        /// </summary>
        protected override void ForceStopRecorder()
        {
            processData.IsRecording = false;
            SetAutoRecordEnabled(false);
            StopRecording();
        }

        protected override bool IsBusy()
        {
            return IsRecording || RecorderState == RecorderState.Idle;
        }

        protected override bool IsRecordStopInProgress()
        {
            return false;
        }

        /// <summary>
        /// The trimmed identifier gets ".json" appended, so " car1 " becomes "car1.json". Names
        /// with invalid file-name characters, or with a path part that Path.GetFileName would
        /// strip, return empty. The folder list comes from the configuration service and is
        /// searched for the file. Any exception, including a null identifier failing at Trim, is
        /// logged, and empty strings are returned for both the path and folderPath.
        /// </summary>
        private string GetConfigFilePath(string configId, out string folderPath)
        {
            try
            {
                var configFileName = configId.Trim() + ".json";

                configurationService.TryGetStringValue(Api.Properties.Resources.SettingsSubCategoryRecorders, Api.Properties.Resources.SettingFolders,
                    PresentationResources.ConfigurationFolders, out folderPath);

                if (configFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                    !string.Equals(Path.GetFileName(configFileName), configFileName, StringComparison.Ordinal))
                {
                    return string.Empty;
                }

                var configFolderPath = GenericApis.SearchFileInFolders(folderPath, configFileName);

                if (string.IsNullOrEmpty(configFolderPath))
                {
                    return string.Empty;
                }

                return Path.Combine(configFolderPath, configFileName);
            }
            catch (Exception ex)
            {
                logger.Error("Unable to find the " + configId + " in config folders " + ex.Message);
            }

            folderPath = string.Empty;
            return string.Empty;
        }

        /// <summary>
        /// Raised by the server's accept loop. It is ignored while already recording. If there is
        /// no connection string, no session is created and the state stays Idle, so config messages
        /// from that client are ignored.
        /// </summary>
        private void HandleClientConnected(object sender, EventArgs e)
        {
            if (IsRecording)
            {
                return;
            }

            var sqlRaceConnectionString = GetSQLRaceConnectionString();
            if (string.IsNullOrEmpty(sqlRaceConnectionString))
            {
                return;
            }

            processData.CreateSession(sqlRaceConnectionString, SessionIdentifierText);
            parameterIdsInSessionIdentifier = FormatSessionIdentifier.ExtractParameterListFromSessionIdentifier(SessionIdentifierText);
            // Entering Recording is what lets ProcessConfigMessage accept a configuration.
            OnRecorderStateChanged(RecorderState.Recording);
        }

        /// <summary>
        /// The data task is cancelled before ProcessData is closed. sessionConfiguration is reset
        /// so the next client's first config message is accepted.
        /// </summary>
        private void HandleClientDisconnected(object sender, EventArgs e)
        {
            logger.Error("Client disconnected {0}.", sender);

            if (dataProcessingCancellationTokenSource != null)
            {
                dataProcessingCancellationTokenSource.Cancel();
                dataProcessingCancellationTokenSource = null;
            }

            processData.Close();
            OnRecorderStateChanged(RecorderState.Idle);
            sessionConfiguration = null;
            channelDataDetails.Clear();
        }

        /// <summary>
        /// The previous state is captured for the change notification. Live session updates are
        /// subscribed whenever the new state counts as recording.
        /// </summary>
        private void OnRecorderStateChanged(RecorderState state)
        {
            var oldState = RecorderState;
            RecorderState = state;

            logger.Trace("TCP listener Recorder '{0}' state changed:{1}", Name, state);

            if (IsRecording)
            {
                SubscribeToLiveSessionUpdateEvent();
            }
            NotifyRecorderStateChanged(oldState, RecorderState);
            NotifyRecorderStatusChanged(RecorderState.GetRecorderDataSourceState());
        }

        /// <summary>
        /// Three extra diagnostic channels are added alongside the configured ones. The config set
        /// is named identifier_version, for example "Car_3" for identifier "Car" and version 3. The
        /// configuration is written to the database before ProcessData switches to that set and
        /// starts recording, and the channel feed task starts last. Any failure force-stops the
        /// recorder and removes the session.
        /// </summary>
        private void ProcessConfig()
        {
            var extraChannels = new[]
            {
                new ChannelDefinition("SR_PendingPackets", "PendingPackets", "Pending packets in queue", DataType.Int),
                new ChannelDefinition("SR_PeriodicTimestampErrorCount", "PeriodicTimestampErrorCount", "Periodic Timestamp Error Count", DataType.Int),
                new ChannelDefinition("SR_Timestamp", "Timestamp", "Timestamp of received data", DataType.LLong)
            };

            var configSetName = sessionConfiguration.Configuration.Identifier + "_" + sessionConfiguration.Configuration.Version;

            try
            {
                var configurationProcess = new ConfigurationProcess(GetSQLRaceConnectionString(), configSetName, channelDataDetails, parameterIdsInSessionIdentifier);
                configurationProcess.AddConfigurationIntoDatabase(sessionConfiguration, extraChannels);

                processData.UseConfigSet(configSetName);
                processData.IsRecording = true;
                processData.ChannelToParamIdForSessionIdentifier = configurationProcess.ChannelToParamIdForSessionIdentifier;

                dataProcessingCancellationTokenSource = new CancellationTokenSource();
                // The same token is given to Task.Run and to the work itself, so cancellation
                // stops both a task that has not started and a running loop.
                Task.Run(() => processData.AddDataToChannels(channelDataDetails, dataProcessingCancellationTokenSource.Token), dataProcessingCancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                logger.Error("Failed to process configuration file {0}. Please check the configuration file and restart the recorder. Error: {1}", configSetName, ex.Message);
                ForceStopRecorder();
                processData.RemoveSession();
            }
        }

        /// <summary>
        /// Only checks that both values are present. The address format is checked later, in
        /// StartRecorderServer.
        /// </summary>
        private bool RecorderConfigured()
        {
            return !string.IsNullOrEmpty(IPAddress) && Port != 0;
        }

        private void RefreshAvailableIPAddressList()
        {
            AvailableIPAddressList = systemEnvironmentInfoProvider.GetAllIpAddresses();
        }

        /// <summary>
        /// Returning false when the recorder is not configured makes the AutoRecordEnabled setter
        /// keep its old value.
        /// </summary>
        private bool SetAutoRecordEnabled(bool value)
        {
            if (!RecorderConfigured())
            {
                return false;
            }

            if (!value)
            {
                // Close server listener.
                return StopRecorderServer();
            }

            // Start server listener.
            return StartRecorderServer();
        }

        /// <summary>
        /// Starting is idempotent. An unparsable address or a failing server constructor returns
        /// false; for example, the listener's Start throws when the port is already in use. The
        /// server is listening once constructed, and the state becomes Idle.
        /// </summary>
        private bool StartRecorderServer()
        {
            if (serverRunning)
            {
                return true;
            }

            if (!System.Net.IPAddress.TryParse(IPAddress, out var address))
            {
                logger.Error("Failed to create start recorder server, the IP address is invalid: {0}", IPAddress);
                return false;
            }

            try
            {
                listenerServer = new TCPListenerServer(new ServerProtocol(), this, address, Port, logger, SignalBus);
            }
            catch (Exception e)
            {
                logger.Error("Failed to create start recorder server, exception creating TCP listener server", e);
                return false;
            }

            OnRecorderStateChanged(RecorderState.Idle);
            listenerServer.NewClientConnected += HandleClientConnected;
            listenerServer.ClientDisconnected += HandleClientDisconnected;
            serverRunning = true;

            return true;
        }

        /// <summary>
        /// Disposing the server raises ClientDisconnected if a client is attached, so the session
        /// is closed before the handlers are detached. The state then becomes NotInitialised.
        /// </summary>
        private bool StopRecorderServer()
        {
            if (!serverRunning)
            {
                return true;
            }

            listenerServer.Dispose();
            listenerServer.NewClientConnected -= HandleClientConnected;
            listenerServer.ClientDisconnected -= HandleClientDisconnected;

            listenerServer = null;
            serverRunning = false;

            OnRecorderStateChanged(RecorderState.NotInitialised);
            return true;
        }
    }
}
