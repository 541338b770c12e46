namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// What a logger records: the logging configurations of its applications and the row channel
    /// mappings they give.
    /// </summary>
    internal sealed class LoggingConfiguration
    {
    }
}
