/*
 * Keeps a process-wide table that maps short percent-framed counter codes to a display name and a
 * description, and turns metric group keys into readable group titles. The static constructor
 * creates the table once and fills it through RegisterNewCode, which stays public so more codes
 * can be added later. GetMetaData scans the table for the first registered code that occurs inside
 * the requested code and returns that entry's name with the rest of the requested code appended.
 * Locker serialises every read and write of the table, so registration and lookup may run on
 * different threads. BuildGroupNames and RebuildGroupNames work as a pair: the first tags the
 * machine name with a private marker, and the second recognises that marker and expands the three
 * entries into nested titles.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Common.Performance;

/// <summary>
/// Being static, the table lives as long as the application domain. Nothing in the class removes or
/// replaces an entry, so a registered code stays resolvable until the process ends and cannot be
/// registered a second time. The public string constants are compile-time values: reading one never
/// runs the static constructor, but calling any of the static methods does.
/// </summary>
internal static class CountersMetaData
{
    /// <summary>
    /// Guards CountersLookup. Its field initialiser runs before the static constructor body, so the
    /// object already exists when InitialiseCounterMetadata reaches the lock through
    /// RegisterNewCode. A Dictionary must not be written while it is being enumerated, which is why
    /// RegisterNewCode and GetMetaData both hold this lock.
    /// </summary>
    private static readonly object Locker = new();

    // Defaults for when setting in code (onlyl to be used at instantiation)
    public const string DefaultUnits = "";
    /// <summary>
    /// Nothing in this class reads this value. It is public for code that configures a timing
    /// counter, and its unit follows the trailing remark.
    /// </summary>
    public const long DefaultTimerMaximum = 10000;  // 10 seconds (in ms)
    /// <summary>
    /// Unitless, unlike DefaultTimerMaximum, and also not read by any method here. As a long it
    /// matches the timer default's type, so callers can treat both maxima alike.
    /// </summary>
    public const long DefaultCounterMaximum = 1000000;

    // Meta counters for all processes
    private const string MetricsGroupKey = "%GL%";
    /// <summary>
    /// Each code is a short token framed by percent signs. GetMetaData matches by substring
    /// containment, so a caller may append extra text to a code and still get this entry back. The
    /// closing percent sign keeps shorter tokens from matching longer ones: "%PB%" cannot occur
    /// inside "%PGFLTS%", and "%SC%" cannot occur inside "%SCS%", because the character after C
    /// differs.
    /// </summary>
    public const string PercentageProcessorTime = "%PPT%";
    public const string PercentPrivilegedTime = "%PPRT%";
    public const string PercentUserTime = "%PUT%";
    public const string PrivateBytes = "%PB%";
    public const string BytesInAllHeaps = "%BIAH%";
    public const string Generation1HeapSize = "%G1HS%";
    public const string Generation2HeapSize = "%G2HS%";
    public const string Generation1Collections = "%G1C%";
    public const string Generation2Collections = "%G2C%";
    public const string LargeObjectHeapSize = "%LOHS%";
    public const string PercentageGarbageCollectionTime = "%PGCT%";
    public const string ProcessorQueueLength = "%PQL%";
    public const string PageFaults = "%PGFLTS%";
    public const string PagesInput = "%PGINPT%";
    public const string CurrentDiskQueueLengthCDrive = "%CDQLCD%";
    public const string DiskIdleTimeCDrive = "%DITCD%";
    public const string CurrentDiskQueueLengthDDrive = "%CDQLDD%";
    public const string DiskIdleTimeDDrive = "%DITDD%";
    public const string BufferCacheHitRatio = "%BCHR%";
    /// <summary>
    /// These and the neighbouring process counters are registered with full-sentence descriptions
    /// in InitialiseCounterMetadata. The code string alone carries no description; only a
    /// registered entry gives GetMetaData a name to return.
    /// </summary>
    public const string ProcessesBlocked = "%PROCBLCKD%";
    public const string LockWaits = "%LOCKWAITS%";
    public const string WorkingSet = "%WS%";
    public const string CurrentIoReadOperationsPerSecond = "%CIOROPS%";
    public const string CurrentIoWriteOperationsPerSecond = "%CIOWOPS%";
    public const string CurrentIoDataOperationsPerSecond = "%CIODOPS%";
    public const string CurrentIoReadBytesPerSecond = "%CIORBPS%";
    public const string CurrentIoWriteBytesPerSecond = "%CIOWBPS%";
    public const string CurrentIoDataBytesPerSecond = "%CIODBPS%";

    // Meta counters for SqlRace.DataServices
    public const string DataAddPeriodicCalls = "%DAPC%";
    /// <summary>
    /// The data-services codes come in pairs for each kind of data: a count of add calls and a
    /// running total of data added, such as DataAddPeriodicCalls with this one.
    /// InitialiseCounterMetadata registers each pair next to each other.
    /// </summary>
    public const string DataTotalPeriodicAdded = "%DTPA%";
    public const string DataAddSubSampledCalls = "%DASSC%";
    public const string DataTotalSubSampledAdded = "%DTSSA%";
    public const string DataAddSynchroCalls = "%DASC%";
    public const string DataTotalSynchroAdded = "%DTSA%";
    public const string DataAddRowDataCalls = "%DARDC%";
    public const string DataTotalRowDataAdded = "%DTRDA%";
    public const string ClientInvalidMessages = "%CIM%";
    public const string ClientMessageExceptions = "%CME%";
    public const string ClientMessagesReceived = "%CMR%";
    /// <summary>
    /// Message-size codes come in threes for each direction: a message count, the size of the last
    /// message and a cumulative total size, as the registered descriptions state. The server codes
    /// further down follow the same pattern.
    /// </summary>
    public const string ClientMessageReceivedSize = "%CMRS%";
    public const string ClientMessageReceivedTotalSize = "%CMRTS%";
    public const string ClientMessagesSent = "%CMS%";
    public const string ClientMessageSentSize = "%CMSS%";
    public const string ClientMessageSentTotalSize = "%CMSTS%";
    public const string DataAddScalarDataCalls = "%DTASDC%";
    public const string DataTotalScalarDataAdded = "%DTSDA%";
    public const string FilestreamChannelDataAdded = "%FCDA%";
    public const string FilestreamTotalChannelDataAdded = "%FTCDA%";
    public const string FilestreamChannelDataUpdatesAdded = "%FCDUA%";
    public const string FilestreamEventDataAdded = "%FEDA%";
    public const string FilestreamTotalEventDataAdded = "%FTEDA%";
    public const string FilestreamEventDataUpdatesAdded = "%FEDUA%";
    public const string FilestreamWriteElapsedTime = "%FSWET%";
    public const string FilestreamReadElapsedTime = "%FSRET%";
    public const string FilestreamCanDataAdded = "%FSCDA%";
    public const string PdaGetNextDataCalls = "%PGNDC%";
    public const string PdaGetNextDataRequested = "%PGNDR%";
    public const string PdaGetNextSamplesCalls = "%PGNSC%";
    public const string PdaGetNextSamplesRequested = "%PGNSR%";
    public const string PdaGetPreviousSamplesCalls = "%PGPSC%";
    public const string PdaGetPreviousSamplesRequested = "%PGPSR%";
    public const string PdaGetSamplesCalls = "%PGSC%";
    public const string PdaGetSamplesCountCalls = "%PGSCC%";
    public const string PdaGetSamplesRequested = "%PGSR%";
    public const string PdaCreatePdaCalls = "%PAC%";
    public const string PdaGetEndTimeCalls = "%PGETC%";
    public const string PdaGetDataStatisticsCalls = "%PGDSC%";
    public const string PdaGetLapStatisticsCalls = "%PGLSC%";
    public const string RowDataSegmentUpdatesFlushed = "%RDSUF%";
    public const string RowDataDefinitionsAdded = "%RDDA%";
    public const string ScalarDataSegmentUpdatesFlushed = "%SDSUF%";
    public const string ScalarDataDefinitionsAdded = "%SDDA%";
    public const string ServerErrors = "%SER%";
    /// <summary>
    /// "%SS%" and "%SSC%" both start with the same letters, but the closing percent sign after the
    /// second S means "%SS%" never occurs inside "%SSC%". The two codes therefore resolve to
    /// separate entries in GetMetaData.
    /// </summary>
    public const string ServerSessions = "%SS%";
    public const string ServerSubscribedClients = "%SSC%";
    public const string ServerInvalidMessages = "%SIM%";
    public const string ServerMessageExceptions = "%SME%";
    public const string ServerMessagesReceived = "%SMR%";
    public const string ServerMessageReceivedSize = "%SMRS%";
    public const string ServerMessageReceivedTotalSize = "%SMRTS%";
    public const string ServerMessagesSent = "%SMS%";
    public const string ServerMessageSentSize = "%SMSS%";
    public const string ServerPdaRequestDataMessages = "%SMPPD%";
    public const string ServerPdaRequestSamplesMessages = "%SMPPS%";
    public const string ServerPdaRequestTimerangeMessages = "%SMPPET%";
    public const string ServerPdaRequestStatsMessages = "%SMPPST%";
    public const string ServerSessionTimerangeRequestMessages = "%SMPSET%";
    public const string ServerEventDataMessages = "%SMPED%";
    public const string ServerMessageSentTotalSize = "%SMSTS%";
    public const string SessionChannels = "%SC%";
    public const string ConfigurationSets = "%SCS%";
    public const string SessionParameters = "%SP%";
    public const string SessionLaps = "%SL%";
    public const string SessionEvents = "%SE%";
    public const string SessionAssociates = "%SA%";
    /// <summary>
    /// "%SA%" (SessionAssociates) is not a substring of "%SAA%". The four-character windows of
    /// "%SAA%" are "%SAA" and "SAA%", and neither equals "%SA%". Each code therefore resolves to
    /// its own entry.
    /// </summary>
    public const string SessionsActive = "%SAA%";
    /// <summary>
    /// The cache codes split into instantaneous values (available, used, configured size) and
    /// cumulative totals of slots allocated, released, reused and discarded. The registered
    /// descriptions say which kind each is.
    /// </summary>
    public const string CacheAvailable = "%CA%";
    public const string CacheAllocatedOverLimit = "%CAO%";
    public const string CacheUsed = "%CU%";
    public const string CacheConfiguredSize = "%CCS%";
    public const string CacheTotalAllocated = "%CTA%";
    public const string CacheTotalSlotsAllocated = "%CTSA%";
    public const string CacheTotalSlotsReleased = "%CTSR%";
    public const string CacheTotalSlotsReused = "%CTSRU%";
    public const string CacheTotalSlotsDiscarded = "%CTSD%";
    public const string SlotsFlushed = "%SF%";
    public const string SlotFlushingCount = "%SWC%";
    public const string SlotDataFlushed = "%SDF%";
    public const string SlotsRepopulatedCount = "%SRPC%";
    public const string SystemTime = "%ST%";
    public const string CurrentSlotCount = "%CSC%";
    public const string SessionCanInstances = "%SCI%";
    /// <summary>
    /// From here to FunctionManagerBuildFunction the codes are registered with descriptions that
    /// describe times, not counts. Some are registered under spaced display names, such as "Close
    /// Session", instead of the constant names.
    /// </summary>
    public const string RemoteSessionManagerRepositoryLoadSession = "%RSMRLS%";
    public const string LoadSessionMessageResponseSerialize = "%LSMRS%";
    public const string LoadSessionMessageResponseDeserialize = "%LSMRD%";
    public const string ProcessLoadSessionMessage = "%PLSM%";
    public const string SessionClose = "%SCL%";
    public const string SessionRebuildDataStore = "%SRC%";
    public const string SessionManagerCreateSession = "%SMCS%";
    public const string SessionManagerFindBySessionItems = "%SMFBSI%";
    public const string SessionManagerFindDeletedSessions = "%SMFDS%";
    public const string SessionManagerFindBySessionState = "%SMFBSS%";
    public const string SessionManagerGetSessionDataItemNames = "%SMGSDI%";
    public const string SessionManagerGetSessionDataItemDefinitions = "%SMGSDID%";
    public const string SessionManagerFind = "%SMFS%";
    public const string SessionManagerLoadAssociatesForSession = "%SMLA%";
    public const string SessionManagerLoadMultipleSessions = "%SMLM%";
    public const string SessionManagerLoadSession = "%SMLS%";
    public const string SessionManagerDeleteSession = "%SMDS%";
    public const string SessionManagerUndeleteSession = "%SMUS%";
    public const string SessionManagerRemoveSession = "%SMRSE%";
    public const string SessionQueryServiceFindSessions = "%SQSFS%";
    public const string SessionQueryServiceGetResultsCount = "%SQSGRC%";
    public const string FunctionManagerBuildFunction = "%FMBF%";

    // Meta counters for SqlRace.Destreaming
    public const string RecordingPacketsProcessedCount = "%RCTPPC%";
    /// <summary>
    /// Shares the "%RCTP" start with RecordingPacketsProcessedCount but continues differently
    /// before the closing percent sign. A code passed to GetMetaData must therefore carry the whole
    /// token to resolve to either entry.
    /// </summary>
    public const string PacketDiscardedCount = "%RCTPPDC%";
    public const string RecordingPacketsProcessedWideband12WordCount = "%RCPPC0%";
    public const string RecordingPacketsProcessedSynchro12WordCount = "%RCPPC1%";
    public const string RecordingPacketsProcessedWideband4WordCount = "%RCPPC2%";
    public const string RecordingPacketsProcessedWideband60WordCount = "%RCPPC3%";
    public const string RecordingPacketsProcessedWideband12WordnotFullCount = "%RCPPC4%";
    public const string RecordingPacketsProcessedRowDataCount = "%RCPPC5%";
    public const string RecordingPacketsProcessedWideband4WordnotFullCount = "%RCPPC6%";
    public const string RecordingPacketsProcessedWideband60WordnotFullCount = "%RCPPC7%";
    public const string RecordingPacketsProcessedWideband12WordcompressedCount = "%RCPPC8%";
    public const string RecordingPacketsProcessedSynchro60WordCount = "%RCPPC9%";
    /// <summary>
    /// "%RCPPC1%" does not occur inside "%RCPPC10%" or "%RCPPC11%", because the character after the
    /// 1 is a digit there and a percent sign in the shorter token. The numbered packet-type codes
    /// therefore stay distinct under GetMetaData's containment test.
    /// </summary>
    public const string PacketType10Count = "%RCPPC10%";
    public const string UnknownPacketType = "%RCPPCUK%";
    public const string RecordingPacketsProcessedWideband60WordcompressedCount = "%RCPPC11%";
    /// <summary>
    /// A second numbered series, "%RCFPC0%" to "%RCFPC4%", separate from the "%RCPPC" series above.
    /// It is registered as a block right after it.
    /// </summary>
    public const string RecordingPacketsProcessedStatsPacketCount = "%RCFPC0%";
    public const string RecordingPacketsProcessedEventCount = "%RCFPC1%";
    public const string RecordingPacketsProcessedTuneDataCount = "%RCFPC2%";
    public const string RecordingPacketsProcessedPgvIdCount = "%RCFPC3%";
    public const string RecordingPacketsProcessedElcbUploadCount = "%RCFPC4%";
    public const string RecordingQuadsProcessedCount = "%RCQC%";
    public const string RecordingCurrentBufferedPacketsCount = "%RCCBPC%";
    public const string RecordingCurrentBufferedPacketsFlushedCount = "%RCBPFC%";
    public const string RecordingCurrentGenericPacketBuffersCount = "%RCCBC%";
    public const string RecordingCurrentNullBuffersCount = "%RCCNBC%";
    /// <summary>
    /// "%RCPPC%" is distinct from the numbered "%RCPPC0%" to "%RCPPC11%" codes. In each numbered
    /// code a digit follows the C where this token has its closing percent sign, so "%RCPPC%" is
    /// contained in none of them.
    /// </summary>
    public const string RecordingCurrentPacketPersistersCount = "%RCPPC%";
    public const string RecordingTotalBufferedPacketsCount = "%RCTBPC%";
    public const string RecordingTotalPersistedPacketsCount = "%RTPPC%";
    public const string RecordingTotalNullBufferedPacketsCount = "%RTNBPC%";
    public const string RecordingTotalTimeTaken = "%RCTTT%";

    // Meta counters for PRIDETIX.Driversview and PRIDETIX.DriversView.ApplicationServices
    public const string UdpMessagesReceived = "%UMR%";
    public const string UdpMessagesSent = "%UMS%";
    public const string PriorityMessagesReceived = "%PMR%";
    public const string QuadDataMessagesReceived = "%QDMR%";
    public const string UdpTotalDataReceived = "%UTDR%";
    public const string UdpTotalDataSent = "%UTDS%";
    public const string UdpSenderQueueSize = "%USQS%";
    public const string UdpReceiverQueueSize = "%URQS%";
    public const string ConnectionRequestsSent = "%CRS%";
    public const string ConnectionResponsesReceived = "%CRR%";
    public const string ConnectionRequestTotalDataSent = "%CRTDS%";
    public const string ConnectionResponseTotalDataReceived = "%CRTDR%";
    public const string StatsRequestsSent = "%SRS%";
    public const string StatsResponsesReceived = "%SRR%";
    public const string StatsRequestTotalDataSent = "%SRTDS%";
    public const string StatsResponseTotalDataReceived = "%SRTDR%";
    public const string DataRequestMessagesSent = "%DRMS%";
    /// <summary>
    /// Registered under the display name DataRequestMessageSize, not under this constant's name.
    /// GetMetaData therefore labels "%DRMSS%" with that name.
    /// </summary>
    public const string DataRequestMessageCount = "%DRMSS%";
    public const string DataRequestMaskSize = "%DRMSM%";
    public const string DataResponsesReceived = "%DRR%";
    public const string DataRequestMessageTotalDataSent = "%DRMTS%";
    public const string DataResponseMessageTotalDataReceived = "%DRMTR%";
    public const string ItemsInTheProcessingQueue = "%IIPQ%";
    public const string StatusMessageTotalDataReceived = "%SMTDR%";
    public const string StatusMessagesReceived = "%STMR%";
    public const string ProcessedQuads = "%PQ%";
    public const string DiscardedQuads = "%DQ%";
    public const string DiscardedPriorityMessages = "%DPM%";
    public const string ItemsLeftInTheTelemetryBuffer = "%ILITB%";
    public const string MaskSize = "%MS%";
    public const string ConnectionStatus = "%CS%";
    public const string DriverName = "%DN%";
    public const string CarNumber = "%CN%";
    /// <summary>
    /// The lower-case d is significant. Both the dictionary's default string comparer and
    /// string.Contains compare ordinally and case-sensitively, so "%PODR%" would match no entry.
    /// </summary>
    public const string PercentageOfDataReceived = "%POdR%";
    public const string InvalidDataMessagesReceived = "%IDMR%";
    public const string DuplicateDataMessagesReceived = "%DDMR%";

    // Execution timings
    public const string PdaExecutionTimingsGetNextDataAverage = "%PETGNDA%";
    /// <summary>
    /// The Max and Min endings are mixed case inside the token and must be passed exactly. A code
    /// spelled "%PETGNDMAX%" resolves to nothing.
    /// </summary>
    public const string PdaExecutionTimingsGetNextDataMaximum = "%PETGNDMax%";
    public const string PdaExecutionTimingsGetNextDataMinimum = "%PETGNDMin%";
    public const string PdaExecutionTimingsGetNextDataCallsCount = "%PETGNDCC%";
    public const string PdaExecutionTimingsGetNextDataSamplesRequested = "%PETGNDSR%";
    public const string PdaExecutionTimingsGetSamplesAverage = "%PETGSA%";
    public const string PdaExecutionTimingsGetSamplesMaximum = "%PETGSMax%";
    public const string PdaExecutionTimingsGetSamplesMinimum = "%PETGSMin%";
    public const string PdaExecutionTimingsGetSamplesCallsCount = "%PETGSCC%";
    public const string PdaExecutionTimingsGetSamplesSamplesRequested = "%PETGSSR%";
    public const string VirtualPdaExecutionTimingsGetNextDataAverage = "%VPETGNDA%";
    public const string VirtualPdaExecutionTimingsGetNextDataMaximum = "%VPETGNDMax%";
    public const string VirtualPdaExecutionTimingsGetNextDataMinimum = "%VPETGNDMin%";
    public const string VirtualPdaExecutionTimingsGetNextDataCallsCount = "%VPETGNDCC%";
    public const string VirtualPdaExecutionTimingsGetNextDataSamplesRequested = "%VPETGNDSR%";
    public const string VirtualPdaExecutionTimingsGetSamplesAverage = "%VPETGSA%";
    public const string VirtualPdaExecutionTimingsGetSamplesMaximum = "%VPETGSMax%";
    public const string VirtualPdaExecutionTimingsGetSamplesMinimum = "%VPETGSMin%";
    public const string VirtualPdaExecutionTimingsGetSamplesCallsCount = "%VPETGSCC%";
    public const string VirtualPdaExecutionTimingsGetSamplesSamplesRequested = "%VPETGSSR%";
    public const string FunctionPdaExecutionTimingsGetNextDataAverage = "%FPETGNDA%";
    public const string FunctionPdaExecutionTimingsGetNextDataMaximum = "%FPETGNDMax%";
    public const string FunctionPdaExecutionTimingsGetNextDataMinimum = "%FPETGNDMin%";
    public const string FunctionPdaExecutionTimingsGetNextDataCallsCount = "%FPETGNDCC%";
    public const string FunctionPdaExecutionTimingsGetNextDataSamplesRequested = "%FPETGNDSR%";
    public const string FunctionPdaExecutionTimingsGetSamplesAverage = "%FPETGSA%";
    public const string FunctionPdaExecutionTimingsGetSamplesMaximum = "%FPETGSMax%";
    public const string FunctionPdaExecutionTimingsGetSamplesMinimum = "%FPETGSMin%";
    public const string FunctionPdaExecutionTimingsGetSamplesCallsCount = "%FPETGSCC%";
    public const string FunctionPdaExecutionTimingsGetSamplesSamplesRequested = "%FPETGSSR%";

    // Meta counters REST API in SqlRace.Session
    public const string RowDataSegmentAllocated = "%RDSA%";

    // Meta counters for SqlRace.DataAggregation
    public const string PgvProcessedCount = "%PPC%";
    public const string ConfigProcessedCount = "%CPC%";
    /// <summary>
    /// The two ID codes are registered with descriptions saying they report the item processed most
    /// recently, in contrast to the Count codes around them, which are running totals.
    /// </summary>
    public const string PgvProcessedID = "%PPID%";
    public const string ConfigProcessedID = "%CPID%";
    public const string PgvFoundCount = "%PFC%";
    public const string ConfigFoundCount = "%CFC%";
    public const string PgvRequestToAdsCount = "%PRFAC%";
    public const string PgvFileFoundCount = "%PFFC%";
    public const string PgvFileNotFoundCount = "%PFNFC%";
    public const string CurrentDataRate = "%CDR%";

    /// <summary>
    /// The codes from here to MessagesReceivedSize share the "%DBDS" start. Under the containment
    /// test this shared start is harmless, because each token only matches once its full text,
    /// closing percent sign included, is present.
    /// </summary>
    public const string MonitoredSessionsCount = "%DBDSMSC%";
    public const string ConnectedClientsCount = "%DBDSCCC%";
    public const string PdaDataSourceCreatedCount = "%DBDSPDAC%";
    public const string SessionDataItemDataSourceCount = "%DBDSSDIC%";
    public const string SessionPropertyDataSourceCount = "%DBDSSDPC%";
    public const string UnknownDataSourceCount = "%DBDSUDSC%";
    public const string DataMessagesSentCount = "%DBDSDMSC%";
    public const string MetaDataMessagesSentCount = "%DBDSMDMSC%";
    public const string DataMessagesSentSize = "%DBDSDMSS%";
    public const string MetaDataMessagesSentSize = "%DBDSMDMSS%";
    public const string MessagesReceivedCount = "%DBDSMRC%";
    public const string MessagesReceivedSize = "%DBDSMRS%";
    /// <summary>
    /// Registered under the display name "SessionMonitor DataRetreival", which contains a space. A
    /// suffix passed to GetMetaData is appended right after the final word.
    /// </summary>
    public const string SessionMonitorDataRetrievalElapsed = "%SMDRET%";

    //Deferred Data Requests
    public const string CurrentNumberOfTimeRangesInMemory = "%DDRTRFCNTRIM";
    public const string RequestFilteringTime = "%DDRTRFRFT";
    public const string TotalDataRequestsProcessed = "%DDRTRFTDRP";
    public const string NumberOfRangesRequested = "%DDRTRFNORR";
    public const string TimeRangeOfRangesRequested = "%DDRTRFTRORR";
    /// <summary>
    /// "%DDRTRFTDRP" and "%DDRTRFTDRI" share their first ten characters and differ only in the last
    /// one. Neither is contained in the other, so each still resolves to its own entry.
    /// </summary>
    public const string TotalDataRequestsIgnored = "%DDRTRFTDRI";

    //Data Request Prioritisation service
    public const string DeferredDataRequestTimeInQueue = "%DDRTIQ%";
    public const string DeferredDataRequestsInQueue = "%DDRIQ%";
    /// <summary>
    /// Like the deferred-request codes above, this code ends without a percent sign, so any text
    /// placed directly after its last letter is returned as suffix on the
    /// DeferredDataResultProcessorTotalDataProcessed name.
    /// </summary>
    public const string DeferredDataResultProcessorTotalDataProcessed = "%DDRPTDP";
    public const string DeferredDataRequestAverageExecutionDurationPerSample = "%DDRAEDPS%";
    public const string DeferredDataRequestExecutionDuration = "%DDRED%";
    public const string SamplesGeneratedFromDeferredDataRequest = "%SGFDDR%";

    // Function service drop spots
    public const string FunctionExecutionDuration = "%FED%";

    // Session drop spots
    public const string SessionLoadSessionConfiguration = "%SLSC%";
    /// <summary>
    /// "%SMCS%" (SessionManagerCreateSession) does not occur inside "%SMCST%", because a T, not a
    /// percent sign, follows the S. The two codes resolve separately even though one looks like a
    /// prefix of the other.
    /// </summary>
    public const string SessionMergeConfigurationSet = "%SMCST%";
    public const string SessionApplyRdaForParameters = "%SRDA2P%";
    public const string SessionApplyRdaForVirtualParameters = "%SRDA2VP%";
    public const string SessionApplyRdaForEvents = "%SRDA2E%";
    public const string SessionApplyRdaForErrors = "%SRDA2ERR%";
    public const string SessionLoadLoggingConfigurationSet = "%SLLCS%";
    public const string SessionLoadRowConfigurationSet = "%SLRCS%";
    public const string SessionLoadConfiguration = "%SLC%";
    public const string SessionAddUnlocklistChecksum = "%SAULCS%";

    // CounterTypeLookup
    private static readonly Dictionary<string, KeyValuePair<string, string>> CountersLookup;

    /// <summary>
    /// Runs once, before the first call to any static method of the class. It creates the empty
    /// table and then fills it. If a registration throws, for example because Dictionary.Add meets
    /// a code already present, the exception leaves the static constructor, and the runtime reports
    /// TypeInitializationException on that and every later call into the class.
    /// </summary>
    static CountersMetaData()
    {
        // Created without a comparer, so string keys use the default ordinal, case-sensitive
        // equality. Codes that differ only in letter case would be stored as separate entries.
        CountersLookup = new Dictionary<string, KeyValuePair<string, string>>();
        // Must come after the assignment above. RegisterNewCode writes into CountersLookup
        // directly, and every call would fail on a null dictionary.
        InitialiseCounterMetadata();
    }

    /// <summary>
    /// Adds one code with its display name and description. Dictionary.Add throws ArgumentException
    /// for a code that is already present and ArgumentNullException for a null code, so each code
    /// can be registered once and never overwritten. Name and description are stored as given, null
    /// or empty included. The method is public, so other code can extend the table at any time,
    /// even while other threads are calling GetMetaData.
    /// </summary>
    public static void RegisterNewCode(string code, string name, string description)
    {
        // Held only for the single Add, so a concurrent GetMetaData never enumerates the
        // dictionary in the middle of a change. Such a change would make the running enumerator
        // throw InvalidOperationException.
        lock (Locker)
        {
            // The display name becomes the Key of the stored pair and the description its Value.
            // GetMetaData reads them in that order when it builds its result.
            CountersLookup.Add(code, new KeyValuePair<string, string>(name, description));
        }
    }

    /// <summary>
    /// Registers the built-in codes, grouped by the area that reports them; it is private and
    /// called only from the static constructor. Each call goes through RegisterNewCode and so takes
    /// the lock, which nothing else contends for at this point. The order of calls does not affect
    /// hashing, but GetMetaData takes the first match in the dictionary's enumeration order, so the
    /// order could matter if one registered code ever occurred inside another.
    /// </summary>
    private static void InitialiseCounterMetadata()
    {
        // For most entries in this method the display name equals the constant name, so a label
        // produced by GetMetaData leads straight back to the constant. The exceptions are pointed
        // out where they occur.
        RegisterNewCode(RecordingQuadsProcessedCount, "RecordingQuadsProcessedCount", "Count of Quads extracted from Raw file");
        RegisterNewCode(RecordingPacketsProcessedCount, "RecordingPacketsProcessedCount", "Count of packets sent extracted from Quads");
        RegisterNewCode(PacketDiscardedCount, "PacketDiscardedCount", "Count of discarded packets");
        RegisterNewCode(RecordingCurrentBufferedPacketsCount, "RecordingCurrentBufferedPacketsCount", "Count of Active Buffered Packets");
        RegisterNewCode(RecordingCurrentBufferedPacketsFlushedCount, "RecordingCurrentBufferedPacketsFlushedCount", "Count of Flushed Buffered Packets");
        RegisterNewCode(RecordingCurrentNullBuffersCount, "RecordingCurrentNullBuffersCount", "Count of Active NullPacketBuffers");
        RegisterNewCode(RecordingCurrentPacketPersistersCount, "RecordingCurrentPacketPersistersCount", "Count of Active PacketPersisters");
        RegisterNewCode(RecordingCurrentGenericPacketBuffersCount, "RecordingCurrentGenericPacketBuffersCount", "Count of Active GenericPacketBuffers");
        RegisterNewCode(RecordingTotalBufferedPacketsCount, "RecordingTotalBufferedPacketsCount", "Total Count of Buffered Packets");
        RegisterNewCode(RecordingTotalPersistedPacketsCount, "RecordingTotalPersistedPacketsCount", "Total Count of Persisted Packets");
        RegisterNewCode(RecordingTotalNullBufferedPacketsCount, "RecordingTotalNullBufferedPacketsCount", "Total Count of Null Buffered Packets");
        RegisterNewCode(RecordingTotalTimeTaken, "RecordingTotalTimeTaken", "Total Time Taken to parse entire Raw File");

        // One entry per packet type in the "%RCPPC0%" to "%RCPPC11%" series, plus the unknown-type
        // code. The closing percent sign keeps each numbered token distinct under containment
        // matching.
        RegisterNewCode(RecordingPacketsProcessedWideband12WordCount, "RecordingPacketsProcessedWideband12WordCount", "Count of Wideband 12 Word packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedSynchro12WordCount, "RecordingPacketsProcessedSynchro12WordCount", "Count of Synchro 12 Word packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedWideband4WordCount, "RecordingPacketsProcessedWideband4WordCount", "Count of Wideband 4 Word packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedWideband60WordCount, "RecordingPacketsProcessedWideband60WordCount", "Count of Wideband 60 Word packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedWideband12WordnotFullCount, "RecordingPacketsProcessedWideband12WordnotFullCount", "Count of Wideband 12 Word not Full packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedRowDataCount, "RecordingPacketsProcessedRowDataCount", "Count of Row Data packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedWideband4WordnotFullCount, "RecordingPacketsProcessedWideband4WordnotFullCount", "Count of Wideband 4 Word not Full packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedWideband60WordnotFullCount, "RecordingPacketsProcessedWideband60WordnotFullCount", "Count of Wideband 60 Word not Full packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedWideband12WordcompressedCount, "RecordingPacketsProcessedWideband12WordcompressedCount", "Count of Wideband 12 Word Compressed packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedSynchro60WordCount, "RecordingPacketsProcessedSynchro60WordCount", "Count of Synchro 60 Word packets sent for processing");
        RegisterNewCode(PacketType10Count, "PacketType10Count", "Count of type 10 packets (unused) sent for processing");
        RegisterNewCode(UnknownPacketType, "UnknownPacketType", "Count of unknown packet types sent for processing");
        RegisterNewCode(RecordingPacketsProcessedWideband60WordcompressedCount, "RecordingPacketsProcessedWideband60WordcompressedCount", "Count of Wideband 60 Word Compressed packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedStatsPacketCount, "RecordingPacketsProcessedStatsPacketCount", "Count of Stats packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedEventCount, "RecordingPacketsProcessedEventCount", "Count of Event packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedTuneDataCount, "RecordingPacketsProcessedTuneDataCount", "Count of TuneData packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedPgvIdCount, "RecordingPacketsProcessedPgvIdCount", "Count of PgvId packets sent for processing");
        RegisterNewCode(RecordingPacketsProcessedElcbUploadCount, "RecordingPacketsProcessedElcbUploadCount", "Count of Elcb Upload packets sent for processing");


        // From here on, several display names differ from their constant names. GetMetaData always
        // returns the registered string, so labels seen by consumers follow these literals, not
        // the identifiers.
        RegisterNewCode(UdpMessagesReceived, "UdpMessagesReceived", "Count of UDP Messages received");
        RegisterNewCode(UdpMessagesSent, "UdpMessagesSent", "Count of UDP Messages sent");
        RegisterNewCode(UdpTotalDataReceived, "UdpTotalDataReceived", "Total Data received");
        RegisterNewCode(UdpTotalDataSent, "UdpTotalDataSent", "Total Data sent");
        RegisterNewCode(UdpSenderQueueSize, "UdpSenderQueueSize", "Current sender queue size");
        RegisterNewCode(UdpReceiverQueueSize, "UdpReceiverQueueSize", "Current receiver queue size");
        RegisterNewCode(PriorityMessagesReceived, "PriorityMessagesReceived", "Count of Priority Messages received");
        // Registered as PriorityMessagesDiscarded, which reverses the word order of the constant
        // DiscardedPriorityMessages.
        RegisterNewCode(DiscardedPriorityMessages, "PriorityMessagesDiscarded", "Number of priority messages discarded");

        RegisterNewCode(ConnectionStatus, "ConnectionStatus", "Connection status");
        RegisterNewCode(ConnectionRequestsSent, "ConnectionRequestsSent", "Connection request messages sent");
        RegisterNewCode(ConnectionResponsesReceived, "ConnectionResponsesReceived", "Connection response messages received");
        RegisterNewCode(ConnectionRequestTotalDataSent, "ConnectionRequestTotalDataSent", "Total connection request data sent");
        RegisterNewCode(ConnectionResponseTotalDataReceived, "ConnectionResponseTotalDataReceived", "Total connection response data received");

        RegisterNewCode(StatsRequestsSent, "StatsRequestsSent", "Stats request messages sent");
        RegisterNewCode(StatsResponsesReceived, "StatsResponsesReceived", "Stats responses received");
        RegisterNewCode(StatsRequestTotalDataSent, "StatsRequestTotalDataSent", "Total stats message Data sent");
        RegisterNewCode(StatsResponseTotalDataReceived, "StatsResponseTotalDataReceived", "Total stats message data received");

        RegisterNewCode(StatusMessagesReceived, "StatusMessagesReceived", "Status messages received");
        RegisterNewCode(StatusMessageTotalDataReceived, "StatusMessageTotalDataReceived", "Total status message data received");

        RegisterNewCode(DataRequestMessageTotalDataSent, "DataRequestMessageTotalDataSent", "Total Data sent for data requests");
        RegisterNewCode(DataResponseMessageTotalDataReceived, "DataResponseMessageTotalDataReceived", "Total Data received from data responses");

        // Both display names put Data first (DataInvalidMessagesReceived,
        // DataDuplicateMessagesReceived), while the constants name the message kind first.
        RegisterNewCode(InvalidDataMessagesReceived, "DataInvalidMessagesReceived", "Invalid data messages received");
        RegisterNewCode(DuplicateDataMessagesReceived, "DataDuplicateMessagesReceived", "Number of Duplicate data messages received");

        RegisterNewCode(DataRequestMessagesSent, "DataRequestMessagesSent", "Data messages sent");
        // The label for "%DRMSS%" is the literal DataRequestMessageSize given here, whatever the
        // constant is called.
        RegisterNewCode(DataRequestMessageCount, "DataRequestMessageSize", "Data message request count");
        RegisterNewCode(DataRequestMaskSize, "DataRequestMaskSize", "Data message request mask size");
        RegisterNewCode(DataResponsesReceived, "DataResponsesReceived", "Data response messages received");

        RegisterNewCode(QuadDataMessagesReceived, "QuadDataMessagesReceived", "Count of Data Messages received");
        // ProcessedQuads and DiscardedQuads are registered as QuadsProcessed and QuadsDiscarded,
        // with the order of the two words reversed.
        RegisterNewCode(ProcessedQuads, "QuadsProcessed", "Number of quads processed");
        RegisterNewCode(DiscardedQuads, "QuadsDiscarded", "Number of quads discarded");
        RegisterNewCode(ItemsLeftInTheTelemetryBuffer, "ItemsLeftInTheTelemetryBuffer", "Items in the telemetry buffer");

        RegisterNewCode(MaskSize, "MaskSize", "Size of the LDF mask");
        RegisterNewCode(DriverName, "DriverName", "Driver name");
        RegisterNewCode(CarNumber, "CarNumber", "Car number");

        RegisterNewCode(ItemsInTheProcessingQueue, "ItemsInTheProcessingQueue", "Count of messages in the processing queue");
        RegisterNewCode(PercentageOfDataReceived, "PercentageOfDataReceived", "Percentage of data received from ADS");

        // The process and machine counters, with full-sentence descriptions. The privileged-time
        // description's spelling is stored exactly as written and returned unchanged by
        // GetMetaData.
        RegisterNewCode(PercentageProcessorTime, "PercentageProcessorTime", "Percentage of processor time for the current process.");
        RegisterNewCode(PercentPrivilegedTime, "PercentPrivilegedTime", "Percentage of priviledged processor time for the current process.");
        RegisterNewCode(PercentUserTime, "PercentUserTime", "Percentage of user processor time for the current process.");
        RegisterNewCode(PrivateBytes, "PrivateBytes", "Private Bytes is the current size, in bytes, of memory that this process has allocated that cannot be shared with other processes.");
        RegisterNewCode(BytesInAllHeaps, "BytesInAllHeaps", "This counter indicates the current memory allocated in bytes on the .NET Heaps.");
        RegisterNewCode(Generation1HeapSize, "Generation1HeapSize", "This counter indicates the current memory allocated in bytes on the .NET Generation 1 Heap.");
        RegisterNewCode(Generation2HeapSize, "Generation2HeapSize", "This counter indicates the current memory allocated in bytes on the .NET Generation 2 Heap.");
        RegisterNewCode(Generation1Collections, "Generation1Collections", "This counter indicates the number of .NET Generation 1 garbage collections.");
        RegisterNewCode(Generation2Collections, "Generation2Collections", "This counter indicates the number of .NET Generation 2 garbage collections.");
        RegisterNewCode(LargeObjectHeapSize, "LargeObjectHeapSize", "This counter indicates the current memory allocated in bytes on the .NET Large Object Heap.");
        RegisterNewCode(PercentageGarbageCollectionTime, "PercentageGarbageCollectionTime", "This counter indicates the current percentage of time spent in .NET garbage collection.");
        RegisterNewCode(ProcessorQueueLength, "ProcessorQueueLength", "This counter indicates the current processor queue length.");
        RegisterNewCode(PageFaults, "PageFaults", "This counter indicates the current memory page faults.");
        RegisterNewCode(PagesInput, "PagesInput", "This counter indicates the current memory pages input.");
        RegisterNewCode(CurrentDiskQueueLengthCDrive, "CurrentDiskQueueLengthCDrive", "This counter indicates the current disk queue length for the C: drive.");
        RegisterNewCode(DiskIdleTimeCDrive, "DiskIdleTimeCDrive", "This counter indicates the current disk idle time for the C: drive.");
        RegisterNewCode(CurrentDiskQueueLengthDDrive, "CurrentDiskQueueLengthDDrive", "This counter indicates the current disk queue length for the D: drive.");
        RegisterNewCode(DiskIdleTimeDDrive, "DiskIdleTimeDDrive", "This counter indicates the current disk idle time for the D: drive.");
        RegisterNewCode(BufferCacheHitRatio, "BufferCacheHitRatio", "This counter indicates the current buffer cache hit ratio for SQL Server.");
        RegisterNewCode(ProcessesBlocked, "ProcessesBlocked", "This counter indicates the current number of processes blocked in SQL Server.");
        RegisterNewCode(WorkingSet, "WorkingSet", "The current working set of memory for SQL Race Server");
        RegisterNewCode(LockWaits, "LockWaits", "This counter indicates the current number of waiting locks in SQL Server.");

        // The IO counters are registered under ProcessIO-prefixed names, such as
        // ProcessIODataBytes, not under the CurrentIo...PerSecond constant names. A consumer that
        // matches on display names must use these.
        RegisterNewCode(CurrentIoDataBytesPerSecond, "ProcessIODataBytes", "IO Data Bytes/sec.");
        RegisterNewCode(CurrentIoReadBytesPerSecond, "ProcessIOReadBytes", "IO Read Bytes/sec.");
        RegisterNewCode(CurrentIoWriteBytesPerSecond, "ProcessIOWriteBytes", "IO Write Bytes/sec.");
        RegisterNewCode(CurrentIoReadOperationsPerSecond, "ProcessIOReadOperations", "IO Read Operations/sec.");
        RegisterNewCode(CurrentIoWriteOperationsPerSecond, "ProcessIOWriteOperations", "IO Write Operations/sec.");
        RegisterNewCode(CurrentIoDataOperationsPerSecond, "ProcessIODataOperations", "IO Data Operations/sec.");

        // sqlrace.dataservices
        RegisterNewCode(DataAddPeriodicCalls, "DataAddPeriodicCalls", "Count of calls to add periodic data");
        // The data-services pairs: each "Calls" entry counts add invocations, and the matching
        // "Total...Added" entry accumulates the amount added to the session.
        RegisterNewCode(DataTotalPeriodicAdded, "DataTotalPeriodicAdded", "Total of periodic data added to session");
        RegisterNewCode(DataAddSubSampledCalls, "DataAddSubSampledCalls", "Count of calls to add sub-sampled data");
        RegisterNewCode(DataTotalSubSampledAdded, "DataTotalSubSampledAdded", "Total of sub-sampled data added to session");
        RegisterNewCode(DataAddSynchroCalls, "DataAddSynchroCalls", "Count of calls to add Synchro data");
        RegisterNewCode(DataTotalSynchroAdded, "DataTotalSynchroAdded", "Total of Synchro data added to session");
        RegisterNewCode(DataAddRowDataCalls, "DataAddRowDataCalls", "Count of calls to add Row data");
        RegisterNewCode(DataTotalRowDataAdded, "DataTotalRowDataAdded", "Total of Row data added to session");
        RegisterNewCode(DataAddScalarDataCalls, "DataAddScalarDataCalls", "Count of calls to add  scalar data");
        RegisterNewCode(DataTotalScalarDataAdded, "DataTotalScalarDataAdded", "Total of Scalar data added to session");

        // Client-side message counters. They mirror the server-side block registered below, which
        // has the same count, last-size and total-size triple for each direction.
        RegisterNewCode(ClientInvalidMessages, "ClientInvalidMessages", "Count of errors detected in a SQL Race client instance");
        RegisterNewCode(ClientMessageExceptions, "ClientMessageExceptions", "Count of exceptions caught during message processing");
        RegisterNewCode(ClientMessagesReceived, "ClientMessagesReceived", "Count of messages received from SQL Race server");
        RegisterNewCode(ClientMessageReceivedSize, "ClientMessageReceivedSize", "Size of last message received from SQL Race server");
        RegisterNewCode(ClientMessageReceivedTotalSize, "ClientMessageReceivedTotalSize", "Total size of message data received from SQL Race server");
        RegisterNewCode(ClientMessagesSent, "ClientMessagesSent", "Count of messages sent to SQL Race server");
        RegisterNewCode(ClientMessageSentSize, "ClientMessageSentSize", "Size of last message sent to SQL Race server");
        RegisterNewCode(ClientMessageSentTotalSize, "ClientMessageSentTotalSize", "Total size of message data sent to SQL Race server");

        // -- FileStream performance counters -- //
        RegisterNewCode(FilestreamChannelDataAdded, "FilestreamChannelDataAdded", "Total number of channel data filestreams created for the session.");
        // The filestream entries are not registered in the order the constants are declared. Order
        // affects only dictionary enumeration, not which key a code hashes to.
        RegisterNewCode(FilestreamTotalChannelDataAdded, "FilestreamTotalChannelDataAdded", "Total data in channel data filestreams created for the session.");
        RegisterNewCode(FilestreamTotalEventDataAdded, "FilestreamTotalEventDataAdded", "Total data in event data filestreams created for the session.");
        RegisterNewCode(FilestreamChannelDataUpdatesAdded, "FilestreamChannelDataUpdatesAdded", "Total number of channel data update filestreams created for the session.");
        RegisterNewCode(FilestreamEventDataAdded, "FilestreamEventDataAdded", "Total number of event data filestreams created for the session.");
        RegisterNewCode(FilestreamEventDataUpdatesAdded, "FilestreamEventDataUpdatesAdded", "Total number of event data update filestreams created for the session.");
        RegisterNewCode(FilestreamWriteElapsedTime, "FilestreamWriteElapsedTime", "Elapsed time for data write to the filestream.");
        RegisterNewCode(FilestreamReadElapsedTime, "FilestreamReadElapsedTime", "Elapsed time for data read from the filestream.");

        // PRIDETIX.SqlRace.Domain - counters for the ParameterDataAccess class
        RegisterNewCode(PdaGetNextDataCalls, "PdaGetNextDataCalls", "Count of GetNextData calls for session");
        // PDA counters pair a call count with the total amount requested for each read operation.
        // GetSamplesCount and the three statistics and end-time calls have only a call count.
        RegisterNewCode(PdaGetNextDataRequested, "PdaGetNextDataRequested", "Total of data requested by GetNextData");
        RegisterNewCode(PdaGetNextSamplesCalls, "PdaGetNextSamplesCalls", "Count of GetNextSamples calls for session");
        RegisterNewCode(PdaGetNextSamplesRequested, "PdaGetNextSamplesRequested", "Total of data requested by GetNextSamples");
        RegisterNewCode(PdaGetPreviousSamplesCalls, "PdaGetPreviousSamplesCalls", "Count of GetPreviousSamples calls for session");
        RegisterNewCode(PdaGetPreviousSamplesRequested, "PdaGetPreviousSamplesRequested", "Total of data requested by GetPreviousSamples");
        RegisterNewCode(PdaGetSamplesCalls, "PdaGetSamplesCalls", "Count of GetSamples calls for session");
        RegisterNewCode(PdaGetSamplesCountCalls, "PdaGetSamplesCountCalls", "Count of GetSamplesCount calls for session");
        RegisterNewCode(PdaGetSamplesRequested, "PdaGetSamplesRequested", "Total of data requested by GetSamples");
        RegisterNewCode(PdaCreatePdaCalls, "PdaCreatePdaCalls", "Number of Pdas created");
        RegisterNewCode(PdaGetEndTimeCalls, "PdaGetEndTimeCalls", "Count of ParameterDataAccess.GetEndTime calls for session");
        RegisterNewCode(PdaGetDataStatisticsCalls, "PdaGetDataStatisticsCalls", "Count of ParameterDataAccess.GetDataStatistics calls for session");
        RegisterNewCode(PdaGetLapStatisticsCalls, "PdaGetLapStatisticsCalls", "Count of ParameterDataAccess.GetLapStatistics calls for session");

        // PRIDETIX.SqlRace.Domain PRIDETIX.SqlRace.DataSatrvices - SqlRace.DataServices
        RegisterNewCode(RowDataSegmentUpdatesFlushed, "RowDataSegmentUpdatesFlushed", "Total number of RowData segments with updates flushed .");
        RegisterNewCode(RowDataDefinitionsAdded, "RowDataDefinitionsAdded", "Number of row data definitions add to the session");
        RegisterNewCode(ScalarDataSegmentUpdatesFlushed, "ScalarDataSegmentUpdatesFlushed", "Total number of ScalarData segments with updates flushed ");
        RegisterNewCode(ScalarDataDefinitionsAdded, "ScalarDataDefinitionsAdded", "Number of scalar data definitions add to the session");

        // PRIDETIX.SqlRace.Common.SessionAgent
        RegisterNewCode(ServerErrors, "ServerErrors", "Count of errors detected in a SQL Race server instance");
        // Server-side counterparts of the client counters, plus one count for each kind of PDA or
        // session request that reaches the server message processor.
        RegisterNewCode(ServerSessions, "ServerSessions", "Count of sessions currently loaded in SQL Race server");
        RegisterNewCode(ServerSubscribedClients, "ServerSubscribedClients", "Count of clients subscribing to server sessions");
        RegisterNewCode(ServerInvalidMessages, "ServerInvalidMessages", "Count of messages that were not recognised");
        RegisterNewCode(ServerMessageExceptions, "ServerMessageExceptions", "Count of exceptions caught during message processing");
        RegisterNewCode(ServerMessagesReceived, "ServerMessagesReceived", "Count of messages received by SQL Race server");
        RegisterNewCode(ServerMessageReceivedSize, "ServerMessageReceivedSize", "Size of last message received by SQL Race server");
        RegisterNewCode(ServerMessageReceivedTotalSize, "ServerMessageReceivedTotalSize", "Total size of message data received by SQL Race server");
        RegisterNewCode(ServerMessagesSent, "ServerMessagesSent", "Count of messages sent by SQL Race server");
        RegisterNewCode(ServerMessageSentSize, "ServerMessageSentSize", "Size of last message sent by SQL Race server");
        RegisterNewCode(ServerPdaRequestDataMessages, "ServerPdaRequestDataMessages", "Count of PDA data requests to server message processor");
        RegisterNewCode(ServerPdaRequestSamplesMessages, "ServerPdaRequestSamplesMessages", "Count of PDA sample requests to server message processor");
        RegisterNewCode(ServerPdaRequestTimerangeMessages, "ServerPdaRequestTimerangeMessages", "Count of PDA timerange requests to server message processor");
        RegisterNewCode(ServerPdaRequestStatsMessages, "ServerPdaRequestStatsMessages", "Count of PDA stats requests to server message processor");
        RegisterNewCode(ServerSessionTimerangeRequestMessages, "ServerSessionTimerangeRequestMessages", "Count of session timerange requests to server message processor");
        RegisterNewCode(ServerEventDataMessages, "ServerEventDataMessages", "Count of get event data requests to server message processor");
        RegisterNewCode(ServerMessageSentTotalSize, "ServerMessageSentTotalSize", "Total size of messages sent by SQL Race server");

        // PRIDETIX.SqlRace.Domain PRIDETIX.SqlRace.Session
        RegisterNewCode(ConfigurationSets, "ConfigurationSets", "Number of configuration sets merged into session");
        RegisterNewCode(SessionChannels, "SessionChannels", "Number of channels in session");
        RegisterNewCode(SessionParameters, "SessionParameters", "Number of parameters in session");
        RegisterNewCode(SessionLaps, "SessionLaps", "Number of laps in session");
        RegisterNewCode(SessionEvents, "SessionEvents", "Number of events in session");
        RegisterNewCode(SessionAssociates, "SessionAssociates", "Number of associates in session");
        RegisterNewCode(SessionsActive, "SessionsActive", "Number of sessions currently loaded in session manager");

        // FIFO cache cumulative
        RegisterNewCode(CacheAvailable, "CacheAvailable", "Memory in cache not currently in use");
        // Cache entries. The registered descriptions mark the slot totals as measures of how well
        // the cache reuses slots.
        RegisterNewCode(CacheAllocatedOverLimit, "CacheAllocatedOverLimit", "Count of slots allocated when cache had already reached limit");
        RegisterNewCode(CacheUsed, "CacheUsed", "Cache memory currently in use");
        RegisterNewCode(CacheConfiguredSize, "CacheConfiguredSize", "Configured size for cache");
        RegisterNewCode(CacheTotalAllocated, "CacheTotalAllocated", "Total memory allocated for cache");
        RegisterNewCode(CacheTotalSlotsAllocated, "CacheTotalSlotsAllocated", "Total slots allocated");
        RegisterNewCode(CacheTotalSlotsReleased, "CacheTotalSlotsReleased", "Total slots released (measure of effectiveness of cache reuse)");
        RegisterNewCode(CacheTotalSlotsReused, "CacheTotalSlotsReused", "Total slots reused (measure of effectiveness of cache reuse)");
        RegisterNewCode(CacheTotalSlotsDiscarded, "CacheTotalSlotsDiscarded", "Total slots discarded (measure of effectiveness of cache reuse)");

        // PRIDETIX.SqlRace.Repository.SqlRace.DataServices "%SF%"
        RegisterNewCode(SlotsFlushed, "SlotsFlushed", "Number of slots flushed.");
        RegisterNewCode(SlotFlushingCount, "SlotFlushingCount", "Count of times we start a flush.");
        RegisterNewCode(SlotDataFlushed, "SlotDataFlushed", "Total amount of slot data flushed (measures uncompressed data).");
        RegisterNewCode(SlotsRepopulatedCount, "SlotsRepopulatedCount", "Count of slot which are repopulated.");

        // Slot local information
        RegisterNewCode(SystemTime, "SystemTime", "Internal SQL Race system timer used for tracking slot staleness.");
        RegisterNewCode(CurrentSlotCount, "CurrentSlotCount", "Current count of slots in memory manager.");

        // Timing entries for session loading and message serialisation. From here several display
        // names contain spaces.
        RegisterNewCode(RemoteSessionManagerRepositoryLoadSession, "RemoteSessionManagerRepositoryLoadSession", "Session load time.");
        RegisterNewCode(LoadSessionMessageResponseSerialize, "LoadSessionMessageResponseSerialize", "Session message serialization time");
        RegisterNewCode(LoadSessionMessageResponseDeserialize, "LoadSessionMessageResponseDeserialize", "Session message deserialization time");
        RegisterNewCode(ProcessLoadSessionMessage, "ProcessLoadSessionMessage", "Time to process load session message");

        // Spaced display names such as "Close Session" take any suffix without a separator.
        // "%SCL%X" contains only the "%SCL%" key, Substring(5) gives "X", and the resulting name
        // is "Close SessionX".
        RegisterNewCode(SessionClose, "Close Session", "Session close time.");
        RegisterNewCode(SessionRebuildDataStore, "Rebuild Channel Data Store", "Session time to rebuild data store");

        RegisterNewCode(SessionManagerCreateSession, "Create Session", "Time to create session");
        RegisterNewCode(SessionManagerFindBySessionItems, "SessionManagerFindBySessionItems", "Time to find sessions.");
        RegisterNewCode(SessionManagerFindDeletedSessions, "SessionManagerFindDeletedSessions", "Time to find deleted sessions");
        RegisterNewCode(SessionManagerFindBySessionState, "SessionManagerFindBySessionState", "Time to find ");
        RegisterNewCode(SessionManagerGetSessionDataItemNames, "SessionManagerGetSessionDataItemNames", "Time to get session data item names");
        RegisterNewCode(SessionManagerGetSessionDataItemDefinitions, "SessionManagerGetSessionDataItemDefinitions", "Time to get session data item definitions");
        RegisterNewCode(SessionManagerFind, "SessionManagerFind", "Time to find sessions");
        RegisterNewCode(SessionManagerLoadAssociatesForSession, "SessionManagerLoadAssociatesForSession", "Time to load associates");
        RegisterNewCode(SessionManagerLoadMultipleSessions, "SessionManagerLoadMultipleSessions", "Time to load multiple sessions");
        RegisterNewCode(SessionManagerLoadSession, "Load Session", "Session load time");
        RegisterNewCode(SessionManagerDeleteSession, "SessionManagerDeleteSession", "Time to delete session");
        RegisterNewCode(SessionManagerUndeleteSession, "SessionManagerUndeleteSession", "Time to undelete session");
        RegisterNewCode(SessionManagerRemoveSession, "SessionManagerRemoveSession", "Time to remove session");

        // The display name uses SessionQueryManager, while the constant uses SessionQueryService.
        RegisterNewCode(SessionQueryServiceFindSessions, "SessionQueryManagerFindSessions", "Time to find sessions");
        RegisterNewCode(SessionQueryServiceGetResultsCount, "SessionQueryServiceGetResultsCount", "Time to get session results count");

        RegisterNewCode(FunctionManagerBuildFunction, "FunctionManagerBuildFunction", "Time to build a function");

        // The thirty execution-timing entries cover plain, virtual and function PDAs for both
        // GetNextData and GetSamples. Each of these combinations has an average, a maximum, a
        // minimum, a call count and a samples-requested code, and the descriptions tie the last
        // two to a sampling period.
        RegisterNewCode(PdaExecutionTimingsGetNextDataAverage, "PdaExecutionTimingsGetNextDataAverage", "Average Execution Time For PDA GetNextData");
        RegisterNewCode(PdaExecutionTimingsGetNextDataMaximum, "PdaExecutionTimingsGetNextDataMaximum", "Maximum Execution Time For PDA GetNextData");
        RegisterNewCode(PdaExecutionTimingsGetNextDataMinimum, "PdaExecutionTimingsGetNextDataMinimum", "Minimum Execution Time For PDA GetNextData");
        RegisterNewCode(PdaExecutionTimingsGetNextDataCallsCount, "PdaExecutionTimingsGetNextDataCallsCount", "Count in This Sampling Period For PDA GetNextData");
        RegisterNewCode(PdaExecutionTimingsGetNextDataSamplesRequested, "PdaExecutionTimingsGetNextDataSamplesRequested", "Samples Requested in This Sampling Period For PDA GetNextData");
        RegisterNewCode(VirtualPdaExecutionTimingsGetNextDataAverage, "VirtualPdaExecutionTimingsGetNextDataAverage", "Average Execution Time For Virtual PDA GetNextData");
        RegisterNewCode(VirtualPdaExecutionTimingsGetNextDataMaximum, "VirtualPdaExecutionTimingsGetNextDataMaximum", "Maximum Execution Time For Virtual PDA GetNextData");
        RegisterNewCode(VirtualPdaExecutionTimingsGetNextDataMinimum, "VirtualPdaExecutionTimingsGetNextDataMinimum", "Minimum Execution Time For Virtual PDA GetNextData");
        RegisterNewCode(VirtualPdaExecutionTimingsGetNextDataCallsCount, "VirtualPdaExecutionTimingsGetNextDataCallsCount", "Count in This Sampling Period For Virtual PDA GetNextData");
        RegisterNewCode(VirtualPdaExecutionTimingsGetNextDataSamplesRequested, "VirtualPdaExecutionTimingsGetNextDataSamplesRequested", "Samples Requested in This Sampling Period For Virtual PDA GetNextData");
        RegisterNewCode(FunctionPdaExecutionTimingsGetNextDataAverage, "FunctionPdaExecutionTimingsGetNextDataAverage", "Average Execution Time For Function PDA GetNextData");
        RegisterNewCode(FunctionPdaExecutionTimingsGetNextDataMaximum, "FunctionPdaExecutionTimingsGetNextDataMaximum", "Maximum Execution Time For Function PDA GetNextData");
        RegisterNewCode(FunctionPdaExecutionTimingsGetNextDataMinimum, "FunctionPdaExecutionTimingsGetNextDataMinimum", "Minimum Execution Time For Function PDA GetNextData");
        RegisterNewCode(FunctionPdaExecutionTimingsGetNextDataCallsCount, "FunctionPdaExecutionTimingsGetNextDataCallsCount", "Count in This Sampling Period For Function PDA GetNextData");
        RegisterNewCode(FunctionPdaExecutionTimingsGetNextDataSamplesRequested, "FunctionPdaExecutionTimingsGetNextDataSamplesRequested", "Samples Requested in This Sampling Period For Function PDA GetNextData");

        // The GetSamples display names are spelled with "Executiontimings" (lower-case t), while
        // the GetNextData names above use "ExecutionTimings". Display-name matching must follow
        // each spelling as registered.
        RegisterNewCode(PdaExecutionTimingsGetSamplesAverage, "PdaExecutiontimingsGetSamplesAverage", "Average Execution Time For PDA GetSamples");
        RegisterNewCode(PdaExecutionTimingsGetSamplesMaximum, "PdaExecutiontimingsGetSamplesMaximum", "Maximum Execution Time For PDA GetSamples");
        RegisterNewCode(PdaExecutionTimingsGetSamplesMinimum, "PdaExecutiontimingsGetSamplesMinimum", "Minimum Execution Time For PDA GetSamples");
        RegisterNewCode(PdaExecutionTimingsGetSamplesCallsCount, "PdaExecutiontimingsGetSamplesCallsCount", "Count in This Sampling Period For PDA GetSamples");
        RegisterNewCode(PdaExecutionTimingsGetSamplesSamplesRequested, "PdaExecutiontimingsGetSamplesSamplesRequested", "Samples Requested in This Sampling Period For PDA GetSamples");
        RegisterNewCode(VirtualPdaExecutionTimingsGetSamplesAverage, "VirtualPdaExecutiontimingsGetSamplesAverage", "Average Execution Time For Virtual PDA GetSamples");
        RegisterNewCode(VirtualPdaExecutionTimingsGetSamplesMaximum, "VirtualPdaExecutiontimingsGetSamplesMaximum", "Maximum Execution Time For Virtual PDA GetSamples");
        RegisterNewCode(VirtualPdaExecutionTimingsGetSamplesMinimum, "VirtualPdaExecutiontimingsGetSamplesMinimum", "Minimum Execution Time For Virtual PDA GetSamples");
        RegisterNewCode(VirtualPdaExecutionTimingsGetSamplesCallsCount, "VirtualPdaExecutiontimingsGetSamplesCallsCount", "Count in This Sampling Period For Virtual PDA GetSamples");
        RegisterNewCode(VirtualPdaExecutionTimingsGetSamplesSamplesRequested, "VirtualPdaExecutiontimingsGetSamplesSamplesRequested", "Samples Requested in This Sampling Period For Virtual PDA GetSamples");
        RegisterNewCode(FunctionPdaExecutionTimingsGetSamplesAverage, "FunctionPdaExecutiontimingsGetSamplesAverage", "Average Execution Time For Function PDA GetSamples");
        RegisterNewCode(FunctionPdaExecutionTimingsGetSamplesMaximum, "FunctionPdaExecutiontimingsGetSamplesMaximum", "Maximum Execution Time For Function PDA GetSamples");
        RegisterNewCode(FunctionPdaExecutionTimingsGetSamplesMinimum, "FunctionPdaExecutiontimingsGetSamplesMinimum", "Minimum Execution Time For Function PDA GetSamples");
        RegisterNewCode(FunctionPdaExecutionTimingsGetSamplesCallsCount, "FunctionPdaExecutiontimingsGetSamplesCallsCount", "Count in This Sampling Period For Function PDA GetSamples");
        RegisterNewCode(FunctionPdaExecutionTimingsGetSamplesSamplesRequested, "FunctionPdaExecutiontimingsGetSamplesSamplesRequested", "Samples Requested in This Sampling Period For Function PDA GetSamples");

        // PRIDETIX.Session allocation drop spot
        RegisterNewCode(RowDataSegmentAllocated, "RowDataSegmentAllocated", "Row Data Segments Allocated");

        // SqlRace.DataAggregation
        RegisterNewCode(PgvProcessedCount, "PgvProcessedCount", "Total number of Pgv processed for the session so far");
        // Data-aggregation entries. The Count entries are described as running totals for the
        // session, while the two ID entries hold the most recent item.
        RegisterNewCode(ConfigProcessedCount, "ConfigProcessedCount", "Total number of Config processed for the session so far");
        RegisterNewCode(PgvProcessedID, "PgvProcessedID", "The Pgv version processed just now");
        RegisterNewCode(ConfigProcessedID, "ConfigProcessedID", "The Config processed just now");
        RegisterNewCode(PgvFoundCount, "PgvFoundCount", "Pgv file found by the file finder");
        RegisterNewCode(ConfigFoundCount, "ConfigFoundCount", "Config file found by the file finder");
        RegisterNewCode(PgvRequestToAdsCount, "PgvRequestToAdsCount", "Pgv request sent to ADS once the pgv is identified to be missing");
        RegisterNewCode(PgvFileFoundCount, "PgvFileFoundCount", "Pgv files found by file finder in logging config processing data service at the startup of the SQLRace server");
        RegisterNewCode(PgvFileNotFoundCount, "PgvFileNotFoundCount", "Pgv files couldn't be found by file finder");
        RegisterNewCode(CurrentDataRate, "CurrentDataRate", "Current Data Rate into this recorder");

        // PRIDETIX.SqlRace.Session Sessions
        RegisterNewCode(MonitoredSessionsCount, "MonitoredSessionsCount", "Monitored Sessions Count");
        // Session data-source entries. Their display names match the constants, apart from the
        // spaced name at SessionMonitorDataRetrievalElapsed.
        RegisterNewCode(ConnectedClientsCount, "ConnectedClientsCount", "Connected Clients Count");
        RegisterNewCode(PdaDataSourceCreatedCount, "PdaDataSourceCreatedCount", "Pda Data Source Count");
        RegisterNewCode(SessionDataItemDataSourceCount, "SessionDataItemDataSourceCount", "Session Data Item Data Source Count");
        RegisterNewCode(SessionPropertyDataSourceCount, "SessionPropertyDataSourceCount", "Session Property Data Source Count");
        RegisterNewCode(UnknownDataSourceCount, "UnknownDataSourceCount", "Unknown Data Source Count");
        RegisterNewCode(DataMessagesSentCount, "DataMessagesSentCount", "Data Messages Sent Count");
        RegisterNewCode(MetaDataMessagesSentCount, "MetaDataMessagesSentCount", "Session MetaData Messages Sent Count");
        RegisterNewCode(DataMessagesSentSize, "DataMessagesSentSize", "Data Messages Sent Size");
        RegisterNewCode(MetaDataMessagesSentSize, "MetaDataMessagesSentSize", "Session Meta Data Messages Sent Size");
        RegisterNewCode(MessagesReceivedCount, "MessagesReceivedCount", "Messages Received Count");
        RegisterNewCode(MessagesReceivedSize, "MessagesReceivedSize", "Messages Received Size");
        RegisterNewCode(SessionMonitorDataRetrievalElapsed, "SessionMonitor DataRetreival", "Time taken to retreive data for each Live Session");
        // The deferred-request entries are registered together here, although their constants are
        // declared in two blocks. CurrentNumberOfTimeRangesInMemory is registered under the
        // shorter name NumberOfTimeRanges.
        RegisterNewCode(CurrentNumberOfTimeRangesInMemory, "NumberOfTimeRanges", "Current number of time ranges in memory for this parameter");
        RegisterNewCode(RequestFilteringTime, "RequestFilteringTime", "Time taken to process request and add to the processing queue");
        RegisterNewCode(TotalDataRequestsProcessed, "TotalDataRequestsProcessed", "Total number of requests processed for this parameter");
        RegisterNewCode(NumberOfRangesRequested, "NumberOfRangesRequested", "Number of ranges requested in last process");
        RegisterNewCode(TimeRangeOfRangesRequested, "TimeRangeOfRangesRequested", "Previous time range of the last request actually requested");
        RegisterNewCode(TotalDataRequestsIgnored, "TotalDataRequestsIgnored", "Number of ranges requested that are ignored and not processed");
        RegisterNewCode(DeferredDataRequestsInQueue, "DeferredDataRequestsInQueue", "The number of deferred data requests in a queue, awaiting execution");
        RegisterNewCode(DeferredDataRequestTimeInQueue, "DeferredDataRequestTimeInQueue", "The time that deferred data requests spend in a queue, awaiting execution");
        RegisterNewCode(DeferredDataRequestAverageExecutionDurationPerSample, "DeferredDataRequestAverageExecutionDurationPerSample", "Average time taken to compute one sample of a deferred data request");
        RegisterNewCode(DeferredDataRequestExecutionDuration, "DeferredDataRequestExecutionDuration", "Time taken to execute a deferred data request");
        RegisterNewCode(SamplesGeneratedFromDeferredDataRequest, "SamplesGeneratedFromDeferredDataRequest", "Number of samples generated from a deferred data request");
        RegisterNewCode(DeferredDataResultProcessorTotalDataProcessed, "DeferredDataResultProcessorTotalDataProcessed", "Total amount of data written to all Sessions by the DeferredDataResultProcessor");

        // SqlRace.FunctionService
        RegisterNewCode(FunctionExecutionDuration, "FunctionExecutionDuration", "Time taken to execute a function");

        // SqlRace.ReflectorSession
        RegisterNewCode(SessionLoadSessionConfiguration, "Load Session Configuration", "Time taken to load all configuration cets required for the session");
        // The remaining entries use spaced display names such as "Merge ConfigurationSet", so
        // labels from GetMetaData for these codes do not match the constant names.
        RegisterNewCode(SessionMergeConfigurationSet, "Merge ConfigurationSet", "Time taken to merge a configuration set");
        RegisterNewCode(SessionApplyRdaForParameters, "Apply RDA For Parameters", "Time taken to apply RDA for Parameters");
        RegisterNewCode(SessionApplyRdaForVirtualParameters, "Apply RDA For Virtual Parameters", "Time taken to apply RDA for Virtual Parameters");
        RegisterNewCode(SessionApplyRdaForEvents, "Apply Rda For Events", "Time taken to apply RDA for Events");
        RegisterNewCode(SessionLoadLoggingConfigurationSet, "Load Logging ConfigurationSet", "Time taken to load a Logging Configuration Set");
        RegisterNewCode(SessionLoadRowConfigurationSet, "Load Row ConfigurationSet", "Time taken to load a Row Configuration Set");
        RegisterNewCode(SessionLoadConfiguration, "Load ConfigurationSet", "Time taken to load an individual configuration set from the DB");
        RegisterNewCode(SessionAddUnlocklistChecksum, "Add Unlocklist Checksum", "Time taken to add and apply RDA Unlock List Checksum for an application group");
    }

    /// <summary>
    /// Builds the three-level group path for one metrics source: the machine name tagged with
    /// MetricsGroupKey, then the process id, then the context identifier. For example, ("HOST1",
    /// "1234", "Ctx") gives ["%GL%HOST1", "1234", "Ctx"]. A null machineName concatenates as empty
    /// text, leaving just the marker. The other two arguments are stored unchanged, null included.
    /// </summary>
    public static List<string> BuildGroupNames(string machineName, string processId, string contextIdentifier)
    {
        // The order is a contract with RebuildGroupNames, which reads index 0 as the tagged
        // machine, index 1 as the process and index 2 as the context.
        return new List<string> { MetricsGroupKey + machineName, processId, contextIdentifier };
    }

    /// <summary>
    /// Turns a tagged list from BuildGroupNames into three display titles, each nested under a root
    /// title for the machine. A list whose first entry lacks the marker is returned as the same
    /// list object, unchanged. An empty list throws ArgumentOutOfRangeException at groups[0], a
    /// null first entry throws NullReferenceException, and a tagged list with fewer than three
    /// entries throws ArgumentOutOfRangeException when building the titles.
    /// </summary>
    public static List<string> RebuildGroupNames(List<string> groups)
    {
        // Ordinal, case-sensitive containment. The Substring below drops the first
        // MetricsGroupKey.Length (four) characters, which for a list from BuildGroupNames are
        // exactly the marker.
        if (groups[0].Contains(MetricsGroupKey))
        {
            // With "%GL%HOST1", Substring(4) yields "HOST1" and rootGroup becomes "SQL Race
            // Metrics for HOST1".
            string rootGroup = string.Format("SQL Race Metrics for {0}", groups[0].Substring(MetricsGroupKey.Length));
            // Continuing the example with process "1234" and context "Ctx", the entries are the
            // root, "_Process 1234:SQL Race Metrics for HOST1" and "_Process 1234_Ctx:SQL Race
            // Metrics for HOST1". Because each title ends with the root, the same process id on
            // two machines gives different titles. Only the first three input entries are read;
            // any further ones are dropped from the new list.
            return new List<string>
            {
                rootGroup,
                string.Format("_Process {0}:{1}", groups[1], rootGroup),
                string.Format("_Process {0}_{1}:{2}", groups[1], groups[2], rootGroup)
            };
        }

        // The caller's list is returned as it is, not a copy, so later changes to the result also
        // change the argument.
        return groups;
    }
    /// <summary>
    /// Gets the name and description registered for the counter code, with any suffix of the code appended to the name
    /// </summary>
    public static KeyValuePair<string, string> GetMetaData(string code)
    {
        // Holds the matched entry's stored name and description while the suffixed result is
        // built, and the empty default when nothing matches.
        KeyValuePair<string,string> kvp;
        // The lock covers the whole scan, because adding to a Dictionary while it is being
        // enumerated makes the enumerator throw InvalidOperationException. Returning from inside
        // the lock block still releases the lock.
        lock (Locker)
        {

            // A linear scan over every registered code, not a hash lookup, which is what lets a
            // code with extra text around it still match. Cost grows with the size of the table,
            // and the first matching key in enumeration order wins.
            foreach (KeyValuePair<string, KeyValuePair<string, string>> k in CountersLookup)
            {
                // Ordinal, case-sensitive containment, so text may come before or after the
                // registered token. A null code throws NullReferenceException here, and an empty
                // code contains no key and falls through to the default below.
                if (code.Contains(k.Key))
                {
                    kvp = k.Value;
                    // The suffix is everything after the first k.Key.Length characters of code.
                    // For "%PGNDC%Session1" the seven-character key "%PGNDC%" matches,
                    // Substring(7) is "Session1", and the result is
                    // ("PdaGetNextDataCallsSession1", "Count of GetNextData calls for session").
                    // An exact code such as "%PGNDC%" gives an empty suffix and just the
                    // registered name.
                    return new KeyValuePair<string, string>(string.Format("{0}{1}", kvp.Key, code.Substring(k.Key.Length)), kvp.Value);
                }
            }

            // No registered code occurs in the argument. The default pair has both Key and Value
            // null, not empty strings, so callers that use the name must handle null.
            kvp = new KeyValuePair<string, string>();
        }
        return kvp;
    }
}
