#region Using directives

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Enumerators;
using NLog;

#endregion

namespace PRIDETIX.SqlRace.Common
{
    /// <summary>
    /// A wrapper around the NLog logger that is configured in the NLog configuration file. 
    /// Has the ability to be configured at runtime to change the minimum log level to be output
    /// and if a log file should be output per Client, otherwise allows you to use all the standard
    /// NLog logger, the log prefixes all messages with SQLRace to make it easy to extract all 
    /// SQLRace components from other log data.
    /// </summary>
    public static class Log
    {
        #region Public Properties

        /// <summary>
        /// The default logger name
        /// </summary>
        public const string DefaultLoggerName = "SQL Race";

        /// <summary>
        /// The message source
        /// </summary>
        private const string LogMessageSource = "[SQLRace] ";

        /// <summary>
        /// Gets all the messages that are outputted to the log
        /// </summary>
        private static readonly NLog.ILogger DefaultLogger;

        /// <summary>
        /// Gets the minimum log level which is outputted to the log.
        /// </summary>
        /// <value>
        /// The minimum log level.
        /// </value>
        public static LogLevel MinimumLogLevel => minimumLogLevel;

        #endregion

        #region Public Methods

        #region Debug

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="args">The args.</param>
        public static void Debug(Exception exception, string message, IFormatProvider provider, params object[] args)
        {
            // Every method starts with this early return. Filtering happens before any formatting
            // or metric reporting, so suppressed calls never format and never emit a metric event.
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            // The metric text is formatted without the "[SQLRace] " prefix, while the log entry
            // carries it. A format string whose placeholders do not match args throws
            // FormatException here, before either the metric or the entry is written.
            var formattedMessage = string.Format(provider, message, args);
            // Exception-carrying Debug entries report at Informational priority. Trace also uses
            // Informational, Info and Warn use Warning, and Error uses Critical.
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, formattedMessage);

            // With a provider, args are handed to LogEventInfo unformatted and NLog formats them
            // with that provider when rendering. The overloads without a provider format eagerly
            // with the current culture instead.
            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, provider, LogMessageSource + message, args)
                    { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="args">The args.</param>
        public static void Debug(Guid loggerName, Exception exception, string message, IFormatProvider provider, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            var formattedMessage = string.Format(provider, message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, formattedMessage);

            // The default logger is always written first. The per-session copy follows only when
            // logFilePerSession is set, so a session entry is never written without its default
            // counterpart.
            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, provider, LogMessageSource + message, args)
                    { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                // Each call looks the logger up by name through NLog rather than caching it here.
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Debug, logger.Name, provider, LogMessageSource + message, args)
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Debug(Exception exception, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            var formattedMessage = string.Format(message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, formattedMessage);

            // The prefix is joined to the message before formatting, so it must contain no braces.
            // "[SQLRace] " has none, and an example call Debug(ex, "Lap {0}", 3) logs "[SQLRace]
            // Lap 3".
            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, string.Format(LogMessageSource + message, args))
                    { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Debug(Guid loggerName, Exception exception, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            var formattedMessage = string.Format(message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, string.Format(LogMessageSource + message, args))
                    { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Debug, logger.Name, string.Format(LogMessageSource + message, args))
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void Debug(Exception exception, string message)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void Debug(Guid loggerName, Exception exception, string message)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Debug, logger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void Debug(Exception exception)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            // exception.Message is dereferenced, so a null exception throws NullReferenceException
            // before anything is logged.
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, exception.Message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        public static void Debug(Guid loggerName, Exception exception)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, exception.Message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Debug, logger.Name, LogMessageSource + exception.Message)
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Debug(IFormatProvider provider, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            // No exception is attached, so provider-only overloads never emit a metric event.
            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Debug(Guid loggerName, IFormatProvider provider, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Debug, logger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Debug(string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            // string.Format throws when args is null or has fewer items than the highest
            // placeholder index needs.
            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Debug(Guid loggerName, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Debug, logger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Debug(string message)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            // Plain-message overloads do no formatting, so braces in message are written
            // literally.
            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="message">The message.</param>
        public static void Debug(Guid loggerName, string message)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Debug, logger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public static void Debug(object obj)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            // Unlike the other object overloads, this writes obj.ToString() without the "[SQLRace]
            // " prefix, and a null obj throws NullReferenceException.
            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, obj.ToString()) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Debug level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="obj">The obj.</param>
        public static void Debug(Guid loggerName, object obj)
        {
            if (minimumLogLevel > LogLevel.Debug)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, obj.ToString()) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                // The session entry likewise omits the prefix and calls ToString on obj.
                logger.Log(new LogEventInfo(NLog.LogLevel.Debug, logger.Name, obj.ToString()) { TimeStamp = DateTime.Now });
            }
        }

        #endregion

        #region Error

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="args">The args.</param>
        public static void Error(Exception exception, string message, IFormatProvider provider, params object[] args)
        {
            // Error is the highest level the checks compare against, so this returns early only
            // for a minimum above Error in the enum's order.
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            var formattedMessage = string.Format(provider, message, args);
            // Error-level exceptions are reported with Critical priority.
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Critical, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, provider, LogMessageSource + message, args) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="args">The args.</param>
        public static void Error(Guid loggerName, Exception exception, string message, IFormatProvider provider, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            var formattedMessage = string.Format(provider, message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Critical, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, provider, LogMessageSource + message, args) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Error, logger.Name, provider, LogMessageSource + message, args)
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Error(Exception exception, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            var formattedMessage = string.Format(message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Critical, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, string.Format(LogMessageSource + message, args))
                    { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Error(Guid loggerName, Exception exception, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            var formattedMessage = string.Format(message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Critical, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, string.Format(LogMessageSource + message, args))
                    { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Error, logger.Name, string.Format(LogMessageSource + message, args))
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void Error(Exception exception, string message)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Critical, message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void Error(Guid loggerName, Exception exception, string message)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Critical, message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Error, logger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void Error(Exception exception)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Critical, exception.Message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        public static void Error(Guid loggerName, Exception exception)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Critical, exception.Message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Error, logger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Error(IFormatProvider provider, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Error(Guid loggerName, IFormatProvider provider, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Error, logger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Error(string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Error(Guid loggerName, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Error, logger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Error(string message)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="message">The message.</param>
        public static void Error(Guid loggerName, string message)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Error, logger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public static void Error(object obj)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            // String concatenation treats a null obj as empty, so a null writes just the prefix.
            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Error level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="obj">The obj.</param>
        public static void Error(Guid loggerName, object obj)
        {
            if (minimumLogLevel > LogLevel.Error)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Error, logger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });
            }
        }

        #endregion

        #region Info

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="args">The args.</param>
        public static void Info(Exception exception, string message, IFormatProvider provider, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }
            
            var formattedMessage = string.Format(provider, message, args);
            // Info-level exceptions are reported at Warning priority, the same priority Warn uses.
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, provider, LogMessageSource + message, args){ Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="args">The args.</param>
        public static void Info(Guid loggerName, Exception exception, string message, IFormatProvider provider, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            var formattedMessage = string.Format(provider, message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, provider, LogMessageSource + message, args)
                    { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Info, logger.Name, provider, LogMessageSource + message, args)
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Info(Exception exception, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            var formattedMessage = string.Format(message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, string.Format(LogMessageSource + message, args))
                    { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Info(Guid loggerName, Exception exception, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            var formattedMessage = string.Format(message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, string.Format(LogMessageSource + message, args))
                    { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Info, logger.Name, string.Format(LogMessageSource + message, args))
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void Info(Exception exception, string message)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void Info(Guid loggerName, Exception exception, string message)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Info, logger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void Info(Exception exception)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            // This overload and its Guid twin attach the exception but emit no metric event,
            // unlike the other exception-carrying Info overloads.
            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        public static void Info(Guid loggerName, Exception exception)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Info, logger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Info(IFormatProvider provider, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Info(Guid loggerName, IFormatProvider provider, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Info, logger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Info(string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Info(Guid loggerName, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Info, logger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="message">The message.</param>
        public static void Info(Guid loggerName, string message)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Info, logger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Info(string message)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public static void Info(object obj)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Info level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="obj">The obj.</param>
        public static void Info(Guid loggerName, object obj)
        {
            if (minimumLogLevel > LogLevel.Info)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Info, logger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });
            }
        }

        #endregion

        #region Trace

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="args">The args.</param>
        public static void Trace(Exception exception, string message, IFormatProvider provider, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            var formattedMessage = string.Format(provider, message, args);
            // Trace-level exceptions share the Informational priority used by Debug.
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, provider, LogMessageSource + message, args)
                    { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="args">The args.</param>
        public static void Trace(Guid loggerName, Exception exception, string message, IFormatProvider provider, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            var formattedMessage = string.Format(provider, message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, provider, LogMessageSource + message, args)
                    { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Trace, logger.Name, provider, LogMessageSource + message, args)
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Trace(Exception exception, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            var formattedMessage = string.Format(message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, string.Format(LogMessageSource + message, args))
                    { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Trace(Guid loggerName, Exception exception, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            var formattedMessage = string.Format(message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, string.Format(LogMessageSource + message, args))
                    { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Trace, logger.Name, string.Format(LogMessageSource + message, args))
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void Trace(Exception exception, string message)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void Trace(Guid loggerName, Exception exception, string message)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Trace, logger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void Trace(Exception exception)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, exception.Message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        public static void Trace(Guid loggerName, Exception exception)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Informational, exception.Message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Trace, logger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Trace(IFormatProvider provider, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Trace(Guid loggerName, IFormatProvider provider, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Trace, logger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Trace(string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Trace(Guid loggerName, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Trace, logger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Trace(string message)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="message">The message.</param>
        public static void Trace(Guid loggerName, string message)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Trace, logger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public static void Trace(object obj)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            // A null obj concatenates as empty, leaving only the prefix.
            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Trace level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="obj">The obj.</param>
        public static void Trace(Guid loggerName, object obj)
        {
            if (minimumLogLevel > LogLevel.Trace)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Trace, DefaultLogger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Trace, logger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });
            }
        }

        #endregion

        #region Warn

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="args">The args.</param>
        public static void Warn(Exception exception, string message, IFormatProvider provider, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            var formattedMessage = string.Format(provider, message, args);
            // Warn-level exceptions are reported at Warning priority.
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, provider, LogMessageSource + message, args) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="args">The args.</param>
        public static void Warn(Guid loggerName, Exception exception, string message, IFormatProvider provider, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            var formattedMessage = string.Format(provider, message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, provider, LogMessageSource + message, args)
                    { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Warn, logger.Name, provider, LogMessageSource + message, args)
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Warn(Exception exception, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            var formattedMessage = string.Format(message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, string.Format(LogMessageSource + message, args))
                { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Warn(Guid loggerName, Exception exception, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            var formattedMessage = string.Format(message, args);
            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, formattedMessage);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, string.Format(LogMessageSource + message, args))
                    { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Warn, logger.Name, string.Format(LogMessageSource + message, args))
                        { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void Warn(Exception exception, string message)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void Warn(Guid loggerName, Exception exception, string message)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Warn, logger.Name, LogMessageSource + message) { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void Warn(Exception exception)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, exception.Message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="exception">The exception.</param>
        public static void Warn(Guid loggerName, Exception exception)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            MetricEventLogger.LogMetricEvent("Application Exceptions", "Handled Exception", EventPriorityType.Warning, exception.Message);

            Log.DefaultLogger.Log(
                new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(
                    new LogEventInfo(NLog.LogLevel.Warn, logger.Name, LogMessageSource + exception.Message) { Exception = exception, TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Warn(IFormatProvider provider, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Warn(Guid loggerName, IFormatProvider provider, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Warn, logger.Name, provider, LogMessageSource + message, args) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Warn(string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Warn(Guid loggerName, string message, params object[] args)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Warn, logger.Name, string.Format(LogMessageSource + message, args)) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Warn(string message)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="message">The message.</param>
        public static void Warn(Guid loggerName, string message)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Warn, logger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
            }
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public static void Warn(object obj)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });
        }

        /// <summary>
        /// Records a log entry at the Warn level.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <param name="obj">The obj.</param>
        public static void Warn(Guid loggerName, object obj)
        {
            if (minimumLogLevel > LogLevel.Warn)
            {
                return;
            }

            Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });

            if (logFilePerSession)
            {
                var logger = GetLogger(loggerName);
                logger.Log(new LogEventInfo(NLog.LogLevel.Warn, logger.Name, LogMessageSource + obj) { TimeStamp = DateTime.Now });
            }
        }

        #endregion

        #region Extra

        /// <summary>
        /// Flushes all log messages.
        /// </summary>
        public static void Flush()
        {
            // Blocks for at most 5 seconds. Entries still queued in asynchronous targets after
            // that are not waited for.
            LogManager.Flush(TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Writes the specified log event information.
        /// </summary>
        /// <param name="loggerEventType">Type of the logger event.</param>
        /// <param name="message">The message.</param>
        public static void Write(LoggerEventType loggerEventType, string message)
        {
            // Write never consults minimumLogLevel, so its entries are filtered only by the NLog
            // configuration. It also never writes to a per-session logger.
            switch (loggerEventType)
            {
                // Verbose has no Trace counterpart here and is written at NLog Debug.
                case LoggerEventType.Verbose:
                    Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Debug, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
                    break;
                case LoggerEventType.Information:
                    Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Info, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
                    break;
                case LoggerEventType.Warning:
                    Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Warn, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
                    break;
                case LoggerEventType.Error:
                    Log.DefaultLogger.Log(new LogEventInfo(NLog.LogLevel.Error, DefaultLogger.Name, LogMessageSource + message) { TimeStamp = DateTime.Now });
                    break;
                // Any other LoggerEventType value is dropped without writing anything.
                default:
                    break;
            }
        }

        /// <summary>
        /// Changes the log level which will be output to the log.
        /// </summary>
        /// <param name="logLevel">The new log level.</param>
        public static void SetMinimumLoggingLevel(LogLevel logLevel)
        {
            try
            {
                // Round-trips the value through its name so it is re-read as a defined LogLevel.
                // An undefined numeric value prints as digits, which Enum.Parse also accepts, so
                // such a value reaches the default branch unchanged.
                var parsedLogLevel = (LogLevel)Enum.Parse(typeof(LogLevel), logLevel.ToString(), true);
                switch (parsedLogLevel)
                {
                    case LogLevel.Trace:
                        minimumLogLevel = LogLevel.Trace;
                        break;
                    // NotSet is not stored as is. It maps to Error, so only Error entries pass the
                    // level checks afterwards.
                    case LogLevel.NotSet:
                        minimumLogLevel = LogLevel.Error;
                        break;
                    default:
                        // Every Trace..Error check in this class compares with ">". The stored
                        // value only filters correctly if the enum's numeric order runs Trace <
                        // Debug < Info < Warn < Error.
                        minimumLogLevel = parsedLogLevel;
                        break;
                }
            }
            catch (Exception e)
            {
                // This is logged before the level is reset, so it goes through the Error filter
                // with whatever minimumLogLevel held beforehand.
                Error(e, "Unable to parse logging level [{0}], reverting to Trace level: {1}", logLevel, e.Message);
                // After a parse failure the level becomes Trace, the most verbose setting, so
                // nothing is filtered.
                minimumLogLevel = LogLevel.Trace;
            }
        }

        /// <summary>
        /// Sets the log file per session.
        /// </summary>
        /// <param name="logFilePerSession">if set to <c>true</c> [log file per session].</param>
        public static void SetLogFilePerSession(bool logFilePerSession)
        {
            // Read on every Guid overload at call time. Toggling it affects only the entries
            // written afterwards, and the default log is written either way.
            Log.logFilePerSession = logFilePerSession;
        }

        /// <summary>
        /// Returns true if Debug log is enabled.
        /// </summary>
        /// <returns>True if Debug log is enabled.</returns>
        public static bool IsDebugEnabled()
        {
            // True for Trace and Debug, given the enum order the level checks rely on.
            return Log.minimumLogLevel <= LogLevel.Debug;
        }

        /// <summary>
        /// Returns true if Trace log is enabled.
        /// </summary>
        /// <returns>True if Trace log is enabled.</returns>
        public static bool IsTraceEnabled()
        {
            // True only when the minimum is Trace or below.
            return minimumLogLevel <= LogLevel.Trace;
        }

        #endregion

        #endregion

        #region Private Methods
        /// <summary>
        /// Required by the static code analysis
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2003:FixLiteralsInGetLoggerCalls", Justification = "Refer to the NLog documentation."), SuppressMessage("Microsoft.Basic.ImportStyle", "FX1002:FixLiteralsInGetLoggerCalls", Justification = "Refer to the NLog documentation.")]
        static Log()
        {
            // DefaultLogger must be assigned before SetMinimumLoggingLevel runs, because that
            // method's catch path logs through Error and so through DefaultLogger.
            DefaultLogger = LogManager.GetLogger(Log.DefaultLoggerName);

            // Set the minimum logging level by default.
            SetMinimumLoggingLevel(LogLevel.Info);
        }

        #endregion

        #region Private members

        #region Logging Methods

        #region Private Methods

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <param name="loggerName">Name of the logger.</param>
        /// <returns></returns>
        private static NLog.ILogger GetLogger(Guid loggerName)
        {
            // The logger name is the Guid's default "D" text, for example 8-4-4-4-12 hex digits
            // with hyphens. NLog rules for per-session files have to match names in that form.
            // Repeated calls with the same Guid resolve to the same named logger.
            return LogManager.GetLogger(loggerName.ToString());
        }

        #endregion

        #endregion

        #region Private fields

        /// <summary>
        /// The minimum log level which is outputted to the log.
        /// </summary>
        private static LogLevel minimumLogLevel;

        /// <summary>
        /// If true will create a log entry for each Client Guid
        /// </summary>
        private static bool logFilePerSession = false;

        #endregion

        #endregion
    }
}
