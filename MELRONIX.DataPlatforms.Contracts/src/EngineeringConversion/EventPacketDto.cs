namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// An event occurrence with its three raw data values.
    /// </summary>
    public class EventPacketDto : PacketDto
    {
        public EventPacketDto(string dataSource, string sessionKey, string eventIdentifier, ulong nanosecondsSinceEpoch,
            double eventData1, double eventData2, double eventData3) : base(dataSource, sessionKey)
        {
            EventIdentifier = eventIdentifier;
            NanosecondsSinceEpoch = nanosecondsSinceEpoch;
            EventData1 = eventData1;
            EventData2 = eventData2;
            EventData3 = eventData3;
        }

        public string EventIdentifier { get; }
        /// <summary>
        /// Unsigned, so it cannot hold a time before the epoch.
        /// </summary>
        public ulong NanosecondsSinceEpoch { get; }
        public double EventData1 { get; }
        public double EventData2 { get; }
        public double EventData3 { get; }
    }
}
