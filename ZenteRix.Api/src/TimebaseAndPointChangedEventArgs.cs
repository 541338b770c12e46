using System;
using ZenteRix.Api.Data;

namespace ZenteRix.Api
{
    /// <summary>
    /// A display changed the time range it shows and its cursor point.
    /// </summary>
    public sealed class TimebaseAndPointChangedEventArgs : EventArgs
    {
        public TimebaseAndPointChangedEventArgs(IDataRange timebase, long point)
        {
            Timebase = timebase;
            Point = point;
        }

        public IDataRange Timebase { get; }

        /// <summary>
        /// The cursor time (ns).
        /// </summary>
        public long Point { get; }
    }
}
