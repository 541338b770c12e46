namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// A converted packet of one session of one data source.
    /// </summary>
    public interface IPacketDto
    {
        string DataSource { get; }
        string SessionKey { get; }
    }
}
