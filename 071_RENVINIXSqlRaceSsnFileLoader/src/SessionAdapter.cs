/*
 * Turns a session file, opened through the MATLoadSessionFileInterop library, into domain objects:
 * parameters, virtual parameters, channels, conversions, error and event definitions, nested
 * parameter groups, application groups, checksums and unlock lists, with laps, markers, constants
 * and session details read lazily from the loaded session. InitialiseFile loads the file either
 * fully or for details only. GetConfiguration fetches the configuration once and caches it.
 * InitialiseConfiguration then sends each application through ProcessApplication, which fills the
 * public dictionaries keyed by application name. Sample, raw-data and event reads work only after
 * a full load sets initialisedForData, and each read is counted in dataRequestsInProgressCount so
 * that CloseSession can clear the flag, wait up to 30 seconds for reads in flight to finish, and
 * then close the interop session.
 */
using SELNEVO.Core;
using SELNEVO.RDA;
using SELNEVO.RDA.Serialization.PulDeserialization;
using SELNEVO.Utilities;
using SELNEVO.Utilities.Interfaces;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ErrorDefinition = PRIDETIX.SqlRace.Domain.ErrorDefinition;

namespace RENVINIX.SqlRace.SsnFileLoader
{
    /// <summary>
    /// Windows-only adapter. One instance owns one interop object for one file path, and every read
    /// of the file goes through that object.
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal sealed class SessionAdapter
    {
        /// <summary>
        /// Longest group identifier that is kept as built; TruncateGroupId shortens any longer
        /// identifier to exactly this length.
        /// </summary>
        private const int SqlRaceMaxGroupIdLen = 150;
        private const int MaxSampleRequest = 100000;
        /// <summary>
        /// Application name whose parameters come from the configuration's VirtualParameters list
        /// instead of its Parameters dictionary; the matching identifier is appended to virtual
        /// parameter identifiers that have no colon.
        /// </summary>
        private const string VirtualParameterAppGroup = "Virtual Parameters";
        private const string VirtualParameterAppGroupIdentifier = "VIRT";
        /// <summary>
        /// The CAN and Input Signals application names are the only ones given a short group
        /// identifier instead of their own name in ProcessApplication.
        /// </summary>
        private const string CanParametersAppGroup = "CAN Parameters";
        private const string InputSignalsAppGroup = "Input Signals";
        private const string CanParametersAppGroupIdentifier = "CANP";
        private const string InputSignalsAppGroupIdentifier = "INPUT";
        /// <summary>
        /// Cache of decoded events for the span in eventsRange, kept in timestamp order; read and
        /// rebuilt only under eventsLock.
        /// </summary>
        private readonly List<Event> events = new List<Event>();
        private readonly object eventsLock = new object();
        /// <summary>
        /// Created with the adapter and never replaced, so a closed session cannot be reopened
        /// through this instance.
        /// </summary>
        private readonly MATLoadSessionFileInterop.LoadSessionFileInterop loadSessionFileInterop = new MATLoadSessionFileInterop.LoadSessionFileInterop();
        private readonly object constantsLock = new object();
        /// <summary>
        /// Filled on the first read of SessionDataItems and reused after that.
        /// </summary>
        private readonly List<SessionDataItem> sessionDataItems = new List<SessionDataItem>();
        private readonly object lapsLock = new object();
        private readonly string filePath;
        private readonly object markersLock = new object();

        /// <summary>
        /// (MinValue, MinValue) means no events have been cached yet; GetEventData then fetches
        /// exactly the requested range.
        /// </summary>
        private (long StartTime, long EndTime) eventsRange = (long.MinValue, long.MinValue);

        /// <summary>
        /// long.MinValue in either time field means the value has not been read from the session
        /// yet.
        /// </summary>
        private long endTime = long.MinValue;
        private long startTime = long.MinValue;
        private List<Lap> laps;
        private List<Marker> markers;
        private List<Constant> constants;
        /// <summary>
        /// Configuration cached by GetConfiguration; it stays null until the first fetch, and every
        /// later fetch returns the same object.
        /// </summary>
        private MATLoadSessionFileInterop.ISessionInformation sessionInformation;
        private readonly object intitialiseFileLock = new object();
        private readonly object getConfigurationLock = new object();
        private bool isConfigurationInitialised;
        private MATLoadSessionFileInterop.ISessionObject session;
        /// <summary>
        /// Set when the last load was details only, so that a later InitialiseFile call loads the
        /// file again instead of returning early.
        /// </summary>
        private bool isSessionReadForDetailsOnly;
        /// <summary>
        /// Number of data reads currently inside the interop. Only Interlocked changes it, and
        /// CloseSession waits for it to reach zero.
        /// </summary>
        private volatile int dataRequestsInProgressCount;
        /// <summary>
        /// Gate for every data read; true only after a full, successful load. Volatile so that a
        /// clear made by CloseSession is seen at once by reading threads.
        /// </summary>
        private volatile bool initialisedForData;
        /// <summary>
        /// DateTime.MinValue means the creation time has not been read yet.
        /// </summary>
        private DateTime createdDateTime = DateTime.MinValue;

        /// <summary>
        /// Reads nothing from the file. The dictionaries stay empty until InitialiseConfiguration
        /// runs, and the interop's own logging is switched on or off here.
        /// </summary>
        public SessionAdapter(string filePath, bool internalLoggingEnabled)
        {
            this.filePath = filePath;
            Parameters = new Dictionary<string, List<ParameterBase>>();
            Channels = new Dictionary<string, List<Channel>>();
            Conversions = new Dictionary<string, List<ConversionBase>>();
            ErrorDefinitions = new Dictionary<string, List<ErrorDefinition>>();
            EventDefinitions = new Dictionary<string, List<EventDefinition>>();
            ParameterGroups = new Dictionary<string, List<ParameterGroup>>();
            ApplicationGroups = new Dictionary<string, ApplicationGroup>();
            Checksums = new Dictionary<string, string>();
            UnlockLists = new Dictionary<string, ParameterUnlockList>();
            loadSessionFileInterop.LogMessages(internalLoggingEnabled);
        }

        /// <summary>
        /// Clears initialisedForData first, so that new reads return empty results and reads that
        /// already passed the first check are turned back by their second check. The barrier
        /// publishes the cleared flag before the wait begins.
        /// </summary>
        public void CloseSession()
        {
            initialisedForData = false;
            Thread.MemoryBarrier();
            if (loadSessionFileInterop != null)
            {
                // Spins until every read counted in dataRequestsInProgressCount has decremented
                // it. After 30 seconds it gives up and logs, and the session is still closed.
                if (!SpinWait.SpinUntil(
                        () => dataRequestsInProgressCount == 0,
                        TimeSpan.FromSeconds(30)))
                {
                    Log.Error("Timeout waiting for data requests to complete in SessionAdapter.CloseSession()");
                }
                loadSessionFileInterop.CloseSession();
            }
        }

        /// <summary>
        /// Raised after every load attempt in InitialiseFile, including one that returned no
        /// session.
        /// </summary>
        public event EventHandler<SessionAdapterFileLoadedEventArgs> OnSessionAdapterFileLoadedEvent;

        /// <summary>
        /// Raised by InitialiseConfiguration once all applications have been processed, just before
        /// it marks the configuration as initialised.
        /// </summary>
        public event EventHandler<SessionAdapterConfigurationAvailableEventArgs> OnSessionAdapterConfigurationAvailableEvent;

        /// <summary>
        /// Raised by GetConfiguration only on the call that actually fetches the configuration from
        /// the interop.
        /// </summary>
        public event EventHandler<SessionAdapterConfigurationLoadedEventArgs> OnSessionAdapterConfigurationLoadedEvent;

        /// <summary>
        /// The null-conditional invoke makes each raise helper a no-op when nothing is subscribed.
        /// </summary>
        private void RaiseOnSessionAdapterFileLoadedEvent(string file) =>
            OnSessionAdapterFileLoadedEvent?.Invoke(
                this,
                new SessionAdapterFileLoadedEventArgs { File = file });

        private void RaiseOnSessionAdapterConfigurationAvailableEvent(string file) =>
            OnSessionAdapterConfigurationAvailableEvent?.Invoke(
                this,
                new SessionAdapterConfigurationAvailableEventArgs { File = file });

        private void RaiseOnSessionAdapterConfigurationLoadedEvent(string file) =>
            OnSessionAdapterConfigurationLoadedEvent?.Invoke(
                this,
                new SessionAdapterConfigurationLoadedEventArgs { File = file });

        /// <summary>
        /// Keyed by application name; ProcessApplication writes each entry with the indexer, so a
        /// repeat overwrites the earlier group.
        /// </summary>
        public IDictionary<string, ApplicationGroup> ApplicationGroups { get; }

        public IDictionary<string, List<Channel>> Channels { get; }

        public IDictionary<string, List<ConversionBase>> Conversions { get; }

        /// <summary>
        /// Read once and cached. If no session is loaded yet, long.MaxValue is cached, and because
        /// that is not long.MinValue the session is never asked for its end time again.
        /// </summary>
        public long EndTime
        {
            get
            {
                if (endTime == long.MinValue)
                {
                    endTime = session?.EndTime ?? long.MaxValue;
                }

                return endTime;
            }
        }

        /// <summary>
        /// Reads straight through to the session, so it throws NullReferenceException if no file
        /// has been loaded.
        /// </summary>
        public uint OwnerId => session.OwnerId;

        public IDictionary<string, List<ErrorDefinition>> ErrorDefinitions { get; }

        public IDictionary<string, List<EventDefinition>> EventDefinitions { get; }

        /// <summary>
        /// Built once under lapsLock. Each lap's EndTime is set to the next lap's start, so laps
        /// starting at 100, 250 and 400 end at 250, 400 and, for the last, whatever the Lap
        /// constructor gives.
        /// </summary>
        public IEnumerable<Lap> Laps
        {
            get
            {
                lock (lapsLock)
                {
                    if (laps != null)
                    {
                        return laps;
                    }

                    var l = new List<Lap>(session.SessionLaps.Count);
                    Lap previousLap = null;
                    foreach (var sessionLap in session.SessionLaps)
                    {
                        // The lap number is narrowed to short, so a value above 32767 would wrap.
                        var lap = new Lap(sessionLap.lapStartTime, (short)sessionLap.lapNumber,
                            sessionLap.lapTriggerSource, sessionLap.lapName, sessionLap.countForFastestLap);
                        if (previousLap != null)
                        {
                            previousLap.EndTime = lap.StartTime;
                        }
                        l.Add(lap);
                        previousLap = lap;
                    }

                    laps = l;
                    return laps;
                }
            }
        }

        /// <summary>
        /// Built once under markersLock. The marker type enum is stored as its name string.
        /// </summary>
        public IEnumerable<Marker> Markers
        {
            get
            {
                lock (markersLock)
                {
                    return markers ??= new List<Marker>(session.SessionMarkers.Select(
                        marker => new Marker(
                            marker.timeStamp, marker.message, marker.statusText, marker.markerType.ToString())));
                }
            }
        }

        /// <summary>
        /// Built once under constantsLock. Only the name and value come from the file; the
        /// remaining three fields are empty strings.
        /// </summary>
        public IEnumerable<Constant> Constants
        {
            get
            {
                lock (constantsLock)
                {
                    return constants ??= new List<Constant>(session.SessionConstants.Select(
                        constant => new Constant(constant.name, constant.value, string.Empty, string.Empty,
                            string.Empty)));
                }
            }
        }

        /// <summary>
        /// File name without directory or extension; for example, a path ending in "run1.ssn" gives
        /// "run1".
        /// </summary>
        public string Name => Path.GetFileNameWithoutExtension(filePath);

        public IDictionary<string, List<ParameterGroup>> ParameterGroups { get; }

        public IDictionary<string, List<ParameterBase>> Parameters { get; }

        /// <summary>
        /// Takes no lock. It fills the list on the first read; if the session has no details, the
        /// list stays empty and the session is enumerated again on every read.
        /// </summary>
        public IEnumerable<SessionDataItem> SessionDataItems
        {
            get
            {
                if (sessionDataItems.Any())
                {
                    return sessionDataItems;
                }

                foreach (var sessionDetail in session.SessionDetails)
                {
                    sessionDataItems.Add(new SessionDataItem(sessionDetail.sessionDetailName,
                        sessionDetail.sessionDetailValue));
                }

                return sessionDataItems;
            }
        }

        /// <summary>
        /// Read from the session on first access and cached; throws if no session is loaded while
        /// the value is still DateTime.MinValue.
        /// </summary>
        public DateTime CreatedDateTime
        {
            get
            {
                if (createdDateTime == DateTime.MinValue)
                {
                    createdDateTime = session.CreatedDateTime;
                }

                return createdDateTime;
            }
        }

        /// <summary>
        /// Unlike EndTime, a missing session leaves long.MinValue in place, so the start time is
        /// read again once a session exists.
        /// </summary>
        public long StartTime
        {
            get
            {
                if (startTime == long.MinValue)
                {
                    startTime = session?.StartTime ?? long.MinValue;
                }

                return startTime;
            }
        }

        /// <summary>
        /// Application name mapped to the checksum reported for that application; set for every
        /// processed application, whether or not it has parameters.
        /// </summary>
        public IDictionary<string, string> Checksums { get; }
        public IDictionary<string, ParameterUnlockList> UnlockLists { get; }

        /// <summary>
        /// The first check returns a Sentinel result without touching the counter when no full load
        /// has happened or the session is closing.
        /// </summary>
        public DataStatusType GetNextSample(string parameterIdentifier, long dataStartTime, out double sample,
            out long timestamp)
        {
            if (!initialisedForData)
            {
                sample = 0.0;
                timestamp = 0;
                return DataStatusType.Sentinel;
            }

            // Interlocked.Increment/Decrement guarantees the Dispose() (CloseSession) blocks
            // until this method has returned.
            try
            {
                // Incremented inside the try so that the finally always balances it, even when the
                // interop call throws.
                Interlocked.Increment(ref dataRequestsInProgressCount);
                // Checked again after the increment. CloseSession may have cleared the flag in
                // between, and with the counter already raised it will wait for this call to
                // finish.
                if (!initialisedForData)
                {
                    sample = 0.0;
                    timestamp = 0;
                    return DataStatusType.Sentinel;
                }

                // The interop returns a raw status word that ConvertSampleStatus maps to
                // DataStatusType.
                var sampleStatus = loadSessionFileInterop.GetNextSample(parameterIdentifier, dataStartTime, out sample,
                    out timestamp);
                return ConvertSampleStatus(sampleStatus);
            }
            finally
            {
                Interlocked.Decrement(ref dataRequestsInProgressCount);
            }
        }

        /// <summary>
        /// Same gate, counter and status mapping as GetNextSample, but it calls the interop's
        /// GetPrevSample.
        /// </summary>
        public DataStatusType GetPrevSample(string parameterIdentifier, long dataStartTime, out double sample,
            out long timestamp)
        {
            if (!initialisedForData)
            {
                sample = 0.0;
                timestamp = 0;
                return DataStatusType.Sentinel;
            }

            // Interlocked.Increment/Decrement guarantees the Dispose() (CloseSession) blocks
            // until this method has returned.
            try
            {
                // Incremented inside the try so the finally always decrements it.
                Interlocked.Increment(ref dataRequestsInProgressCount);
                if (!initialisedForData)
                {
                    sample = 0.0;
                    timestamp = 0;
                    return DataStatusType.Sentinel;
                }

                var sampleStatus = loadSessionFileInterop.GetPrevSample(parameterIdentifier, dataStartTime, out sample,
                    out timestamp);
                return ConvertSampleStatus(sampleStatus);
            }
            finally
            {
                Interlocked.Decrement(ref dataRequestsInProgressCount);
            }
        }

        /// <summary>
        /// Bit 0 set gives NoData, otherwise Good. Bit 1 adds DataOutOfRange. For example, 3 gives
        /// NoData|DataOutOfRange, 2 gives Good|DataOutOfRange and 0 gives Good; other bits are
        /// ignored.
        /// </summary>
        private static DataStatusType ConvertSampleStatus(ushort sampleStatus)
        {
            var dataStatusType = (sampleStatus & 0x1) == 0x1 ? DataStatusType.NoData : DataStatusType.Good;
            // ReSharper disable once BitwiseOperatorOnEnumWithoutFlags -- bitwise operation on enum is required
            if ((sampleStatus & 0x2) == 0x2)
            {
                dataStatusType |= DataStatusType.DataOutOfRange;
            }

            return dataStatusType;
        }

        /// <summary>
        /// Returns a result with channel 0 and null arrays while not initialised; otherwise the
        /// interop appends raw sample bytes and timestamps for the channel and range to the two
        /// lists, which are then copied into arrays.
        /// </summary>
        public IDataResult GetData(string parameterIdentifier, uint channelId, long dataStartTime, long dataEndTime)
        {
            if (!initialisedForData)
            {
                return new DataResult(0, null, null);
            }

            // Interlocked.Increment/Decrement guarantees the Dispose() (CloseSession) blocks
            // until this method has returned.
            try
            {
                // Counted inside the try; the re-check below covers a CloseSession that started
                // after the first check.
                Interlocked.Increment(ref dataRequestsInProgressCount);
                if (!initialisedForData)
                {
                    return new DataResult(0, null, null);
                }

                // The interop fills these lists, so they must be new for each call.
                var dataBytes = new List<byte>();
                var timestamps = new List<long>();

                loadSessionFileInterop.GetRawSamples(parameterIdentifier, channelId, dataBytes, timestamps,
                    dataStartTime,
                    dataEndTime);
                return new DataResult(channelId, dataBytes.ToArray(), timestamps.ToArray());
            }
            finally
            {
                Interlocked.Decrement(ref dataRequestsInProgressCount);
            }
        }

        /// <summary>
        /// Covers the whole session. Before a load this is long.MinValue to long.MaxValue, because
        /// of how StartTime and EndTime handle a missing session.
        /// </summary>
        public IEnumerable<Event> GetEventData() => GetEventData(StartTime, EndTime);

        /// <summary>
        /// Events are fetched lazily and cached in one sorted list under eventsLock. eventsRange
        /// records the span already covered, and when a request reaches outside it the whole
        /// widened span is read from the file again.
        /// </summary>
        public IEnumerable<Event> GetEventData(long startTimestamp, long endTimestamp)
        {
            if (!initialisedForData)
            {
                return Enumerable.Empty<Event>();
            }

            // Interlocked.Increment/Decrement guarantees the Dispose() (CloseSession) blocks
            // until this method has returned.
            try
            {
                // Counted for CloseSession, and rechecked below as in the sample methods.
                Interlocked.Increment(ref dataRequestsInProgressCount);
                if (!initialisedForData)
                {
                    return Enumerable.Empty<Event>();
                }

                lock (eventsLock)
                {
                    // Uses the cached configuration if present; otherwise this is the first fetch,
                    // and it raises OnSessionAdapterConfigurationLoadedEvent.
                    sessionInformation = GetConfiguration();
                    // A configuration with no event instances gives an empty result and leaves the
                    // cache and eventsRange unchanged.
                    if (sessionInformation.EventInstances == null)
                    {
                        return Enumerable.Empty<Event>();
                    }

                    var requestedRange = (startTimestamp, endTimestamp);
                    // The cached span runs from the earliest requested start to the latest
                    // requested end. When a request widens it, the cache is cleared and the whole
                    // widened span is read again.
                    var rangesToGet = eventsRange.RangesMissingFrom(requestedRange);
                    // The cache is rebuilt only when RangesMissingFrom reports some range;
                    // otherwise the cached list already covers the request.
                    if (rangesToGet.Any())
                    {
                        // Example: with (100, 200) cached, a request for (150, 300) fetches (100,
                        // 300). The span only grows, so later requests inside it need no fetch.
                        var fetchRange = eventsRange == (long.MinValue, long.MinValue)
                            ? requestedRange
                            : (Math.Min(eventsRange.StartTime, startTimestamp), Math.Max(eventsRange.EndTime, endTimestamp));
                        // The list is emptied and refilled for the whole widened span, so no event
                        // is added twice.
                        events.Clear();
                        foreach (var eventInstance in sessionInformation.EventInstances.Values)
                        {
                            // Each instance list is searched on its own, and all matches are
                            // appended to the shared list.
                            ProcessEventInstances(eventInstance, events, fetchRange.Item1, fetchRange.Item2);
                        }

                        // Sorting puts the events of all instance lists in timestamp order,
                        // which ExtractRangeIncluding depends on.
                        if (events.Count != 0)
                        {
                            events.Sort(EventComparer);
                        }

                        // Recorded only after the list has been refilled and sorted, so the cache
                        // and its span stay in step.
                        eventsRange = fetchRange;
                    }

                    // Returns only the events inside the requested bounds, even when the cached
                    // span is wider.
                    return events.ExtractRangeIncluding(e => e.TimeStamp, startTimestamp,
                        endTimestamp);
                }
            }
            finally
            {
                Interlocked.Decrement(ref dataRequestsInProgressCount);
            }
        }

        /// <summary>
        /// Not locked. It fetches the configuration if needed, then processes each application in
        /// Apps. The flag keeps later calls from processing applications twice, which would throw
        /// because ProcessApplication uses Dictionary.Add for several per-application entries. It
        /// always returns true.
        /// </summary>
        public bool InitialiseConfiguration()
        {
            if (!isConfigurationInitialised)
            {
                Log.Debug("##### SessionAdapter starting InitialiseConfiguration for [{0}]", filePath);
                var stopwatch = Stopwatch.StartNew();

                if (sessionInformation == null)
                {
                    var sw = Stopwatch.StartNew();
                    sessionInformation = GetConfiguration();
                    sw.Stop();
                    Log.Debug("##### SessionAdapter GetConfiguration for {0} in {1} ms", filePath,
                        sw.ElapsedMilliseconds);
                }

                // Apps is keyed by a numeric id, which becomes the ApplicationGroup id; the
                // application's name is the key for every other dictionary.
                foreach (var applications in sessionInformation.Apps)
                {
                    ProcessApplication(applications.Value, applications.Key, sessionInformation);
                }

                stopwatch.Stop();
                Log.Debug("##### SessionAdapter completed InitialiseConfiguration in {0} ms,  for [{1}]",
                    stopwatch.ElapsedMilliseconds, filePath);

                // Raised before the flag is set, so a handler that calls InitialiseConfiguration
                // again would process every application a second time.
                RaiseOnSessionAdapterConfigurationAvailableEvent(filePath);

                isConfigurationInitialised = true;
            }

            return true;
        }

        public bool InitialiseFile(bool detailsOnly)
        {
            // Serialises loads, so two threads cannot both call the interop's LoadSessionFile.
            lock (intitialiseFileLock)
            {
                // Return immediately if file already read
                if (session != null && !isSessionReadForDetailsOnly)
                {
                    return true;
                }

                // A full load here clears the details-only marker, so every later call returns
                // early. A details-only load leaves it set, so the next call loads again, either
                // fully or once more for details.
                isSessionReadForDetailsOnly = detailsOnly;

                var stopwatch = Stopwatch.StartNew();
                session = loadSessionFileInterop.LoadSessionFile(filePath, null, detailsOnly);
                stopwatch.Stop();
                Log.Debug("##### SessionAdapter completed InitialiseFile for {0} in {1} ms", filePath,
                    stopwatch.ElapsedMilliseconds);

                // Raised whether or not the load produced a session.
                RaiseOnSessionAdapterFileLoadedEvent(filePath);

                // Data reads are enabled only by a successful full load; a details-only load, or a
                // failed one, disables them.
                initialisedForData = session != null && !detailsOnly;

                return session != null;
            }
        }


        /// <summary>
        /// Loads the file fully if needed and fetches the configuration ahead of any event request.
        /// The timing is logged on both the failure and the success path.
        /// </summary>
        public bool InitialiseForData()
        {
            var stopwatch = Stopwatch.StartNew();
            if (!InitialiseFile(false))
            {
                stopwatch.Stop();
                Log.Debug("##### SessionAdapter completed InitialiseForData for {0} in {1} ms", filePath, stopwatch.ElapsedMilliseconds);
                return false;
            }

            // Fetched here so that GetEventData finds the configuration already cached.
            sessionInformation = GetConfiguration();

            stopwatch.Stop();
            Log.Debug("##### SessionAdapter completed InitialiseForData with GetConfiguration for {0} in {1} ms", filePath, stopwatch.ElapsedMilliseconds);
            // InitialiseFile(false) has already set this on success; it is set again here after
            // the configuration fetch.
            initialisedForData = true;

            return true;
        }

        /// <summary>
        /// Passes straight to the interop. An already filled SessionDataItems list is not
        /// refreshed.
        /// </summary>
        public void UpdateSessionDetail(string detailName, string detailValue)
        {
            loadSessionFileInterop.UpdateSessionDetail(detailName, detailValue);
        }

        /// <summary>
        /// Locked check-then-fetch, so the interop's GetConfiguration is called once and the loaded
        /// event is raised once. If the interop returns null, the next call tries again.
        /// </summary>
        private MATLoadSessionFileInterop.ISessionInformation GetConfiguration()
        {
            lock (getConfigurationLock)
            {
                if (sessionInformation != null)
                {
                    return sessionInformation;
                }
                sessionInformation = loadSessionFileInterop.GetConfiguration(true);
                RaiseOnSessionAdapterConfigurationLoadedEvent(filePath);
                return sessionInformation;
            }
        }

        /// <summary>
        /// Each channel is built inside its own try, so a bad entry is logged by its id and skipped
        /// while the rest are still added. The numeric data type is cast straight to DataType.
        /// </summary>
        private static void BuildChannels(IEnumerable<MATLoadSessionFileInterop.Channel> configurationChannels,
            ICollection<Channel> channelCollection)
        {
            foreach (var configurationChannel in configurationChannels)
            {
                try
                {
                    var channel = new Channel(
                        configurationChannel.channelId,
                        configurationChannel.rawParamId,
                        configurationChannel.sInterval,
                        (DataType)configurationChannel.paramDataType,
                        configurationChannel.paramDataSource,
                        "");
                    channelCollection.Add(channel);
                }
                catch (Exception e)
                {
                    Log.Error($@"Error Building Channel [{configurationChannel.channelId}]; {e.Message}");
                }
            }
        }

        /// <summary>
        /// Backslashes in the group id become underscores; for example, "Engine\Oil" becomes
        /// "Engine_Oil". A null group id throws, and that error is logged and skipped.
        /// </summary>
        private static void BuildErrors(IEnumerable<MATLoadSessionFileInterop.ErrorDefinition> errors,
            ICollection<ErrorDefinition> errorCollection)
        {
            foreach (var configError in errors)
            {
                try
                {
                    var errorGroup = configError.errorGroupId.Replace(@"\", "_");
                    errorCollection.Add(new ErrorDefinition(configError.errorName, errorGroup, configError.errorCurrentErrorParam, configError.errorLoggedErrorParam, configError.errorDescription, configError.errorBit));
                }
                catch (Exception ex)
                {
                    Log.Error($@"Error Building ErrorDefinition [{configError.errorName}]; {ex.Message}");
                }
            }
        }

        /// <summary>
        /// The three conversion names are passed in the order 1, 2, 3. The id and priority are cast
        /// from the interop's numeric values.
        /// </summary>
        private static void BuildEvents(IEnumerable<MATLoadSessionFileInterop.EventDefinition> events,
            ICollection<EventDefinition> eventDefintionCollection)
        {
            foreach (var configurationEvent in events)
            {
                try
                {
                    eventDefintionCollection.Add(new EventDefinition(
                        (int)configurationEvent.eventId,
                        configurationEvent.eventDescription,
                        (EventPriorityType)configurationEvent.eventPriority,
                        new List<string>
                        {
                            configurationEvent.eventConv1,
                            configurationEvent.eventConv2,
                            configurationEvent.eventConv3
                        }, configurationEvent.eventAppName));
                }
                catch (Exception ex)
                {
                    Log.Error($@"Error Building EventDefinition [{configurationEvent.eventDescription}]; {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Appends to events without clearing it. The two searches bound the entries inside the
        /// timestamp range; a negative index from either search means none match, and nothing is
        /// added.
        /// </summary>
        public static void ProcessEventInstances(List<MATLoadSessionFileInterop.EventInstance> eventInstances, List<Event> events,
            long startTimestamp, long endTimestamp)
        {
            var startIndex = eventInstances.FindFirstIndex(e => e.eventInstanceTimestamp,
                startTimestamp); // Gets the index of the first event in the given timestamp range
            var endIndex = eventInstances.FindLastIndex(e => e.eventInstanceTimestamp,
                endTimestamp); // Gets the index of the last event in the given timestamp range
            // Caps the end index at the last valid position of the list.
            var endLimit =
                Math.Min(endIndex,
                    eventInstances.Count -
                    1); // Ensures the endLimit does not exceed the count of the eventInstances list

            if (startIndex < 0 || endIndex < 0)
            {
                return;
            }

            // Also bounded by Count, so the index stays inside the list.
            for (var i = startIndex; i <= endLimit && i < eventInstances.Count; i++)
            {
                try
                {
                    // Raw values 1, 2 and 3 are kept in that order. A failure is logged with the
                    // instance id, and the loop moves on.
                    events.Add(new Event((int)eventInstances[i].eventInstanceId,
                        eventInstances[i].eventInstanceAppName,
                        eventInstances[i].eventInstanceTimestamp,
                        new List<double>
                        {
                            eventInstances[i].eventInstanceRawVal1,
                            eventInstances[i].eventInstanceRawVal2, eventInstances[i].eventInstanceRawVal3
                        }));
                }
                catch (Exception ex)
                {
                    Log.Error($@"Error Building Event [{eventInstances[i].eventInstanceId}]; {ex.Message}");
                }
            }
        }

        /// <summary>
        /// One shared comparer used for every sort of the event cache.
        /// </summary>
        private static readonly IComparer<Event> EventComparer = new EventComparer();

        /// <summary>
        /// The stored formula text is kept as read, while the copy handed to FdlExpressionAdapter
        /// has "$fconv_dummy" replaced by "[fconv_dummy]".
        /// </summary>
        private static void BuildFormulaConversions(IEnumerable<MATLoadSessionFileInterop.FormulaConversion> formulaConversions,
            ICollection<ConversionBase> conversionCollection)
        {
            foreach (var configurationConversion in formulaConversions)
            {
                try
                {
                    conversionCollection.Add(new PRIDETIX.SqlRace.Domain.FormulaConversion(
                        configurationConversion.formulaConversionName,
                        configurationConversion.formulaConversionUnits,
                        configurationConversion.formulaConversionFormat,
                        configurationConversion.formulaConversion,
                        new FdlExpressionAdapter(configurationConversion.formulaConversion
                            .Replace("$fconv_dummy", "[fconv_dummy]"))));
                }
                catch (Exception e)
                {
                    Log.Error($@"Error Building RationalConversion [{configurationConversion.formulaConversionName}]; {e.Message}");
                }
            }
        }

        /// <summary>
        /// parameterGroups is shared by every parameter of the application, so parameters under the
        /// same group chain reuse one group tree. Only the top-level groups are copied to the
        /// output after the loop.
        /// </summary>
        private static void BuildParameters(IEnumerable<MATLoadSessionFileInterop.ParameterDetail> parameterDetails, ICollection<ParameterBase> parameterCollection,
                                            List<ParameterGroup> parameterGroupCollection)
        {
            var parameterGroups = new Dictionary<string, ParameterGroup>();
            foreach (var configurationParameter in parameterDetails)
            {
                try
                {
                    var paramGroupIdentifiers = new Dictionary<string, string>();
                    // An empty application group name falls back to the first group identifier. If
                    // that list is also empty, indexing throws, and the parameter is logged and
                    // skipped.
                    var appGroup = string.IsNullOrEmpty(configurationParameter.paramApplicationGroupName) ? configurationParameter.paramGroupIdentifiers[0] : configurationParameter.paramApplicationGroupName;
                    // With a single identifier no group ids are built, and the parameter gets an
                    // empty group list.
                    if (configurationParameter.paramGroupIdentifiers.Count > 1)
                    {
                        // Ids grow from the root outward. With identifiers ["Top", "Engine",
                        // "Oil"] and application group "App", the ids are "_Engine:App", then
                        // "_Oil_Engine:App", each mapped to its plain name.
                        var groupId = $":{appGroup}";

                        for (var ii = 1; ii < configurationParameter.paramGroupIdentifiers.Count; ii++)
                        {
                            var name = configurationParameter.paramGroupIdentifiers[ii];
                            groupId = $"_{name}{groupId}";
                            // The shortened id replaces groupId, so the next prefix is built on
                            // the shortened form and may be shortened again.
                            TruncateGroupId(ref groupId);

                            // A repeated id keeps its first entry.
                            if (!paramGroupIdentifiers.ContainsKey(groupId))
                            {
                                paramGroupIdentifiers.Add(groupId, name);
                            }
                        }
                    }

                    // AddParameterGroups reads the entries by position, taking the first as the
                    // top-level group and each later one as a child of the one before.
                    AddParameterGroups(paramGroupIdentifiers, parameterGroups);

                    // The parameter holds the full list of group ids, every channel id it is
                    // recorded on, and the application group chosen above.
                    var parameter = new PRIDETIX.SqlRace.Domain.Parameter(
                        configurationParameter.paramIdentifier,
                        configurationParameter.paramName,
                        configurationParameter.paramDescription,
                        configurationParameter.paramMaximumValue,
                        configurationParameter.paramMinimumValue,
                        configurationParameter.paramWarningMaximumValue,
                        configurationParameter.paramWarningMinimumValue,
                        configurationParameter.paramValueOffset,
                        configurationParameter.paramDataBitMask,
                        configurationParameter.paramErrorBitMask,
                        configurationParameter.paramConversionIdentifier,
                        paramGroupIdentifiers.Keys.ToList(),
                        configurationParameter.paramChannels.Select(x => x.channelId).ToList(),
                        appGroup,
                        configurationParameter.paramFormatOverride)
                    {
                        ByteOrder = (ByteOrderType)configurationParameter.paramByteOrder
                    };

                    parameterCollection.Add(parameter);
                }
                catch (Exception e)
                {
                    Log.Error($@"Error Building Parameter [{configurationParameter.paramIdentifier}]; {e.Message}");
                }
            }

            // Top-level groups only; deeper groups reach the output through their parents'
            // SubGroups.
            parameterGroupCollection.AddRange(parameterGroups.Values);
        }

        /// <summary>
        /// Finds or creates the top-level group by identifier, then walks down the chain, reusing a
        /// subgroup with the same identifier or adding a new one. Chains A→B and A→C give one A
        /// with subgroups B and C. Errors are logged, and the caller still adds the parameter.
        /// </summary>
        private static void AddParameterGroups(IDictionary<string, string> paramGroupIdentifiers, IDictionary<string, ParameterGroup> existingGroups)
        {
            try
            {
                if (!paramGroupIdentifiers.Any())
                {
                    return;
                }
                var topLevelGroup = paramGroupIdentifiers.ElementAt(0);

                if (!existingGroups.TryGetValue(topLevelGroup.Key, out ParameterGroup parameterGroup))
                {
                    parameterGroup = new ParameterGroup(topLevelGroup.Key, topLevelGroup.Value);
                    existingGroups.Add(parameterGroup.Identifier, parameterGroup);
                }

                // A one-entry chain needs only the top-level group.
                if (paramGroupIdentifiers.Count <= 1)
                {
                    return;
                }

                var previousGroup = parameterGroup;
                for (var ii = 1; ii < paramGroupIdentifiers.Count; ii++)
                {
                    var paramGroupIdentifier = paramGroupIdentifiers.ElementAt(ii);
                    var subGroup =
                        previousGroup.SubGroups.FirstOrDefault(sg => sg.Identifier == paramGroupIdentifier.Key);

                    if (subGroup == null)
                    {
                        subGroup = new ParameterGroup(paramGroupIdentifier.Key, paramGroupIdentifier.Value);
                        previousGroup.AddSubGroup(subGroup);
                    }

                    previousGroup = subGroup;
                }
            }
            catch (Exception e)
            {
                Log.Error($@"Error Adding ParameterGroups [{e.Message}]");
            }
        }

        /// <summary>
        /// The six coefficients are passed through in order 1 to 6. A failure is logged by name and
        /// skipped.
        /// </summary>
        private static void BuildRationalConversions(IEnumerable<MATLoadSessionFileInterop.RationalConversion> rationalConversions,
            ICollection<ConversionBase> conversionCollection)
        {
            foreach (var configurationConversion in rationalConversions)
            {
                try
                {
                    var conversion = new PRIDETIX.SqlRace.Domain.RationalConversion(
                        configurationConversion.rationalConversionName,
                        configurationConversion.rationalConversionUnits,
                        configurationConversion.rationalConversionFormat,
                        configurationConversion.rationalConversionCoeff1,
                        configurationConversion.rationalConversionCoeff2,
                        configurationConversion.rationalConversionCoeff3,
                        configurationConversion.rationalConversionCoeff4,
                        configurationConversion.rationalConversionCoeff5,
                        configurationConversion.rationalConversionCoeff6);
                    conversionCollection.Add(conversion);
                }
                catch (Exception e)
                {
                    Log.Error($@"Error Building RationalConversion [{configurationConversion.rationalConversionName}]; {e.Message}");
                }
            }
        }

        /// <summary>
        /// Raw values, calibrated values and the interpolation flag are passed through unchanged.
        /// </summary>
        private static void BuildTableConversions(IEnumerable<MATLoadSessionFileInterop.TableConversion> tableConversions,
            ICollection<ConversionBase> conversions)
        {
            foreach (var configurationConversion in tableConversions)
            {
                try
                {
                    var conversion = new PRIDETIX.SqlRace.Domain.TableConversion(
                        configurationConversion.tableConversionName,
                        configurationConversion.tableConversionUnits,
                        configurationConversion.tableConversionFormat,
                        configurationConversion.tableConversionRawValues,
                        configurationConversion.tableConversionCalibratedValues,
                        configurationConversion.tableConversionInterpolated
                    );
                    conversions.Add(conversion);
                }
                catch (Exception e)
                {
                    Log.Error($@"Error Building RationalConversion [{configurationConversion.tableConversionName}]; {e.Message}");
                }
            }
        }

        /// <summary>
        /// Numeric values, their display strings and the default value are passed through
        /// unchanged.
        /// </summary>
        private static void BuildTextConversions(IEnumerable<MATLoadSessionFileInterop.TextConversion> textConversions,
            ICollection<ConversionBase> conversions)
        {
            foreach (var configurationConversion in textConversions)
            {
                try
                {
                    var conversion = new PRIDETIX.SqlRace.Domain.TextConversion(
                        configurationConversion.textConversionName,
                        configurationConversion.textConversionUnits,
                        configurationConversion.textConversionFormat,
                        configurationConversion.textConversionValues,
                        configurationConversion.textConversionValuesString,
                        configurationConversion.textConversionDefaultValue
                    );
                    conversions.Add(conversion);
                }
                catch (Exception e)
                {
                    Log.Error($@"Error Building RationalConversion [{configurationConversion.textConversionName}]; {e.Message}");
                }
            }
        }

        /// <summary>
        /// Like BuildParameters, but the chain root is always the first group identifier and the
        /// ids are not shortened. Identifiers without a colon get ":VIRT" appended, so "vSpeed"
        /// becomes "vSpeed:VIRT", while "vSpeed:App" is left as it is.
        /// </summary>
        private static void BuildVirtualParameters(IEnumerable<MATLoadSessionFileInterop.VirtualParameter> virtualParameters,
                                                   ICollection<ParameterBase> parameterCollection,
                                                   List<ParameterGroup> parameterGroup)
        {
            Dictionary<string, ParameterGroup> vpGroups = new Dictionary<string, ParameterGroup>();
            foreach (var configurationVirtualParameter in virtualParameters)
            {
                try
                {
                    var paramGroupIdentifiers = new Dictionary<string, string>();

                    // An empty identifier list throws here, and the parameter is logged and
                    // skipped.
                    var topGroupId = configurationVirtualParameter.vParamGroupIdentifiers[0];

                    if (configurationVirtualParameter.vParamGroupIdentifiers.Count > 1)
                    {
                        // With ["Top", "A", "B"] the ids are "_A:Top", then "_B_A:Top".
                        var groupIdPartial = string.Format(":{0}", topGroupId);

                        for (int ii = 1; ii < configurationVirtualParameter.vParamGroupIdentifiers.Count; ii++)
                        {
                            var name = configurationVirtualParameter.vParamGroupIdentifiers[ii];
                            groupIdPartial = string.Format("_{0}{1}", name, groupIdPartial);

                            if (!paramGroupIdentifiers.ContainsKey(groupIdPartial))
                            {
                                paramGroupIdentifiers.Add(groupIdPartial, name);
                            }
                        }
                    }
                    // vpGroups is shared by all virtual parameters, so common chains collapse into
                    // one tree.
                    AddParameterGroups(paramGroupIdentifiers, vpGroups);

                    var identifier = configurationVirtualParameter.vParamIdentifier;
                    if (!identifier.Contains(":"))
                        identifier += ":" + VirtualParameterAppGroupIdentifier;

                    parameterCollection.Add(new PRIDETIX.SqlRace.Domain.VirtualParameter(
                         identifier,
                         configurationVirtualParameter.vParamName,
                         configurationVirtualParameter.vParamDescription,
                         configurationVirtualParameter.vParamMaximumValue,
                         configurationVirtualParameter.vParamMinimumValue,
                         configurationVirtualParameter.vParamWarningMaximumValue,
                         configurationVirtualParameter.vParamWarningMinimumValue,
                         configurationVirtualParameter.vParamValueOffset,
                         configurationVirtualParameter.vParamConversionIdentifier,
                         0,
                         0,
                         configurationVirtualParameter.vParamFormula,
                         LanguageType.FDL,
                         topGroupId,
                         paramGroupIdentifiers.Keys.ToList(),
                         configurationVirtualParameter.vParamFormatOverride,
                         configurationVirtualParameter.vParamUnits));
                }
                catch (Exception e)
                {
                    Log.Error($@"Error Building VirtualParameter [{configurationVirtualParameter.vParamIdentifier}]; {e.Message}");
                }
            }
            // Top-level virtual parameter groups only.
            parameterGroup.AddRange(vpGroups.Values);
        }

        /// <summary>
        /// Builds every per-application collection in turn: conversions, channels, event
        /// definitions, error definitions, checksum, unlock list, application group, then
        /// parameters and their groups, which are finally attached under the application group.
        /// </summary>
        private void ProcessApplication(MATLoadSessionFileInterop.Application app, uint id, MATLoadSessionFileInterop.ISessionInformation sessionConfiguration)
        {
            var appName = app.appName;
            var sw = Stopwatch.StartNew();


            // Delay creating expensive expression adapter until needed
            if (sessionConfiguration.RationalConversions.ContainsKey(appName) ||
                sessionConfiguration.FormulaConversions.ContainsKey(appName) ||
                sessionConfiguration.TextConversions.ContainsKey(appName) ||
                sessionConfiguration.TableConversions.ContainsKey(appName))
            {
                ProcessConversions(appName, sessionConfiguration);
            }

            if (sessionConfiguration.Channels.ContainsKey(appName))
            {
                // Add throws on an existing key, so each application may be processed only once.
                Channels.Add(appName, new List<Channel>());
                BuildChannels(sessionConfiguration.Channels[appName], Channels[appName]);
            }

            if (sessionConfiguration.EventDefinitions.ContainsKey(appName))
            {
                EventDefinitions.Add(appName, new List<EventDefinition>());
                BuildEvents(sessionConfiguration.EventDefinitions[appName],
                    EventDefinitions[appName]);
            }

            if (sessionConfiguration.ErrorDefinitions.ContainsKey(appName))
            {
                ErrorDefinitions.Add(appName, new List<ErrorDefinition>());
                BuildErrors(sessionConfiguration.ErrorDefinitions[appName],
                    ErrorDefinitions[appName]);
            }

            // The indexer overwrites, unlike the Add calls around it.
            Checksums[appName] = app.checksum;

            if (sessionConfiguration.UnlockLists.ContainsKey(appName))
            {
                UnlockLists.Add(appName, new ParameterUnlockList());
                BuildUnlockList(sessionConfiguration.UnlockLists[appName],
                    UnlockLists[appName]);
            }

            ApplicationGroup ag;
            // CAN Parameters and Input Signals get their short identifiers; every other
            // application uses its name as its identifier.
            if (appName == CanParametersAppGroup)
            {
                ag = new ApplicationGroup(CanParametersAppGroupIdentifier, appName, id,
                    new List<string>())
                {
                    ParentOwnerID = app.ownerId,
                    SupportsRda = app.supportsRDA
                };
            }
            else if (appName == InputSignalsAppGroup)
            {
                ag = new ApplicationGroup(InputSignalsAppGroupIdentifier, appName, id, new List<string>())
                {
                    ParentOwnerID = app.ownerId,
                    SupportsRda = app.supportsRDA
                };
            }
            else
            {
                ag = new ApplicationGroup(appName, appName, id, new List<string>())
                {
                    ParentOwnerID = app.ownerId,
                    SupportsRda = app.supportsRDA
                };
            }

            ApplicationGroups[appName] = ag;

            var parameterCollection = new List<ParameterBase>();
            var parameterGroupCollection = new List<ParameterGroup>();
            // Registered before they are filled, so every processed application has entries, even
            // ones with no parameters.
            Parameters[appName] = parameterCollection;
            ParameterGroups[appName] = parameterGroupCollection;

            // The virtual application reads the shared VirtualParameters list instead of a
            // per-application entry.
            if (appName == VirtualParameterAppGroup)
            {
                BuildVirtualParameters(sessionInformation.VirtualParameters, parameterCollection, parameterGroupCollection);
            }
            else
            {
                // An application with no parameter entry returns here, keeping its empty lists and
                // an application group with no subgroups.
                if (!sessionConfiguration.Parameters.TryGetValue(appName, out List<MATLoadSessionFileInterop.ParameterDetail> parameters))
                {
                    sw.Stop();
                    Log.Debug("##### SessionAdapter: Completed ProcessApplication {0}, NO Parameters, {1} ms for {2}", appName, sw.ElapsedMilliseconds, filePath);
                    return;
                }

                BuildParameters(parameters,
                    parameterCollection,
                    parameterGroupCollection);
            }

            // Attaches each top-level parameter group; nested groups come with their parents.
            foreach (var parameterGroup in parameterGroupCollection)
            {
                ag.AddSubGroup(parameterGroup);
            }

            sw.Stop();
            Log.Debug("##### SessionAdapter: Completed ProcessApplication {0} in {1} ms for {2}", appName, sw.ElapsedMilliseconds, filePath);
        }

        /// <summary>
        /// Copies the header, owner and each unlocked parameter. Members keep only their ids, with
        /// empty names, and CreatedBy is left empty.
        /// </summary>
        private static void BuildUnlockList(MATLoadSessionFileInterop.ParameterUnlockList unlockList, ParameterUnlockList parameterUnlockList)
        {
            parameterUnlockList.Header = new UnlockListHeader
            {
                CreatedOn = unlockList.createdOn,
                App = unlockList.appId,
                CheckSum = unlockList.checksum,
                FileName = unlockList.fileName,
                CreatedBy = string.Empty
            };

            parameterUnlockList.Owner = new UnlockListOwner
            {
                OwnerId = unlockList.ownerId
            };

            var unlockedParameters = new List<SELNEVO.RDA.Serialization.PulDeserialization.UnlockedParameter>();
            foreach (var unlockedParameter in unlockList.unlockedParameters)
            {
                var parameterType = unlockedParameter.parameterType;
                var parameterName = unlockedParameter.parameterName;
                var unlockedTo = new List<IMember>();
                foreach (var memberId in unlockedParameter.unlockedTo)
                {
                    var name = string.Empty;
                    var id = memberId;
                    unlockedTo.Add(new Member(name, id));
                }

                var parameter = new SELNEVO.RDA.Serialization.PulDeserialization.UnlockedParameter
                {
                    ParameterName = parameterName,
                    ParameterType = parameterType,
                    UnlockedTo = unlockedTo
                };

                unlockedParameters.Add(parameter);
            }

            parameterUnlockList.Parameters = unlockedParameters;
        }

        private void ProcessConversions(string appName, MATLoadSessionFileInterop.ISessionInformation sessionConfiguration)
        {
            // Add throws if the application already has conversions.
            Conversions.Add(appName, new List<ConversionBase>());
            // The conversion kinds are appended in a fixed order: rational, formula, text, then
            // table.
            if (sessionConfiguration.RationalConversions.ContainsKey(appName))
            {
                BuildRationalConversions(sessionConfiguration.RationalConversions[appName],
                    Conversions[appName]);
            }

            if (sessionConfiguration.FormulaConversions.ContainsKey(appName))
            {
                BuildFormulaConversions(sessionConfiguration.FormulaConversions[appName],
                    Conversions[appName]);
            }

            if (sessionConfiguration.TextConversions.ContainsKey(appName))
            {
                BuildTextConversions(sessionConfiguration.TextConversions[appName],
                    Conversions[appName]);
            }

            if (sessionConfiguration.TableConversions.ContainsKey(appName))
            {
                BuildTableConversions(sessionConfiguration.TableConversions[appName],
                    Conversions[appName]);
            }
        }

        /// <summary>
        /// Ids of 150 characters or fewer are left alone. A longer id becomes its first 117
        /// characters, an underscore and the 32-character uppercase hex MD5 of its ASCII bytes,
        /// which is exactly 150 characters.
        /// </summary>
        private static void TruncateGroupId(ref string groupId)
        {
            if (groupId.Length > SqlRaceMaxGroupIdLen)
            {
                using (var md5 = MD5.Create())
                {
                    var dataHashed = Encoding.ASCII.GetBytes(groupId);
                    var calculateHash = md5.ComputeHash(dataHashed);

                    var builder = new StringBuilder();
                    // MD5 gives 16 bytes, each written as two hex digits.
                    for (var i = 0; i < 16; i++)
                    {
                        builder.Append($"{calculateHash[i]:X2}");
                    }

                    // 150 − 32 − 1 = 117 characters of the original id are kept, leaving room for
                    // the underscore and the hash.
                    var charactersAvailableForGroupIdPrefix = SqlRaceMaxGroupIdLen - builder.Length - 1;
                    groupId = $@"{groupId.Substring(0, charactersAvailableForGroupIdPrefix)}_{builder}";
                }
            }
        }
    }
}
