/*
 * Reads diagnostic logger settings once, at construction: the log folder from the environment info
 * provider and the named configuration section. It then answers whether a logger with a given key
 * is enabled.
 */
using System.Configuration;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.Diagnostics
{
    internal class DiagnosticLoggerSettingsProvider : IProvideDiagnosticLoggerSettings
    {
        private readonly DiagnosticsConfigurationSection configuration;
        private readonly string logFilePath;

        public DiagnosticLoggerSettingsProvider()
        {
            // Any failure is logged and swallowed, leaving the path and section null. The section
            // is also null when it is absent or of another type, because of the as cast. With a
            // null section, LoggingEnabled reports every logger as disabled.
            try
            {
                logFilePath = SqlRaceEnvironmentInfoProvider.Instance.LogFolder;
                configuration = ConfigurationManager.GetSection("PRIDETIX.Diagnostics.Logger.Section") as DiagnosticsConfigurationSection;
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
            }
        }

        public string LogFilePath
        {
            get { return logFilePath; }
        }

        public bool LoggingEnabled(string loggerKey)
        {
            // A logger key absent from the section makes the indexer return null, and that logger
            // counts as disabled.
            return configuration != null && configuration.Loggers[loggerKey] != null && configuration.Loggers[loggerKey].Enabled;
        }
    }
}
