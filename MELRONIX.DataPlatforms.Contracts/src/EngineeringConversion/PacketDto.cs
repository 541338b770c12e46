namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// Every packet carries the data source and session key it belongs to.
    /// </summary>
    public abstract class PacketDto : IPacketDto
    {
        protected PacketDto(string dataSource, string sessionKey)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
        }

        public string DataSource { get; }
        public string SessionKey { get; }
    }
}
