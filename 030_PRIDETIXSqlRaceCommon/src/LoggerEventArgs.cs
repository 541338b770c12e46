using System;

namespace PRIDETIX.SqlRace.Common
{
    /// <summary>
    /// A log message passed on to listeners of a session manager, with its severity.
    /// </summary>
    public class LoggerEventArgs : EventArgs
    {
        public LoggerEventArgs(LoggerEventType loggerEventType, string message)
        {
            LoggerEventType = loggerEventType;
            Message = message;
        }

        public LoggerEventType LoggerEventType { get; }

        public string Message { get; }
    }
}
