/*
 * Supplies the log file path and, for each logger key, whether logging is enabled.
 */
namespace PRIDETIX.SqlRace.Domain.Diagnostics
{
    internal interface IProvideDiagnosticLoggerSettings
    {
        string LogFilePath { get; }
        bool LoggingEnabled(string loggerKey);
    }
}
