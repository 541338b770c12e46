using System;

namespace ZenteRix.Api.Data.Sessions
{
    public sealed class TimebaseChangedEventArgs : EventArgs
    {
        public TimebaseChangedEventArgs(IDataRange timebase)
        {
            Timebase = timebase;
        }

        public IDataRange Timebase { get; }
    }
}
