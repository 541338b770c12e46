using System;

namespace ZenteRix.Api.Core.Diagnostics
{
    /// <summary>
    /// The program's log. A message with arguments is a composite format string; a message with an
    /// exception logs the exception after it.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Whether messages of the level are written.
        /// </summary>
        bool IsDebugEnabled { get; }

        /// <summary>
        /// Trace messages are written. Trace is below debug: a logger that knows no trace level answers as for debug.
        /// </summary>
        bool IsTraceEnabled => IsDebugEnabled;

        bool IsErrorEnabled { get; }

        bool IsInformationEnabled { get; }

        bool IsWarningEnabled { get; }

        void Trace(string message);

        void Trace(string message, Exception exception);

        void Trace(string format, params object[] args);

        void Debug(string message);

        void Debug(string message, Exception exception);

        void Debug(string format, params object[] args);

        void Information(string message);

        void Information(string message, Exception exception);

        void Information(string format, params object[] args);

        void Warning(string message);

        void Warning(string message, Exception exception);

        void Warning(string format, params object[] args);

        void Error(string message);

        void Error(string message, Exception exception);

        void Error(string format, params object[] args);
    }
}
