/*
 * Event argument types for a data request on one uint channel ID, and for an events request.
 */
using System;

namespace PRIDETIX.SqlRace.RTA
{
    internal static class RTADataEvents
    {
        public class DataRequested : EventArgs
        {
            public uint ChannelId { get; }
            public DataRequested(uint channelId)
            {
                ChannelId = channelId;
            }
        }

        public class EventsRequested : EventArgs { }
    }
}
