using System;
using NLog;

namespace ZenteRix.Api.Core.Diagnostics
{
    /// <summary>
    /// <see cref="ILogger"/> over an NLog logger named after the class that logs.
    /// </summary>
    public sealed class Logger : ILogger
    {
        private readonly NLog.Logger log;

        /// <summary>
        /// A null or empty class name falls back to the "ZenteRix" logger, so logging rules for
        /// that name apply.
        /// </summary>
        public Logger(string className)
        {
            log = LogManager.GetLogger(string.IsNullOrEmpty(className) ? "ZenteRix" : className);
        }

        public bool IsDebugEnabled => log.IsDebugEnabled;

        public bool IsTraceEnabled => log.IsTraceEnabled;

        public bool IsErrorEnabled => log.IsErrorEnabled;

        /// <summary>
        /// Information maps to NLog's Info level and Warning maps to Warn.
        /// </summary>
        public bool IsInformationEnabled => log.IsInfoEnabled;

        public bool IsWarningEnabled => log.IsWarnEnabled;

        public void Trace(string message) => log.Trace(message);

        /// <summary>
        /// NLog takes the exception first, so the arguments are swapped here.
        /// </summary>
        public void Trace(string message, Exception exception) => log.Trace(exception, message);

        /// <summary>
        /// NLog formats only when the level is enabled, so arguments cost nothing when this level
        /// is off.
        /// </summary>
        public void Trace(string format, params object[] args) => log.Trace(format, args);

        public void Debug(string message) => log.Debug(message);

        public void Debug(string message, Exception exception) => log.Debug(exception, message);

        public void Debug(string format, params object[] args) => log.Debug(format, args);

        public void Information(string message) => log.Info(message);

        public void Information(string message, Exception exception) => log.Info(exception, message);

        public void Information(string format, params object[] args) => log.Info(format, args);

        public void Warning(string message) => log.Warn(message);

        public void Warning(string message, Exception exception) => log.Warn(exception, message);

        public void Warning(string format, params object[] args) => log.Warn(format, args);

        public void Error(string message) => log.Error(message);

        public void Error(string message, Exception exception) => log.Error(exception, message);

        public void Error(string format, params object[] args) => log.Error(format, args);
    }
}
