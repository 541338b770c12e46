/*
 * Adapts one wrapped logger to two logger interfaces, so a single object can satisfy both. Debug,
 * error, info and warning calls pass the message unchanged to the wrapped logger. Trace goes
 * around the wrapper to its AtlasLogger property.
 */
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

using ZenteRix.Plugins.Recorders.Common.Helpers;

using MELRONIX.DataPlatforms.Abstractions.Logging;

namespace ZenteRix.Plugins.StreamApiRecorder.Helpers
{
    internal class SupportLibLoggerToAtlasLogger : ISupportLibLogger, MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions.ILogger
    {
        /// <summary>
        /// Set once in the constructor and not checked for null, so passing null makes every later
        /// log call throw.
        /// </summary>
        private readonly ISecuLoggerToAtlasLogger secuLoggerToAtlasLogger;

        public SupportLibLoggerToAtlasLogger(ISecuLoggerToAtlasLogger secuLoggerToAtlasLogger)
        {
            this.secuLoggerToAtlasLogger = secuLoggerToAtlasLogger;
        }

        public void Debug(string message)
        {
            secuLoggerToAtlasLogger.Debug(message);
        }

        public void Error(string message)
        {
            secuLoggerToAtlasLogger.Error(message);
        }

        public void Info(string message)
        {
            secuLoggerToAtlasLogger.Info(message);
        }

        public void Warning(string message)
        {
            secuLoggerToAtlasLogger.Warning(message);
        }

        /// <summary>
        /// Trace writes directly to the underlying host logger.
        /// </summary>
        public void Trace(string message)
        {
            secuLoggerToAtlasLogger.AtlasLogger.Trace(message);
        }
    }
}
