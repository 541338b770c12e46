namespace ZenteRix.Plugins.TelraVex.Constants
{
    using Configuration;

    /// <summary>
    /// JSON property names of the incoming messages, default timeouts and the server connections
    /// seeded into a new connections file.
    /// </summary>
    internal static class ConstantValues
    {
        // Same tag that ServerConnection reads through Resources.MessageTypeJsonTag.
        public const string TypeProperty = "msgType_t";

        // Nanoseconds since midnight of the message's data; the Unix-millisecond send time that
        // ServerConnection reads for the day offset is under Resources.Timestamp.
        public const string TimestampProperty = "time_t";

        public const string IdProperty = "id_t";

        public const string InfoProperty = "info_t";

        public const string SourceProperty = "source_t";

        public const string AMBBraffordProperty = "ambBraffordSerial_t";

        public const string CarModelnameProperty = "carModelName_t";

        public const string CarNumberProperty = "carNumber_t";

        public const string CurrentEventProperty = "currentEvent_t";

        public const string CurrentRunProperty = "currentRun_t";

        public const string DriverProperty = "driver_t";

        public const string OwnerProperty = "owner_t";

        public const string CrewChiefProperty = "crewChief_t";

        public const string MakeAndModelProperty = "makeAndModel_t";

        public const string EngineProperty = "engine_t";

        public const string SeriesProperty = "series_t";

        public const int DefaultConfigProcessingTimeoutSeconds = 60;

        public const int DefaultSessionCloseTimeoutSeconds = 10;

        public const string IntegrationFriendlyName = "Integration";

        public const string IntegrationUrl = "nats://integration:4222";

        public const string TrackSideFriendlyName = "Track Side";

        public const string TrackSideUrl = "nats://trackside:4222";

        public const string CloudFriendlyName = "Cloud";

        public const string CloudUrl = "nats://cloud:4222";

        // No certificate files are known for the defaults, so they connect without TLS until the
        // user sets the files in the connection editor.
        public static ELBETIAServerCredentials IntegrationServerCredentials => new ELBETIAServerCredentials();

        public static ELBETIAServerCredentials TrackSideServerCredentials => new ELBETIAServerCredentials();

        public static ELBETIAServerCredentials CloudServerCredentials => new ELBETIAServerCredentials();
    }
}
