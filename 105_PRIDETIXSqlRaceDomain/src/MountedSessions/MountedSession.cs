using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    /// <summary>
    /// A session whose data stays with its provider: the provider keeps identifier, state, time
    /// range, details, laps and configurations up to date here, serves data and events in pages,
    /// and tells listeners when data or events arrive.
    /// </summary>
    public abstract class MountedSession : IMountedDataPageSource, IMountedEventsPageSource
    {
        private readonly object sync = new object();
        private readonly SortedSet<MountedLap> laps = new SortedSet<MountedLap>();
        private readonly List<IMountedConfiguration> configurations = new List<IMountedConfiguration>();
        private readonly Dictionary<string, uint> configurationBindings = new Dictionary<string, uint>();

        protected MountedSession(string identifier, DateTimeOffset timestamp, long epoch, string provider, uint? ownerId)
        {
            Identifier = identifier;
            Timestamp = timestamp;
            Epoch = epoch;
            Provider = provider;
            OwnerId = ownerId;
            State = MountedSessionState.Unknown;
            Details = ImmutableDictionary<string, object>.Empty;
        }

        public event EventHandler<MountedSessionEvents.DataAdded> DataAdded;

        public event EventHandler<MountedSessionEvents.EventsAdded> EventsAdded;

        public event EventHandler<MountedSessionEvents.ConfigurationBound> ConfigurationBound;

        /// <summary>
        /// Raised when the provider reports another state.
        /// </summary>
        public event EventHandler StateChanged;

        public string Identifier { get; private set; }

        public DateTimeOffset Timestamp { get; }

        public long Epoch { get; }

        public string Provider { get; }

        public uint? OwnerId { get; }

        public MountedSessionState State { get; private set; }

        /// <summary>
        /// The range covered so far; null until the provider reports any.
        /// </summary>
        public TimeRange? TimeRange { get; private set; }

        public ImmutableDictionary<string, object> Details { get; private set; }

        public IReadOnlyList<MountedLap> Laps
        {
            get
            {
                lock (sync)
                {
                    return new List<MountedLap>(laps);
                }
            }
        }

        public IReadOnlyList<IMountedConfiguration> Configurations
        {
            get
            {
                lock (sync)
                {
                    return configurations.ToArray();
                }
            }
        }

        /// <summary>
        /// The channel offset each configuration identifier is bound at.
        /// </summary>
        public IReadOnlyDictionary<string, uint> ConfigurationBindings
        {
            get
            {
                lock (sync)
                {
                    return new Dictionary<string, uint>(configurationBindings);
                }
            }
        }

        /// <summary>
        /// The bound configurations as one, each with its channels moved to the offset it is
        /// bound at, so channel ids are the session's local ids.
        /// </summary>
        public SELNEVO.Configuration.Configuration Configuration
        {
            get
            {
                lock (sync)
                {
                    return BoundConfiguration(configurationBindings.Keys);
                }
            }
        }

        private SELNEVO.Configuration.Configuration BoundConfiguration(IEnumerable<string> identifiers)
        {
            var bound = new HashSet<string>(identifiers);
            return new SELNEVO.Configuration.ConfigurationView(configurations
                .Where(c => bound.Contains(c.Identifier))
                .Select(c => new SELNEVO.Configuration.Filter.ChannelOffsetConfigurationFilter(c.Resolve(), configurationBindings[c.Identifier]))
                .ToList());
        }

        public abstract MountedSessionCapabilities Capabilities { get; }

        public abstract TimeRange? GetDataTimeRange(uint channelId);

        public abstract IEnumerable<IMountedEventsPage> ReadPagedEvents(ReadDirection pagingDirection, long? startTime, long? endTime);

        public abstract IEnumerable<IMountedDataPage> ReadPagedData(uint channelId, ReadDirection pagingDirection, long? startTime, long? endTime);

        protected void UpdateIdentifier(string identifier)
        {
            Identifier = identifier;
        }

        protected void UpdateState(MountedSessionState state)
        {
            if (State == state)
            {
                return;
            }

            State = state;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void UpdateDetails(ImmutableDictionary<string, object> details)
        {
            Details = details;
        }

        /// <summary>
        /// Widens the session range to cover the given range; it never shrinks.
        /// </summary>
        protected void ExtendTimeRange(TimeRange range)
        {
            lock (sync)
            {
                TimeRange = TimeRange is { } current
                    ? new TimeRange(Math.Min(current.StartTime, range.StartTime), Math.Max(current.EndTime, range.EndTime))
                    : range;
            }
        }

        protected void AddLap(MountedLap lap)
        {
            lock (sync)
            {
                laps.Add(lap);
            }
        }

        /// <summary>
        /// Makes the given lap the only lap of the session.
        /// </summary>
        protected void AddExclusiveLap(MountedLap lap)
        {
            lock (sync)
            {
                laps.Clear();
                laps.Add(lap);
            }
        }

        protected void AddConfiguration(IMountedConfiguration configuration)
        {
            lock (sync)
            {
                configurations.Add(configuration);
            }
        }

        /// <summary>
        /// Binds configuration identifiers to the channel offsets their channels take in this
        /// session; a later binding of the same identifier replaces the earlier one. Listeners are
        /// told of the configurations bound.
        /// </summary>
        protected void BindConfiguration(IEnumerable<KeyValuePair<string, uint>> channelOffsets)
        {
            SELNEVO.Configuration.Configuration bound;
            lock (sync)
            {
                var identifiers = new List<string>();
                foreach (var binding in channelOffsets)
                {
                    configurationBindings[binding.Key] = binding.Value;
                    identifiers.Add(binding.Key);
                }

                bound = BoundConfiguration(identifiers);
            }

            ConfigurationBound?.Invoke(this, new MountedSessionEvents.ConfigurationBound(bound));
        }

        protected void RaiseDataAdded(MountedSessionEvents.DataAdded args)
        {
            DataAdded?.Invoke(this, args);
        }

        protected void RaiseEventsAdded(MountedSessionEvents.EventsAdded args)
        {
            EventsAdded?.Invoke(this, args);
        }
    }
}
