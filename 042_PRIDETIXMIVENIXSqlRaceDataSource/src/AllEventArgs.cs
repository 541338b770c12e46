/*
 * Event argument types that carry one Guid or one log message to handlers; both properties stay
 * settable after construction, so a handler can overwrite them.
 */
using System;

namespace PRIDETIX.MIVENIX.SqlRace.DataSourceInterface
{
    public class GuidEventArgs : EventArgs
    {
        public GuidEventArgs(Guid value)
        {
            Guid = value;
        }

        public Guid Guid { get; set; }
    }

    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(string message)
            : base()
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
