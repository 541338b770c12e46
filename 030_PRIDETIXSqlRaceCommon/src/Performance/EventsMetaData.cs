/*
 * Constants that label metric events: the first class names the groups (recording, configuration
 * processing, application exceptions), and the second names the individual events logged within
 * them.
 */
namespace PRIDETIX.SqlRace.Common.Performance
{
    internal static class EventsMetaDataGroups
    {
		#region Constants

	    public const string Recording = "Recording";
        public const string ConfigurationProcessing = "Configuration Processing";
        public const string ApplicationExceptions = "Application Exceptions";

	    #endregion
    }

    /// <summary>
    /// Event names are grouped by subject: first packets received and handled exceptions,
    /// logging-configuration outcomes, PGV processing, and recorder start and stop.
    /// </summary>
    internal static class EventsMetaDataNames
    {
	    #region Constants

	    public const string FirstDataPacketReceived = "First Data Packet Received";
        public const string FirstPriorityPacketReceived = "First Priority Packet Received";
        public const string HandledException = "Handled Exception";

        public const string LoggingConfigProcessed = "Processed Logging Config";
        public const string LoggingConfigProcessingFailed = "Failed Processing Logging Config";

        /// <summary>
        /// These PGV names pair a source, ADS or file, with an outcome, while the two below record
        /// exclusion and failure; the strings are human-readable with spaces and mixed case, so
        /// anything matching on them must use them exactly as written.
        /// </summary>
        public const string PgvProcessedFromAds = "Processed PGV from ADS";
        public const string PgvProcessedFromFile = "Processed PGV from file";
        public const string PgvRequestedFromAds = "Requested PGV From ADS";
        public const string PgvUsed = "Using PGV";

        public const string PgvExcluded = "Excluded PGV";
        public const string PgvProcessingFailed = "Failed Processing PGV";

        public const string StoppingRecorder = "Stopping Recorder";
        public const string StartingRecorder = "Starting Recorder";

	    #endregion
    }
}
