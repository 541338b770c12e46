/*
 * Records a queue of heartbeat, telemetry and lap-marker messages into a recorder session. Each
 * named value goes to a channel, and laps are cut from line-crossing markers. CreateSession must
 * run first to set the queue, connection and session identifier. CreateConfiguration then builds
 * the name-to-channel map and starts ProcessQueue on a new thread, which drains the queue under
 * processingLock and raises SessionTimeout when messages stop. CloseSession sets the closing flag
 * under that same lock, drains what is left on the calling thread and ends the session, while
 * values with no channel yet are batched into new channels after the processing timeout.
 */
namespace ZenteRix.Plugins.TelraVex.Recorder
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Reactive.Concurrency;
    using ZenteRix.Api.Extensions;
    using ZenteRix.Plugins.TelraVex.Configuration;
    using ZenteRix.Plugins.TelraVex.Interfaces;
    using ZenteRix.Plugins.TelraVex.Json;
    using ZenteRix.Plugins.TelraVex.Properties;
    using ZenteRix.Plugins.TelraVex.Types;
    using ZenteRix.Plugins.Recorders.Common;

    using ConfigurationCommon = ZenteRix.Plugins.Recorders.Common.Configuration;
    using ZenteRix.Api;
    using ZenteRix.Api.Configuration;
    using ZenteRix.Api.Core.Diagnostics;
    using SELNEVO.Core;

    /// <summary>
    /// State is shared by the worker thread and the caller of CloseSession, and CreateSession
    /// rebuilds the recorder session and channel map, so one instance can record more than one
    /// session in turn.
    /// </summary>
    internal class ElbetiaSession : IElbetiaSession
    {
        #region Data members

        /// <summary>
        /// Static, so it is one lock across all instances, guarding additions to newParameters and
        /// the batch flush in AddData.
        /// </summary>
        private static readonly object NewParametersLock = new object();

        /// <summary>
        /// Held around each dequeue-and-process step in ProcessQueue and around setting
        /// isSessionClosing, so CloseSession waits for the message in progress before it drains the
        /// queue itself.
        /// </summary>
        private readonly object processingLock = new object();
        
        private readonly ILogger logger;

        private readonly ISchedulerProvider schedulerProvider;

        private readonly IConfigurationService configurationService;

        /// <summary>
        /// Post-incremented on every AddLap and never reset after construction, so lap ids keep
        /// counting up across sessions recorded by the same instance.
        /// </summary>
        private short lapId;

        /// <summary>
        /// Next free channel id: CreateConfiguration starts it at 1 and AddChannelInfo raises it
        /// past every registered channel, e.g. channels 1 to 5 leave it at 6.
        /// </summary>
        private uint channelId;
        /// <summary>
        /// Set by the first telemetric message or the first lap marker; until then heartbeats and
        /// queue-size diagnostics are not recorded.
        /// </summary>
        private bool dataStarted;
        /// <summary>
        /// True during the window after the first telemetric message in which lap markers are
        /// dropped; startupTime marks when that window began.
        /// </summary>
        private bool startupPeriod;
        /// <summary>
        /// Set when a start/finish crossing opens a numbered lap, so that the next lap marker can
        /// finalise that lap.
        /// </summary>
        private bool updateLastLap;
        private DateTime startupTime;
        private bool isSessionClosing;
        /// <summary>
        /// Time the worker last processed a message; DateTime.MinValue turns the message timeout
        /// check off.
        /// </summary>
        private DateTime timeoutCheck;
        /// <summary>
        /// In seconds; used both for the lap-marker startup window and for the delay before unknown
        /// parameters are turned into channels.
        /// </summary>
        private int processingTimeout;

        private string connectionString;

        /// <summary>
        /// Gap without processed messages after which SessionTimeout is raised, read from the
        /// session close timeout setting in seconds.
        /// </summary>
        private TimeSpan timeoutInterval;

        /// <summary>
        /// May hold $...$ placeholders that are filled from the series and run type of the first
        /// data, then resolved by the recorder session.
        /// </summary>
        private string sessionIdentifier;

        /// <summary>
        /// Names seen in data that have no channel yet; null after a flush until the next unknown
        /// name appears.
        /// </summary>
        private IList<string> newParameters;

        private string connectionInformation;

        private ConfigurationCommon.RecorderSession recorderSession;

        /// <summary>
        /// Nanosecond time when the pending batch clock started; 0 means no clock is running.
        /// </summary>
        private long newParametersFoundTimestamp;

        /// <summary>
        /// Trigger source passed with every lap added by this class.
        /// </summary>
        private const byte TriggerSourceStart = 0;

        /// <summary>
        /// Flag value treated as the state before green: under it, only start/finish crossings add
        /// a warm-up lap and no other lap is cut.
        /// </summary>
        private const int FlagStateReset = 8;

        /// <summary>
        /// Maps parameter names, with spaces already replaced by underscores, to their channel;
        /// filled from configuration and from flushed batches.
        /// </summary>
        private IDictionary<string, ChannelInfo> channelInfo;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ElbetiaSession"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="schedulerProvider">The scheduler provider.</param>
        /// <param name="configurationService">The configuration service.</param>
        public ElbetiaSession(ILogger logger, ISchedulerProvider schedulerProvider, IConfigurationService configurationService)
        {
            this.lapId = 0;

            this.logger = logger;
            this.dataStarted = false;
            this.IsRecording = false;
            this.updateLastLap = false;
            this.startupPeriod = false;
            this.startupTime = DateTime.MinValue;
            this.newParametersFoundTimestamp = 0;
            this.ConfigurationProcessed = false;
            this.timeoutCheck = DateTime.MinValue;
            this.schedulerProvider = schedulerProvider;
            this.recorderSession = new ConfigurationCommon.RecorderSession();
            this.configurationService = configurationService;
            // Both timeouts are read here and again in CreateSession, so each new session picks up
            // the current settings.
            this.ReadTimeoutInterval();
            this.ReadProcessingTimeout();
        }

        #region Public properties and events

        /// <summary>
        /// Gets or sets a value indicating whether this instance is recording.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is recording; otherwise, <c>false</c>.
        /// </value>
        public bool IsRecording { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [configuration processed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [configuration processed]; otherwise, <c>false</c>.
        /// </value>
        public bool ConfigurationProcessed { get; set; }

        /// <summary>
        /// Needs CreateSession to have set the identifier first; after CloseSession the identifier
        /// is empty, which contains no '$', so this returns false.
        /// </summary>
        private bool IsSessionIdentifierUpdateRequired
        {
            get
            {
                return this.sessionIdentifier.Contains('$');
            }
        }

        /// <summary>
        /// Gets or sets the session key.
        /// </summary>
        /// <value>The session key.</value>
        public SessionKey SessionKey { get; set; }
        
        /// <summary>
        /// Gets or sets the queue.
        /// </summary>
        /// <value>The queue.</value>
        public RecorderQueue RecorderQueue { get; set; }

        /// <summary>
        /// Occurs when [session timeout].
        /// </summary>
        public event EventHandler<EventArgs> SessionTimeout;
        #endregion

        #region Public Methods
        /// <summary>
        /// Handle creating session
        /// </summary>
        /// <param name="queue">Message queue for this session</param>
        /// <param name="connection">Database connection string</param>
        /// <param name="sessionIdFormat">Format of the session identifier</param>
        public void CreateSession(RecorderQueue queue, string connection, string sessionIdFormat)
        {
            this.RecorderQueue = queue;
            this.connectionString = connection;
            this.recorderSession = new ConfigurationCommon.RecorderSession();
            this.channelInfo = new Dictionary<string, ChannelInfo>();
            this.ReadTimeoutInterval();
            this.ReadProcessingTimeout();

            // set session identifier
            string formatString = string.IsNullOrEmpty(sessionIdFormat) ? "<Untitled>" : sessionIdFormat;
            // Placeholders left in the format stay in the identifier until UpdateTypeIdentifiers
            // replaces them when data starts.
            this.sessionIdentifier = FormatSessionIdentifier.FormatDateInSessionIdentifier(formatString);

            // get the session key
            this.SessionKey = this.RecorderQueue.SessionKey;

            // create the session
            this.recorderSession.CreateSession(connection, this.SessionKey, this.sessionIdentifier, DateTime.Now, "Session");

            // remember connection information for possible removal upon configuration error
            this.connectionInformation = connection;

            // Both values are loop conditions in ProcessQueue, which CreateConfiguration starts
            // later, so they must be set before that call.
            this.isSessionClosing = false;
            this.IsRecording = true;
        }
        
        /// <summary>
        /// Close the session
        /// </summary>
        public void CloseSession()
        {
            // cancel timeout
            this.timeoutCheck = DateTime.MinValue;

            // if already closing, we don't need to run this logic multiple times
            if (this.isSessionClosing)
            {
                // timeoutCheck is cleared above even on this path, so a repeated call, for
                // instance from another timeout, stops further SessionTimeout events.
                return;
            }

            // Taking the lock waits out any message the worker is processing; the worker then sees
            // the flag inside the lock and stops dequeuing, so the drain below runs alone.
            lock (this.processingLock)
            {
                this.isSessionClosing = true;
            }

            // With an empty identifier no placeholder remains, so the drained messages below
            // cannot rewrite the stored session identifier.
            this.sessionIdentifier = string.Empty;

            // complete rest of queue
            IMessageBase message;
            // Messages still queued are processed here on the caller's thread, so data that
            // arrived before the close is recorded; null entries are skipped.
            while (!this.RecorderQueue.Queue.IsEmpty)
            {
                if (this.RecorderQueue.Queue.TryDequeue(out message) && message != null)
                {
                    this.ProcessData(message);
                }
            }

            // End current lap and close session
            this.recorderSession?.EndDataAndCloseSession();

            // Flags return to their initial state so the next CreateSession and first message
            // start a fresh data and startup cycle.
            this.dataStarted = false;
            this.IsRecording = false;
            this.startupPeriod = false;
            this.updateLastLap = false;

            // Cleared after ending the session; the null-conditional calls elsewhere tolerate
            // this, and CreateSession creates a new recorder session.
            this.recorderSession = null;
            this.ConfigurationProcessed = false;
            this.startupTime = DateTime.MinValue;
            this.newParametersFoundTimestamp = 0;
            this.timeoutCheck = DateTime.MinValue;
        }

        /// <summary>
        /// Removes the session.
        /// </summary>
        public void RemoveSession()
        {
            // Uses the connection saved by CreateSession; the warning is logged only when the
            // recorder reports that it removed the session.
            if (this.recorderSession.RemoveSession(this.SessionKey, this.connectionInformation))
            {
                this.logger.Warning("Session {0} is removed from database {1} due to exception in config processing.", this.SessionKey, this.connectionInformation);
            }
        }

        /// <summary>
        /// Creates the configuration.
        /// </summary>
        public void CreateConfiguration()
        {
            // assign the first channelId
            this.channelId = 1;

            // The base configuration starts at channel 1, and AddChannelInfo then raises
            // channelId, so the additional configuration below is given the next free id.
            var baseConfiguration = new BaseConfiguration( this.logger, this.recorderSession, this.channelId, this.connectionString);
            if (baseConfiguration.CreateConfiguration())
            {
                this.AddChannelInfo(baseConfiguration.ChannelInfo);
                // Set when either configuration succeeds, so one failing part still leaves the
                // flag true if the other worked.
                this.ConfigurationProcessed = true;
            }

            var additionalConfiguration = new AdditionalConfiguration(this.logger, this.recorderSession, this.channelId, this.connectionString);
            if (additionalConfiguration.CreateSessionConfiguration())
            {
                this.AddChannelInfo(additionalConfiguration.ChannelInfo);
                this.ConfigurationProcessed = true;
            }

            // Starting the batch clock now means the first unknown name found after
            // processingTimeout seconds is flushed straight away by AddData.
            this.newParameters = new List<string>();
            this.newParametersFoundTimestamp = DateTime.Now.ToNanoseconds();

            // The worker reads RecorderQueue, so this must follow CreateSession.
            Scheduler.Schedule(this.schedulerProvider.NewThread, this.ProcessQueue);
        }


        #endregion

        /// <summary>
        /// Manage Queue
        /// </summary>
        private void ProcessQueue()
        {
            // Only OperationCanceledException is caught and logged; any other exception propagates
            // out of the scheduled action.
            try
            {
                // Each pass drains the queue and then checks the timeout; the loop ends once
                // CloseSession sets the closing flag or IsRecording turns false.
                while (this.IsRecording && !this.isSessionClosing)
                {
                    // process data
                    while (!this.isSessionClosing && this.RecorderQueue.Queue?.IsEmpty == false)
                    {
                        IMessageBase message;
                        // The lock is taken per message, not for the whole drain, so CloseSession
                        // can take it between two messages.
                        lock (this.processingLock)
                        {
                            // Re-checked inside the lock because CloseSession may have set the
                            // flag while this thread waited for it.
                            if (this.isSessionClosing)
                            {
                                break;
                            }

                            if (this.RecorderQueue.Queue.TryDequeue(out message) && message != null)
                            {
                                this.ProcessData(message);
                                // Updated only when a message is processed, so it stays at
                                // DateTime.MinValue and no timeout fires before the first message.
                                this.timeoutCheck = DateTime.Now;
                            }
                        }
                    }
                    
                    // if we don't receive any messages in a given interval, end the session
                    if (this.timeoutCheck != DateTime.MinValue && DateTime.Now - this.timeoutCheck > this.timeoutInterval)
                    {
                        // This check repeats on every pass until CloseSession clears timeoutCheck,
                        // so the handler may see more than one event.
                        this.logger.Information($"ELBETIA Message Timeout ({this.timeoutInterval}s): Ending Session");
                        this.SessionTimeout?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                // possibly caught when recorder stop is called, other code handles the cancel operation
                this.logger.Error("ELBETIA Message Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// Handles all Elbetia session data
        /// </summary>
        /// <param name="message">The data payload</param>
        private void ProcessData(IMessageBase message)
        {
            // The cast chosen follows message.Type; other types record nothing here and only reach
            // the diagnostic step below.
            switch (message.Type)
            {
                case MessageType.Heartbeat:
                    this.ProcessHeartbeatMessage((HeartbeatMessage)message);
                    break;
                case MessageType.Telemetric:
                    this.ProcessTelemetricMessage((TelemetricMessage)message);
                    break;
                case MessageType.Linecrossing:
                    this.ProcessLapMarkerMessage((LapMarkerMessage)message);
                    break;
            }

            // Read after the dequeue, so this is the number of messages still waiting behind the
            // current one.
            int queueCount = this.RecorderQueue.Queue.Count;

            // add diagnostic channel data
            if (this.dataStarted)
            {
                // Once data has started, the queue backlog is recorded at the timestamp of each
                // message, whatever its type.
                this.AddDiagnosticChannelData((uint)queueCount, message.Timestamp);
            }
        }

        private void ProcessTelemetricMessage(TelemetricMessage message)
        {
            // LapCount 0 means no lap exists yet, so the first telemetric message opens the out
            // lap and starts the startup window; with no recorder session, the null-conditional
            // result is null and this branch is skipped.
            if (this.recorderSession?.LapCount == 0)
            {
                this.dataStarted = true;
                this.startupPeriod = true;
                this.startupTime = DateTime.Now;

                // start of data, create first lap
                this.logger.Information("ELBETIA Data Start: " + message.Timestamp.ToTimeString(3));
                // The first lap gets lapId 0, and the post-increment leaves 1 for the next lap.
                this.recorderSession.AddLap(message.Timestamp, this.lapId++, TriggerSourceStart, Resources.OutLap, false);

                // update type identifies, series
                this.UpdateTypeIdentifiers((SeriesType)message.SessionInfo.SeriesId, (RunType)message.SessionInfo.RunType);
                // Session info values are recorded once here at data start; after that, heartbeats
                // keep them updated.
                this.AddData(Resources.SeriesId, message.Timestamp, message.SessionInfo.SeriesId);
                this.AddData(Resources.RunType, message.Timestamp, message.SessionInfo.RunType);
                this.AddData(Resources.RaceId, message.Timestamp, message.SessionInfo.RaceId);
                this.AddData(Resources.RunId, message.Timestamp, message.SessionInfo.RunId);
            }

            // The vehicle id is recorded with every telemetric message, before the value itself.
            this.AddData(Resources.VehicleId, message.Timestamp, message.VehicleId);

            switch (message.Value.TelemetricType)
            {
                case TelemetricType.Value:
                    // Spaces become underscores so the name matches the channel key, e.g. "Brake
                    // Temp" is looked up as "Brake_Temp".
                    this.AddData(message.Name.Replace(' ', '_'), message.Timestamp, message.Value.Value);
                    break;
                case TelemetricType.Array:
                    for (int i = 0; i < message.Value.ArrayValue.Count; i++)
                    {
                        // Index 0, 1 and 2 map to x, y and z, and any later index falls back to x,
                        // e.g. four elements give the suffixes _x, _y, _z, _x.
                        string axis = i == 0 ? "x" : i == 1 ? "y" : i == 2 ? "z" : "x";
                        string name = message.Name.Replace(' ', '_') + "_" + axis;
                        this.AddData(name, message.Timestamp, message.Value.ArrayValue[i]);
                    }
                    break;
                case TelemetricType.Meta:
                    this.AddData(Resources.AvailSat, message.Timestamp, message.Value.InfoValue.AvailSat);
                    this.AddData(Resources.FixType, message.Timestamp, message.Value.InfoValue.FixType);
                    this.AddData(Resources.Noise, message.Timestamp, message.Value.InfoValue.Noise);
                    this.AddData(Resources.SeeingSat, message.Timestamp, message.Value.InfoValue.SeeingSat);
                    this.AddData(Resources.Status, message.Timestamp, message.Value.InfoValue.Status);
                    this.AddData(Resources.TrackingSat, message.Timestamp, message.Value.InfoValue.TrackingSat);
                    break;
                case TelemetricType.Vector:
                    this.AddData(Resources.Alt, message.Timestamp, message.Value.VectorValue.Alt);
                    this.AddData(Resources.GPSQuality, message.Timestamp, message.Value.VectorValue.GpsQuality);
                    this.AddData(Resources.Heading, message.Timestamp, message.Value.VectorValue.Heading);
                    this.AddData(Resources.LapFrac, message.Timestamp, message.Value.VectorValue.LapFrac);
                    this.AddData(Resources.Lat, message.Timestamp, message.Value.VectorValue.Lat);
                    this.AddData(Resources.Lon, message.Timestamp, message.Value.VectorValue.Lon);
                    this.AddData(Resources.LatG, message.Timestamp, message.Value.VectorValue.LatG);
                    this.AddData(Resources.LonG, message.Timestamp, message.Value.VectorValue.LonG);
                    this.AddData(Resources.Speed, message.Timestamp, message.Value.VectorValue.Speed);
                    break;
            }

            // Called after every telemetric message, but it only acts while the identifier still
            // holds a '$'.
            this.UpdateIdentifier();
        }

        private void ProcessHeartbeatMessage(HeartbeatMessage message)
        {
            // Heartbeats that arrive before data has started are dropped entirely.
            if (this.dataStarted)
            {
                this.AddData(Resources.SeriesId, message.Timestamp, message.SessionInfo.SeriesId);
                this.AddData(Resources.RunType, message.Timestamp, message.SessionInfo.RunType);
                this.AddData(Resources.RaceId, message.Timestamp, message.SessionInfo.RaceId);
                this.AddData(Resources.RunId, message.Timestamp, message.SessionInfo.RunId);
                
                this.AddData(Resources.Flag, message.Timestamp, message.Value.Flag);
                this.AddData(Resources.LeaderLap, message.Timestamp, message.Value.LeaderLap);
                this.AddData(Resources.ElapsedTime, message.Timestamp, message.Value.ElapsedTime);
                this.AddData(Resources.TotalEntries, message.Timestamp, message.Value.TotalEntries);
                this.AddData(Resources.ActiveEntries, message.Timestamp, message.Value.ActiveEntries);
                this.AddData(Resources.LapsRemaining, message.Timestamp, message.Value.LapsRemaining);
                this.AddData(Resources.TimeRemaining, message.Timestamp, message.Value.TimeRemaining);
            }
        }

        private void ProcessLapMarkerMessage(LapMarkerMessage message)
        {
            // Markers are ignored during the startup window. A marker outside it may start data,
            // records lap values, finalises the previous numbered lap and then, based on flag and
            // loop state, may open a new lap.
            if (message != null)
            {
                // delay processing for a configurable period of time
                if (this.startupPeriod && this.startupTime != DateTime.Now)
                {
                    // Example: with processingTimeout 10, any marker within 10,000,000,000 ns of
                    // the first telemetric message is dropped, lap values included.
                    if ((DateTime.Now.ToNanoseconds() - this.startupTime.ToNanoseconds()) < (this.processingTimeout * 1000000000L))
                    {
                        return; // ignore the message entirely
                    }

                    // After the window has passed, markers are no longer delayed.
                    this.startupPeriod = false;
                    this.startupTime = DateTime.Now;
                }

                // A marker that comes before any telemetry starts data without opening a lap or a
                // startup window.
                if (!this.dataStarted)
                {
                    // start of data 
                    this.dataStarted = true;

                    // update type identifies, series
                    this.UpdateTypeIdentifiers((SeriesType)message.SessionInfo.SeriesId, (RunType)message.SessionInfo.RunType);
                    this.AddData(Resources.SeriesId, message.Timestamp, message.SessionInfo.SeriesId);
                    this.AddData(Resources.RunType, message.Timestamp, message.SessionInfo.RunType);
                    this.AddData(Resources.RaceId, message.Timestamp, message.SessionInfo.RaceId);
                    this.AddData(Resources.RunId, message.Timestamp, message.SessionInfo.RunId);
                }

                this.logger.Information("ELBETIA Lap: " + message.Timestamp.ToTimeString(3));
                this.AddData(Resources.Lap, message.Timestamp, message.Value.Lap);
                this.AddData(Resources.LeaderLap, message.Timestamp, message.Value.LeaderLap);

                // don't update the lapSummary if we've started and exited the pits, but haven't crossed the finish line
                if (this.updateLastLap && !message.Value.Loop.PitInside)
                {
                    // Finalises the lap opened by the previous start/finish crossing, unless this
                    // marker is inside the pit.
                    this.recorderSession.UpdateLap(null, true);
                }

                // Cleared on every processed marker, so only the marker right after a numbered lap
                // can finalise it.
                this.updateLastLap = false;


                // segment lap times
                if (message.Value.Flag == FlagStateReset)
                {
                    // before green flag, don't segment anything - odd lap times will get thrown out in processing
                    // this is a probably a cautionary lap not shown to the driver on the UI
                    if (message.Value.Loop.StartFinish)
                    {
                        // Only start/finish crossings add laps under this flag, and they are
                        // marked as warm-up laps.
                        this.recorderSession.AddLap(message.Timestamp, this.lapId++, TriggerSourceStart, Resources.WarmupLap, false);
                    }
                }
                else
                {
                    // The pit checks come before start/finish, so a crossing that is also pit
                    // entry or pit exit counts as a pit event and opens no numbered lap.
                    if (message.Value.Loop.PitFirst)
                    {
                        // The lap in progress is renamed as an in-lap before the pit-lane lap
                        // starts.
                        this.recorderSession.UpdateLap(Resources.InLap, false);
                        this.recorderSession.AddLap(message.Timestamp, this.lapId++, TriggerSourceStart, Resources.PitLane, false);
                    }
                    else if (message.Value.Loop.PitLast)
                    {
                        this.recorderSession.AddLap(message.Timestamp, this.lapId++, TriggerSourceStart, Resources.OutLap, false);
                    }
                    else if (message.Value.Loop.StartFinish && !message.Value.Loop.PitInside)
                    {
                        // Numbered laps are named from the lap resource text and the lap number,
                        // e.g. lap 12 gives the resource text followed by " 12".
                        this.updateLastLap = true;
                        var lapName = $"{Resources.Lap} {message.Value.Lap}";
                        this.recorderSession.AddLap(message.Timestamp, this.lapId++, TriggerSourceStart, lapName, false);
                    }
                }
            }
        }

        private void AddChannelInfo(IDictionary<string, ChannelInfo> channels)
        {
            // go through all channels
            // add them to a local dictionary
            // ensure that the shared channel id is incremented
            foreach (var topic in channels)
            {
                // Dictionary.Add throws ArgumentException if the name is already registered.
                this.channelInfo.Add(topic);
                // Keeps channelId past the highest id seen, e.g. channelId 4 and a channel with id
                // 7 give 8, while a channel with id 2 leaves 4.
                this.channelId = this.channelId < topic.Value.ChannelId + 1 ? topic.Value.ChannelId + 1 : this.channelId;
            }
        }

        private void AddData(string name, long timestamp, double value)
        {
            // Known names are written as one sample of the 8-byte double.
            if (this.channelInfo.TryGetValue(name, out ChannelInfo info))
            {
                this.recorderSession.AddChannelData(info.ChannelId, timestamp, 1, BitConverter.GetBytes(value));
            }
            else
            {
                // The list is null after a flush, so the first unknown name after that starts a
                // new batch and its clock.
                if (this.newParameters == null)
                {
                    this.newParameters = new List<string>();
                    this.newParametersFoundTimestamp = DateTime.Now.ToNanoseconds();
                }

                // Each name is queued once per batch, however often it occurs.
                if (!this.newParameters.Contains(name))
                {
                    // if we have a new parameter, queue it up for inserting once we have all available parameters or a timeout has occurred
                    lock (NewParametersLock)
                    {
                        this.newParameters.Add(name);
                        this.logger.Information("New ELBETIA Parameter found: '" + name + "'");
                    }
                }
            }


            // optimization
            // if processing is taking longer than the required timeout, add the new parameters and send them along to the 
            // database, as we may not receive further updates (the channels for these parameters may not be used again)
            if (this.newParametersFoundTimestamp != 0 && 
                (DateTime.Now.ToNanoseconds() - this.newParametersFoundTimestamp) > (this.processingTimeout * 1000000000L) && 
                this.newParameters.Count > 0)
            {
                // The batch gets channels starting at channelId, which AddChannelInfo then
                // advances. The value that triggered this call was looked up before the flush and
                // is not written, and the flush check runs on every AddData, even for known names.
                lock (NewParametersLock)
                {
                    var additionalConfiguration = new AdditionalConfiguration(this.logger, this.recorderSession, this.channelId, this.connectionString);
                    additionalConfiguration.ProcessNewParameters(this.newParameters, this.channelId);
                    this.AddChannelInfo(additionalConfiguration.ChannelInfo);

                    this.newParameters = null;
                    this.newParametersFoundTimestamp = 0;
                }
            }
        }

        private void UpdateTypeIdentifiers(SeriesType series, RunType runtype)
        {
            // Placeholders are replaced only if present, and the result goes to the recorder
            // session only when something changed.
            if (this.IsSessionIdentifierUpdateRequired)
            {
                string oldId = this.sessionIdentifier;

                if (this.sessionIdentifier.Contains("$" + Resources.SeriesId + "$"))
                {
                    // The "g" format gives the enum member name, or the number if the value has no
                    // named member.
                    string serietype = series.ToString("g");
                    this.sessionIdentifier = this.sessionIdentifier.Replace("$" + Resources.SeriesId + "$", serietype);
                }

                if (this.sessionIdentifier.Contains("$" + Resources.RunType + "$"))
                {
                    string runname = runtype.ToString("g");
                    this.sessionIdentifier = this.sessionIdentifier.Replace("$" + Resources.RunType + "$", runname);
                }

                if (this.sessionIdentifier != oldId)
                {
                    // The recorder session resolves the edited identifier before it is saved.
                    this.sessionIdentifier = this.recorderSession?.ResolveSessionIdentifier(this.sessionIdentifier);
                    this.recorderSession?.UpdateSessionIdentifier(this.sessionIdentifier);
                }
            }
        }

        private void UpdateIdentifier()
        {
            if (this.IsSessionIdentifierUpdateRequired)
            {
                // if sessionIdentifier is not equal to its old value(because of an invalid parameter), then save it
                string oldId = this.sessionIdentifier;
                // Resolution can change the identifier, and only a changed value is saved.
                this.sessionIdentifier = this.recorderSession?.ResolveSessionIdentifier(this.sessionIdentifier);

                if (this.sessionIdentifier != oldId)
                {
                    this.recorderSession?.UpdateSessionIdentifier(this.sessionIdentifier);
                }
            }
        }


        private void AddDiagnosticChannelData(uint count,long timestamp)
        {
            // Expects the configuration to have registered a QueueSize channel; the TryGetValue
            // result is ignored.
            this.channelInfo.TryGetValue(Resources.QueueSize, out ChannelInfo info);
            var channelId = new List<uint> { info.ChannelId };
            // The backlog is written as a 4-byte unsigned count in one row for that single
            // channel.
            this.recorderSession.AddRowData(timestamp, channelId, BitConverter.GetBytes(count));
        }

        private void ReadTimeoutInterval()
        {
            this.configurationService.TryGetInt32Value(
                                Resources.RecordersConfigurationCategory,
                                Resources.RecorderName,
                                Resources.SessionCloseTimeoutSetting,
                                out var timeoutIntervalSeconds);
            // The setting is in seconds; the TryGetInt32Value result is not checked.
            this.timeoutInterval = TimeSpan.FromSeconds(timeoutIntervalSeconds);
        }

        private void ReadProcessingTimeout()
        {
            // The out argument writes straight into the field; the value is in seconds, and as
            // above the result is not checked.
            this.configurationService.TryGetInt32Value(
                                Resources.RecordersConfigurationCategory,
                                Resources.RecorderName,
                                Resources.ConfigProcessingTimeoutSetting,
                                out this.processingTimeout);
        }
    }
}
