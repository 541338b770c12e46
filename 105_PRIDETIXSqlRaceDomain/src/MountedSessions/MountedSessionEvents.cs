using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    /// <summary>
    /// The notices a mounted session raises when data or events arrive, or configurations are
    /// bound.
    /// </summary>
    public static class MountedSessionEvents
    {
        /// <summary>
        /// New samples for the given channels within the given range.
        /// </summary>
        public sealed class DataAdded : EventArgs
        {
            public DataAdded(uint channelId, TimeRange timeRange)
                : this(new[] { channelId }, timeRange)
            {
            }

            public DataAdded(IReadOnlyList<uint> channelIds, TimeRange timeRange)
            {
                ChannelIds = channelIds;
                TimeRange = timeRange;
            }

            public IReadOnlyList<uint> ChannelIds { get; }

            public TimeRange TimeRange { get; }
        }

        /// <summary>
        /// New events within the given range; the domain events are built only when a listener
        /// reads them.
        /// </summary>
        public sealed class EventsAdded : EventArgs
        {
            public EventsAdded(TimeRange timeRange, Lazy<IList<Event>> events)
            {
                TimeRange = timeRange;
                Events = events;
            }

            public TimeRange TimeRange { get; }

            public Lazy<IList<Event>> Events { get; }
        }

        /// <summary>
        /// Configurations newly bound to their channel offsets, as one configuration with the
        /// session's local channel ids.
        /// </summary>
        public sealed class ConfigurationBound : EventArgs
        {
            public ConfigurationBound(SELNEVO.Configuration.Configuration configuration)
            {
                Configuration = configuration;
            }

            public SELNEVO.Configuration.Configuration Configuration { get; }
        }
    }
}
