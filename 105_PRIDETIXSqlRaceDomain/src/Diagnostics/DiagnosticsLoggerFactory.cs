/*
 * Builds diagnostics loggers: a NullDataLogger that does nothing when logging is off, and a
 * file-backed DiagnosticsLoggerService otherwise. All calls share one settings provider, created
 * when the class is first used.
 */
using System;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.Diagnostics
{
    internal static class DiagnosticsLoggerFactory
    {
        private static readonly IProvideDiagnosticLoggerSettings Settings = new DiagnosticLoggerSettingsProvider();

        /// <summary>
        /// Static and overwritten by every Create call, so it holds only the most recent caller's
        /// choice, across all callers.
        /// </summary>
        public static bool Enabled { get; private set; }

        public static IDiagnosticsLoggerService Create(Guid context, string loggerName, bool enabled)
        {
            Enabled = enabled;

            if (!enabled)
            {
                return new NullDataLogger();
            }

            return new DiagnosticsLoggerService(context, Settings, loggerName);
        }

        public static IDiagnosticsLoggerService Create(Guid context, string loggerName)
        {
            // Whether the logger is enabled comes from the configured entry for loggerName; a name
            // with no entry gives the null logger.
            return Create(context, loggerName, Settings.LoggingEnabled(loggerName));
        }
    }
}
