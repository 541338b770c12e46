/*
 * Adapts the API's ILogger to the two logging interfaces this class implements by forwarding each
 * message to AtlasLogger. Debug, Error, Info and Warning forward only when the matching level is
 * enabled, and Info goes to Information. Trace forwards with no level check, so the wrapped logger
 * alone decides whether trace output is written.
 */
using ZenteRix.Api.Core.Diagnostics;

namespace ZenteRix.Plugins.Recorders.Common.Helpers
{
    public class SecuILoggerToAtlasILogger : ISecuLoggerToAtlasLogger, MELRONIX.DataPlatforms.Abstractions.Logging.ILogger
    {
        public ILogger AtlasLogger { get; }

        public SecuILoggerToAtlasILogger(ILogger atlasLogger)
        {
            this.AtlasLogger = atlasLogger;
        }


        public void Debug(string message)
        {
            if (AtlasLogger.IsDebugEnabled)
            { 
                AtlasLogger.Debug(message);
            }
        }

        public void Error(string message)
        {
            if (AtlasLogger.IsErrorEnabled)
            {
                AtlasLogger.Error(message);
            }
        }

        public void Info(string message)
        {
            if (AtlasLogger.IsInformationEnabled)
            {
                AtlasLogger.Information(message);
            }
        }

        public void Warning(string message)
        {
            if (AtlasLogger.IsWarningEnabled)
            {
                AtlasLogger.Warning(message);
            }
        }

        public void Trace(string message)
        {
            AtlasLogger.Trace(message);
        }
    }
}
