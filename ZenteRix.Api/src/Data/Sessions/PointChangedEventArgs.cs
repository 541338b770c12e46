using System;

namespace ZenteRix.Api.Data.Sessions
{
    public sealed class PointChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Event data carrying the point that changed, as a long.
        /// </summary>
        public PointChangedEventArgs(long point)
        {
            Point = point;
        }

        public long Point { get; }
    }
}
