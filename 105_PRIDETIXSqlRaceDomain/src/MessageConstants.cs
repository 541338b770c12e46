namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Message format versions for the remoting messages whose serializers are picked by version;
    /// client and server both read them from here, so a later layout takes the next number.
    /// </summary>
    internal static class MessageConstants
    {
        public const int PDA_MINIMUM_SAMPLE_INTERVAL_REQUEST_VERSION = 0;
        public const int PDA_MINIMUM_SAMPLE_INTERVAL_REQUEST_VERSIONV1 = 1;
        public const int PDA_MAXIMUM_SAMPLE_INTERVAL_REQUEST_VERSION = 0;
        public const int PDA_MAXIMUM_SAMPLE_INTERVAL_RESPONSE_VERSION = 0;
        public const int PDA_MINIMUM_FREQUENCY_REQUEST_VERSION = 0;
        public const int PDA_MINIMUM_FREQUENCY_RESPONSE_VERSION = 0;
        public const int PDA_MAXIMUM_FREQUENCY_REQUEST_VERSION = 0;
        public const int PDA_MAXIMUM_FREQUENCY_RESPONSE_VERSION = 0;
        public const int MARK_SESSION_AS_TRANSIENT_MESSAGE_VERSION = 0;
        public const int MARK_SESSION_AS_TRANSIENT_MESSAGE_VERSION2 = 1;
    }
}
