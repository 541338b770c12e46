namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// Marks the start of a session in the packet flow.
    /// </summary>
    public class SessionStartDto : PacketDto
    {
        public SessionStartDto(string dataSource, string sessionKey) : base(dataSource, sessionKey)
        {
        }
    }
}
