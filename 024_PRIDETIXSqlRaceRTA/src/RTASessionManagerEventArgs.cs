/*
 * Carries the data for events raised when something cannot be resolved. One type holds a session
 * identifier with its config bindings, one holds an optional start and end time, and one holds a
 * channel id with an optional range. The two range-bearing types also expose a settable Resolved
 * flag that a handler can set for the raiser to read back.
 */
using System;
using System.Collections.Generic;
using SELNEVO.RTA.Model;

namespace PRIDETIX.SqlRace.RTA
{
    internal sealed class UnresolvedConfigurationEventArgs : EventArgs
    {
        public UnresolvedConfigurationEventArgs(string sessionIdentifier, IList<SessionConfigBinding> configBindings)
        {
            SessionIdentifier = sessionIdentifier;
            ConfigBindings = configBindings;
        }

        public string SessionIdentifier { get; }
        public IList<SessionConfigBinding> ConfigBindings { get; }
    }

    internal sealed class UnresolvedEventsEventArgs : EventArgs
    {
        public UnresolvedEventsEventArgs()
        {
            // Both times end up null, which is what the getter-only properties would hold anyway.
            StartTime = null;
            EndTime = null;
        }

        public UnresolvedEventsEventArgs(long? startTime, long? endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public long? StartTime { get; }
        public long? EndTime { get; }
        public bool Resolved { get; set; }
    }

    internal sealed class UnresolvedChannelEventArgs : EventArgs
    {
        /// <summary>
        /// With this overload, StartTime and EndTime stay null.
        /// </summary>
        public UnresolvedChannelEventArgs(uint channelId)
        {
            ChannelId = channelId;
        }

        public UnresolvedChannelEventArgs(uint channelId, long? startTime, long? endTime)
        {
            ChannelId = channelId;
            StartTime = startTime;
            EndTime = endTime;
        }

        public uint ChannelId { get; }
        public long? StartTime { get; }
        public long? EndTime { get; }
        public bool Resolved { get; set; }
    }
}
