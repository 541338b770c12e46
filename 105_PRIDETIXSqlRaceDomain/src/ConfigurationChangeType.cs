namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Which SQL Race setting changed.
    /// </summary>
    public enum ConfigurationChangeType
    {
        LoggerLevel,
        EnableMetricsLoggingChanged,
        MetricsLoggerIPEndPointChanged
    }
}
