namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// Marks the end of a session in the packet flow.
    /// </summary>
    public class SessionEndDto : PacketDto
    {
        public SessionEndDto(string dataSource, string sessionKey) : base(dataSource, sessionKey)
        {
        }
    }
}
