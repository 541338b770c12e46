namespace PRIDETIX.SqlRace.Common
{
    /// <summary>
    /// Severity of a logger event, from least to most severe.
    /// </summary>
    public enum LoggerEventType
    {
        Verbose,
        Information,
        Warning,
        Error
    }
}
