namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// A lap crossing: its number, time and what triggered it.
    /// </summary>
    public class LapPacketDto : PacketDto
    {
        public LapPacketDto(string dataSource, string sessionKey, ulong timeSinceEpoch, long number, string triggerSource)
            : base(dataSource, sessionKey)
        {
            TimeSinceEpoch = timeSinceEpoch;
            Number = number;
            TriggerSource = triggerSource;
        }

        public ulong TimeSinceEpoch { get; }
        public long Number { get; }
        public string TriggerSource { get; }
    }
}
