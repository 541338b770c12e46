namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// A parameter group of a logging configuration.
    /// </summary>
    internal sealed class Group
    {
    }
}
