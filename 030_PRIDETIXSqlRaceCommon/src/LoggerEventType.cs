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
        Error,
        // Appended so the members above keep their values. Log.Write has no case for these and
        // drops them.
        Debug,
        Info,
        Critical
    }
}
