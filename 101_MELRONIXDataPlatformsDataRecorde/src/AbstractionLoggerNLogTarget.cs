/*
 * Forwards NLog log events to the platform's own logger abstraction. NLog calls Write for each
 * event routed to this target. The configured Layout renders the event to text, and that text goes
 * to the abstraction method that matches the event's level.
 */
using NLog;
using NLog.Targets;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using ILogger = MELRONIX.DataPlatforms.Abstractions.Logging.ILogger;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace
{
    [Target("AbstractionLogger")]
    internal sealed class AbstractionLoggerNLogTarget : TargetWithLayout
    {
        private readonly ILogger logger;

        public AbstractionLoggerNLogTarget(ILogger logger)
        {
            this.logger = logger;
        }

        protected override void Write(
            LogEventInfo logEvent)
        {
            // The message is rendered once per event, before the level is checked.
            var renderedMessage = this.Layout.Render(logEvent);

            if (logEvent.Level == LogLevel.Trace)
            {
                this.logger.Trace(renderedMessage);
            }

            if (logEvent.Level == LogLevel.Debug)
            {
                this.logger.Debug(renderedMessage);
            }
            else if (logEvent.Level == LogLevel.Info)
            {
                this.logger.Info(renderedMessage);
            }
            else if (logEvent.Level == LogLevel.Warn)
            {
                this.logger.Warning(renderedMessage);
            }
            else if (logEvent.Level == LogLevel.Error 
                     || logEvent.Level == LogLevel.Fatal)
            {
                // Fatal has no method of its own here, so it is reported as Error along with Error
                // events; any other level, such as Off, writes nothing.
                this.logger.Error(renderedMessage);
            }
        }
    }
}
