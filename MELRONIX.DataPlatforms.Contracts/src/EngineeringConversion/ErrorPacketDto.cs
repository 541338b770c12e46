using MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations;

namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// An error report. No field is checked, and TimeSinceEpoch carries no unit in its name, unlike
    /// the nanosecond fields of the other packets.
    /// </summary>
    public class ErrorPacketDto : PacketDto
    {
        public ErrorPacketDto(string dataSource, string sessionKey, string identifier, ulong timeSinceEpoch, string appName,
            string group, string name, string description, ErrorType type, ErrorStatus status) : base(dataSource, sessionKey)
        {
            Identifier = identifier;
            TimeSinceEpoch = timeSinceEpoch;
            AppName = appName;
            Group = group;
            Name = name;
            Description = description;
            Type = type;
            Status = status;
        }

        public string Identifier { get; }
        public ulong TimeSinceEpoch { get; }
        public string AppName { get; }
        public string Group { get; }
        public string Name { get; }
        public string Description { get; }
        public ErrorType Type { get; }
        public ErrorStatus Status { get; }
    }
}
