/*
 * Holds one live telemetry session, optionally merged with child sessions, as a mounted session.
 * The constructor folds the main and child sessions' time ranges, details and lap markers into the
 * base session. After that, a feeder holding IRTAMountedSessionAccess pushes events and row,
 * periodic or timestamped samples, singly or as chunks. Each push goes into a per-channel or
 * events cache, widens the session time range, and then raises a data or events notification.
 * Reads come from those caches; on a miss, the Unresolved events are raised synchronously so a
 * listener can load the data before the cache is checked again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Data;
using SELNEVO.RTA.Model.Net.Stream;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.MountedSessions;
using PRIDETIX.SqlRace.RTA.Cache;
using PRIDETIX.SqlRace.RTA.Converters;
using PRIDETIX.SqlRace.RTA.Extensions;
using Channel = SELNEVO.Configuration.Channel;
using Session = SELNEVO.RTA.Model.Session;

namespace PRIDETIX.SqlRace.RTA
{
    /// <summary>
    /// Represents a mounted Remote Telemetry Adapter (RTA) session.
    /// </summary>
    internal sealed class RTAMountedSession : MountedSession, IRTAMountedSessionAccess
    {
        /// <summary>
        /// Gets a value indicating whether events have been added.
        /// </summary>
        private volatile bool eventsResolved;

        /// <summary>
        /// <c>Identity</c> of the main session, if it is a merged session, this still belongs to the root session.
        /// </summary>
        /// <remarks>
        /// This must not be changed due to the hashcode relying on it. It is never exposed outside of the session
        /// itself and the DictionaryIndex, which doesn't rely on the hashcode.
        /// </remarks>
        private readonly string primaryIdentity;

        /// <summary>
        /// Fired when data has been requested on a channel which isn't yet defined (a subsession) This is
        /// being listened to by the <c>RTAMountedSessionController</c>.
        /// </summary>
        public event EventHandler<UnresolvedChannelEventArgs>? UnresolvedChannelRequest;

        /// <summary>
        /// Fired when data has been requested and no events have yet been defined (a subsession) This is
        /// being listened to by the <c>RTAMountedSessionController</c>.
        /// </summary>
        public event EventHandler<UnresolvedEventsEventArgs>? UnresolvedEventsRequest;

        /// <summary>
        /// Fired when the configuration is still resolving or isn't available.
        /// </summary>
        /// <remarks>
        /// Used to re-use the datahub connection from the RTA plugin.
        /// </remarks>
        public event EventHandler<UnresolvedConfigurationEventArgs>? UnresolvedConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="RTAMountedSession" /> class.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="ownerId">The owner id.</param>
        public RTAMountedSession(Session session, uint? ownerId = null)
            : this(session, Array.Empty<Session>(), ownerId)
        {
        }

        /// <summary>
        /// Cache of all recorded data for each channel.
        /// </summary>
        private readonly ConcurrentDictionary<uint, IDataCache<IMountedDataPage>> channelCaches = new();

        /// <summary>
        /// Cache for the events.
        /// </summary>
        private readonly DataCache<SELNEVO.RTA.Model.Data.Event, IMountedEventsPage> eventsCache = DataCache<SELNEVO.RTA.Model.Data.Event, IMountedEventsPage>.OfEvents();

        /// <summary>
        /// Initializes a new instance of the <see cref="RTAMountedSession" /> class.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="childSessions">The child sessions.</param>
        /// <param name="ownerId">The owner identifier.</param>
        /// <exception cref="System.ArgumentNullException">session</exception>
        public RTAMountedSession(Session session, IList<Session> childSessions, uint? ownerId = null)
            : base((session ?? throw new ArgumentNullException(nameof(session))).Identifier, session.Timestamp, 0L, "RTA", ownerId)
        {
            // Both arguments are required; the one-argument constructor passes an empty array, so
            // a plain session takes this same path with no children.
            if (childSessions is null)
            {
                throw new ArgumentNullException(nameof(childSessions));
            }

            // Only the main session's Identity is kept; UpdateSession compares against it to
            // decide whose identifier and state may overwrite the mounted session's.
            primaryIdentity = session.Identity;

            // The base constructor already received session.Identifier; the identifier and state
            // are then set through the same update calls that UpdateSession uses later.
            UpdateIdentifier(session.Identifier);
            UpdateState(session.State.ToMountedSessionState());

            // The range is only extended when at least one of the sessions has a time range;
            // otherwise the base keeps its initial range.
            if (MergeTimeRanges(session, childSessions, out var range))
            {
                ExtendTimeRange(range);
            }

            // Main session details win on key clashes; see MergeDetails.
            UpdateDetails(MergeDetails(session, childSessions));

            // Materialised once so the emptiness check and the loop do not enumerate the merge
            // twice.
            var laps = MergeLaps(session, childSessions).ToArray();
            if (laps.Any())
            {
                foreach (var mergedLap in laps)
                {
                    AddLap(mergedLap);
                }
            }
            else if (session.TimeRange != null)
            {
                // NOTE: emit an initial lap for the main session if we didn't
                // get the lap times in the session details.
                var lap = new MountedLap(session.TimeRange.StartTime, 1);
                // The fallback lap is number 1 and starts at the main session's start time, so a
                // session with a time range but no lap markers still shows one lap.
                AddExclusiveLap(lap);
            }
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.UpdateSession(Session session)
        {
            // Child sessions also reach this method, but only an update for the main session may
            // change the identifier and state. Updates from any session still widen the time range
            // below.
            if (session.Identity == primaryIdentity)
            {
                UpdateIdentifier(session.Identifier);
                UpdateState(session.State.ToMountedSessionState());
            }

            // The property pattern skips the extension when the converted range is null.
            if (session.TimeRange.ToDomainTimeRange() is { } range)
            {
                ExtendTimeRange(range);
            }
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.ExtendTimeRange(StreamTimeRange timeRange)
        {
            // The stream range is copied field by field into the domain TimeRange, then handled
            // like every other extension.
            ExtendTimeRange(new TimeRange(timeRange.StartTime, timeRange.EndTime));
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.AddConfiguration(IMountedConfiguration config)
        {
            // These explicit interface members expose the base class's configuration methods only
            // to callers that hold IRTAMountedSessionAccess.
            AddConfiguration(config);
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.BindConfiguration(IEnumerable<KeyValuePair<string, uint>> channelOffsets)
        {
            BindConfiguration(channelOffsets);
        }

        /// <summary>
        /// Merges the time ranges.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="childSessions">The child sessions.</param>
        /// <param name="timeRange">The time range.</param>
        /// <returns><c>true</c> if a time range was found, otherwise <c>false</c>.</returns>
        private static bool MergeTimeRanges(Session session, ICollection<Session> childSessions, out TimeRange timeRange)
        {
            // Both ends start as null so the first range found is taken whole. After that, ranges
            // only widen: a main range 100..200 and a child range 50..150 give 50..200.
            long? startTime = null;
            long? endTime = null;

            if (session.TimeRange is { } sessionTimeRange)
            {
                startTime = sessionTimeRange.StartTime;
                endTime = sessionTimeRange.EndTime;
            }

            // The guard only skips the loop; an empty child list leaves the main session's range
            // as it is.
            if (childSessions.Count > 0)
            {
                foreach (var childSession in childSessions)
                {
                    if (childSession.TimeRange is { } childTimeRange)
                    {
                        var start = childTimeRange.StartTime;
                        var end = childTimeRange.EndTime;

                        // Widen to the union of all known ranges.
                        if (startTime is null || startTime > start)
                        {
                            startTime = start;
                        }

                        if (endTime is null || endTime < end)
                        {
                            endTime = end;
                        }
                    }
                }
            }

            // startTime and endTime are always assigned together, so a non-null start means a
            // non-null end, which is what makes the null-forgiving operator below hold.
            if (startTime is null)
            {
                timeRange = default;
                return false;
            }

            timeRange = new TimeRange(startTime.Value, endTime!.Value);
            return true;
        }

        /// <summary>
        /// Merges the details.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="childSessions">The child sessions.</param>
        /// <returns>Merged details.</returns>
        private static ImmutableDictionary<string, object> MergeDetails(Session session, ICollection<Session> childSessions)
        {
            // With no children, the main session's details are returned directly. Null details
            // become an empty dictionary rather than null.
            if (childSessions.Count == 0)
            {
                return session.Details?.ToImmutableDictionary() ?? ImmutableDictionary<string, object>.Empty;
            }

            // The dictionary is seeded with the main session's details, so its values take
            // priority. Among children, the first one to supply a key keeps it.
            var details = session.Details != null ? new Dictionary<string, object>(session.Details) : new Dictionary<string, object>();

            foreach (var childSession in childSessions)
            {
                if (childSession.Details is not null)
                {
                    foreach (var detail in childSession.Details)
                    {
                        // Dedupe by key.
                        if (!details.ContainsKey(detail.Key))
                        {
                            details.Add(detail.Key, detail.Value);
                        }
                    }
                }
            }

            return details.ToImmutableDictionary();
        }

        private static IEnumerable<MountedLap> MergeLaps(Session session, IList<Session> childSessions)
        {
            // Keyed and sorted by lap start time, so laps come out in time order, and a second
            // marker at an existing start time is dropped.
            var laps = new SortedDictionary<long, MountedLap>();

            // The main session comes first in the union, so its markers claim a start time before
            // any child's. Union also drops any session that appears twice under default equality.
            foreach (var ourSession in ImmutableList.Create(session).Union(childSessions))
            {
                if (ourSession.Markers is { } sessionMarkers && sessionMarkers.TryGetValue("Laps", out var markers))
                {
                    foreach (var marker in markers)
                    {
                        // A marker without its own start time falls back to the main session's
                        // start timestamp in nanoseconds, then to 0. Note that this fallback uses
                        // the main session even for child markers.
                        long startTime = marker.StartTime ?? session.StartTimestamp?.DateTime.ToNanoseconds() ?? 0L;

                        if (!laps.ContainsKey(startTime))
                        {
                            // The marker Id becomes the lap number through Convert.ToInt16, so it
                            // must parse and fit in a short. An Id of -1 is renumbered by
                            // CorrectLapNumbers.
                            var number = Convert.ToInt16(marker.Id);
                            const byte triggerSource = 0;
                            laps[startTime] = new MountedLap(startTime, number, triggerSource);
                        }
                    }
                }
            }

            // For example, with start times 10, 20 and 30 and Ids 2, 5 and 1, the laps are yielded
            // in that time order as 2, 5, 1.
            return CorrectLapNumbers(laps);
        }

        private static IEnumerable<MountedLap> CorrectLapNumbers(SortedDictionary<long, MountedLap> laps)
        {
            // Walks the laps in start-time order. Each lap numbered -1 gets the previous number
            // plus one, and each other number resets the counter. For example, -1, -1, 4, -1
            // becomes 1, 2, 4, 5.
            short number = 0;
            var res = new SortedDictionary<long, MountedLap>();
            foreach (var item in laps)
            {
                if (item.Value.Number == -1)
                {
                    // A new MountedLap is built rather than changing the old one; start time and
                    // trigger source are kept.
                    res[item.Key] = new MountedLap(item.Value.StartTime, ++number, item.Value.TriggerSource);
                }
                else
                {
                    res[item.Key] = item.Value;
                    number = item.Value.Number;
                }
            }

            return res.Values;
        }

        /// <summary>
        /// Updates the details of the received session.
        /// </summary>
        /// <param name="details">New session details.</param>
        private void UpdateDetails(IDictionary<string, object> details)
        {
            // Null details are replaced by an empty dictionary before reaching the base, so the
            // base always receives a dictionary.
            base.UpdateDetails(details?.ToImmutableDictionary() ?? ImmutableDictionary<string, object>.Empty);
        }

        /// <inheritdoc />
        public override MountedSessionCapabilities Capabilities => new()
        {
            Events = true,
            Laps = true,
            PeriodicData = true,
            RowData = true,
            TimestampedData = true
        };

        /// <inheritdoc />
        public override TimeRange? GetDataTimeRange(uint channelId)
        {
            // channelCaches is keyed by local, offset channel IDs, so the ID asked for here must
            // already include any offset.
            if (channelCaches.TryGetValue(channelId, out var cache))
            {
                return cache.TimeRange;
            }

            // On a miss, subscribers are called synchronously. A handler is expected to set
            // Resolved and fill the cache, so the second lookup can succeed; otherwise the result
            // is null.
            if (UnresolvedChannelRequest is not null)
            {
                var e = new UnresolvedChannelEventArgs(channelId);
                UnresolvedChannelRequest(this, e);
                if (e.Resolved && channelCaches.TryGetValue(channelId, out cache))
                {
                    return cache.TimeRange;
                }
            }

            return null;
        }

        /// <inheritdoc />
        public override IEnumerable<IMountedEventsPage> ReadPagedEvents(ReadDirection pagingDirection, long? startTime, long? endTime)
        {
            // The request is raised only until events are known. Once a handler reports success,
            // or any event or events chunk has been added, later reads skip the request and go
            // straight to the cache.
            if (!eventsResolved && UnresolvedEventsRequest is not null)
            {
                var e = new UnresolvedEventsEventArgs(startTime, endTime);
                UnresolvedEventsRequest(this, e);
                if (e.Resolved)
                {
                    eventsResolved = true;
                }
            }

            // The cache is read whether or not resolution happened, so an unresolved session
            // returns whatever the events cache holds, possibly nothing.
            return eventsCache.ReadPages(pagingDirection, startTime, endTime);
        }

        /// <inheritdoc />
        public override IEnumerable<IMountedDataPage> ReadPagedData(uint channelId, ReadDirection pagingDirection, long? startTime, long? endTime)
        {
            // Same miss-then-resolve pattern as GetDataTimeRange, but a channel that stays
            // unresolved yields an empty sequence instead of null.
            if (channelCaches.TryGetValue(channelId, out var cache))
            {
                return cache.ReadPages(pagingDirection, startTime, endTime);
            }

            if (UnresolvedChannelRequest is not null)
            {
                var e = new UnresolvedChannelEventArgs(channelId);
                UnresolvedChannelRequest(this, e);
                if (e.Resolved && channelCaches.TryGetValue(channelId, out cache))
                {
                    return cache.ReadPages(pagingDirection, startTime, endTime);
                }
            }

            return Enumerable.Empty<IMountedDataPage>();
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.AddEventsChunk(Chunk chunk)
        {
            if (chunk is null)
            {
                throw new ArgumentNullException(nameof(chunk));
            }

            // Setting eventsResolved here stops ReadPagedEvents from raising
            // UnresolvedEventsRequest for this session again.
            eventsCache.AddChunk(chunk);
            eventsResolved = true;

            var range = new TimeRange(chunk.StartTime, chunk.EndTime);
            ExtendTimeRange(range);
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.AddRowDataChunk(Chunk chunk, uint localChannelOffset)
        {
            if (chunk is null)
            {
                throw new ArgumentNullException(nameof(chunk));
            }

            // A row chunk carries several channels; every one of their caches receives the whole
            // chunk and takes its own slice using the offset and size fixed when the cache was
            // made.
            var readChannelIds = chunk.Data.ChannelIds;

            var caches = CreateRowDataCaches(readChannelIds, localChannelOffset);

            foreach (var cache in caches)
            {
                cache.AddChunk(chunk);
            }

            // Listeners are told the local IDs. For example, offset 0x1000 and read IDs 1 and 2
            // give 0x1001 and 0x1002. A zero offset reuses the read list without copying.
            var derivedChannelIds = localChannelOffset == 0
                ? readChannelIds
                : readChannelIds.Select(id => id + localChannelOffset).ToArray();

            var range = new TimeRange(chunk.StartTime, chunk.EndTime);

            // The range is extended before DataAdded is raised, so listeners already see a session
            // range that covers the new data.
            ExtendTimeRange(range);

            RaiseDataAdded(new MountedSessionEvents.DataAdded(derivedChannelIds, range));
        }

        /// <summary>
        /// Returns data caches for the given <b>channel ID</b>s.
        /// </summary>
        /// <param name="channelIds">Channel <b>ID</b>s.</param>
        /// <param name="localChannelOffset">The local channel offset.</param>
        /// <remarks>
        /// This method always returns the same cache instance for a certain channel ID.
        /// </remarks>
        private List<IDataCache<IMountedDataPage>> CreateRowDataCaches(IReadOnlyList<uint> channelIds, uint localChannelOffset)
        {
            // Lazy means RowDefinitions, which looks up every channel in the configuration, runs
            // at most once per call, and only if some channel still lacks a cache.
            var lazyDefinitions = new Lazy<Dictionary<uint, (int sampleOffset, int sampleSize)>>(() => RowDefinitions(channelIds, localChannelOffset));
            var ret = new List<IDataCache<IMountedDataPage>>(channelIds.Count);

            foreach (var channelId in channelIds)
            {
                var localChannelId = channelId + localChannelOffset;

                // GetOrAdd returns the existing cache for a known channel, so the row layout is
                // fixed by the first chunk or row that creates it. Later calls reuse that layout
                // even if a later row orders its channels differently.
                ret.Add(channelCaches.GetOrAdd(localChannelId, _ =>
                {
                    // The definitions are keyed by local ID, matching the key computed above. A
                    // channel missing from the configuration makes SampleSize throw
                    // InvalidOperationException here.
                    var (sampleOffset, sampleSize) = lazyDefinitions.Value[localChannelId];

                    return DataCache<RowData, IMountedDataPage>.OfRowData(sampleOffset, sampleSize);
                }));
            }

            return ret;
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.AddPeriodicDataChunk(Chunk chunk, uint localChannelOffset)
        {
            if (chunk is null)
            {
                throw new ArgumentNullException(nameof(chunk));
            }

            // Only the first channel ID is read; a periodic chunk is treated as holding one
            // channel. The offset is applied before the lookup, as for row data.
            var localChannelId = chunk.Data.ChannelIds[0] + localChannelOffset;

            // The factory, and so the configuration lookup, only runs the first time this local
            // channel is seen.
            var cache = channelCaches.GetOrAdd(localChannelId, _ =>
            {
                var sampleSize = SampleSize(localChannelId);

                return DataCache<PeriodicData, IMountedDataPage>.OfPeriodicData(sampleSize);
            });

            cache.AddChunk(chunk);

            var range = new TimeRange(chunk.StartTime, chunk.EndTime);

            ExtendTimeRange(range);

            RaiseDataAdded(new MountedSessionEvents.DataAdded(localChannelId, range));
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.AddTimestampedDataChunk(Chunk chunk, uint localChannelOffset)
        {
            if (chunk is null)
            {
                throw new ArgumentNullException(nameof(chunk));
            }

            // Same single-channel handling as the periodic chunk, but the cache created stores
            // timestamped samples.
            var localChannelId = chunk.Data.ChannelIds[0] + localChannelOffset;

            var cache = channelCaches.GetOrAdd(localChannelId, _ =>
            {
                var sampleSize = SampleSize(localChannelId);

                return DataCache<TimestampedData, IMountedDataPage>.OfTimestampedData(sampleSize);
            });

            cache.AddChunk(chunk);

            var range = new TimeRange(chunk.StartTime, chunk.EndTime);

            ExtendTimeRange(range);

            RaiseDataAdded(new MountedSessionEvents.DataAdded(localChannelId, range));
        }

        /// <summary>
        /// Calculates the sample size of the channel with the given ID.
        /// </summary>
        /// <param name="channelId">Channel <b>ID</b>.</param>
        /// <exception cref="System.InvalidOperationException">Channel not defined: {channelId}</exception>
        private int SampleSize(uint channelId)
        {
            // Channel IDs here are already local, offset IDs.
            if (Configuration.FindChannelById(channelId) is not Channel channel)
            {
                // The ID is formatted as hexadecimal, padded to at least four digits.
                throw new InvalidOperationException($"Channel not defined: 0x{channelId:X4}");
            }

            // The size depends only on the channel's configured data type.
            return SELNEVO.Configuration.ConfigurationExtensions.SampleSize(channel.DataType);
        }

        /// <summary>
        /// Calculates the row definition of the given channels.
        /// </summary>
        /// <param name="channelIds">The channel ids.</param>
        /// <param name="localChannelOffset">Local channel offset to apply.</param>
        /// <returns>The row definition mapping channel id and (<i>Sample Offset</i>, <i>Sample Size</i>) pairs.</returns>
        private Dictionary<uint, (int sampleOffset, int sampleSize)> RowDefinitions(IReadOnlyList<uint> channelIds, uint localChannelOffset)
        {
            var definition = new Dictionary<uint, (int sampleOffset, int sampleSize)>(channelIds.Count);

            // Offsets accumulate in list order, so each channel's slice starts where the previous
            // one ends. For example, sizes 2, 4 and 8 give offsets 0, 2 and 6, for a 14-byte row.
            var currentSampleOffset = 0;
            for (var i = 0; i < channelIds.Count; ++i)
            {
                var localChannelId = channelIds[i] + localChannelOffset;
                var sampleSize = SampleSize(localChannelId);

                // If a channel ID appears twice in the list, the later position overwrites the
                // earlier entry, while the running offset still counts both.
                definition[localChannelId] = (currentSampleOffset, sampleSize);
                currentSampleOffset += sampleSize;
            }

            return definition;
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.AddEvent(SELNEVO.RTA.Model.Data.Event data)
        {
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            eventsCache.AddData(data);

            var timestamp = data.Timestamp;
            // A single event gives a zero-width range at its timestamp.
            var range = new TimeRange(timestamp, timestamp);
            ExtendTimeRange(range);
            eventsResolved = true;

            // The conversion to the domain Event is deferred, so it only runs if a listener reads
            // the list.
            var evs = new Lazy<IList<Domain.Event>>(() => new[] { data.ToDomain() });

            RaiseEventsAdded(new MountedSessionEvents.EventsAdded(range, evs));
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.AddRowData(RowData data, uint localChannelOffset)
        {
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // The same flow as AddRowDataChunk, applied to one row: the caches share the row, and
            // each reads its own slice.
            IReadOnlyList<uint> readChannelIds = data.ChannelIds;

            var caches = CreateRowDataCaches(readChannelIds, localChannelOffset);

            foreach (var cache in caches)
            {
                cache.AddData(data);
            }

            var derivedChannelIds = localChannelOffset == 0
                ? readChannelIds
                : readChannelIds.Select(id => id + localChannelOffset).ToArray();

            // A single row has one timestamp, so the range it adds is zero-width.
            var timestamp = data.Timestamp;
            var range = new TimeRange(timestamp, timestamp);

            ExtendTimeRange(range);

            RaiseDataAdded(new MountedSessionEvents.DataAdded(derivedChannelIds, range));
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.AddPeriodicData(PeriodicData data, uint localChannelOffset)
        {
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // A periodic sample set names one channel; the local offset turns it into the key used
            // by channelCaches and by the DataAdded notification.
            var localChannelId = data.ChannelId + localChannelOffset;

            var cache = channelCaches.GetOrAdd(localChannelId, _ =>
            {
                var sampleSize = SampleSize(localChannelId);

                return DataCache<PeriodicData, IMountedDataPage>.OfPeriodicData(sampleSize);
            });

            cache.AddData(data);

            // The range spans the samples' own time bounds, not a single timestamp as for a row or
            // an event.
            var (startTime, endTime) = data.TimeBounds();
            var range = new TimeRange(startTime, endTime);

            ExtendTimeRange(range);

            RaiseDataAdded(new MountedSessionEvents.DataAdded(localChannelId, range));
        }

        /// <inheritdoc />
        void IRTAMountedSessionAccess.AddTimestampedData(TimestampedData data, uint localChannelOffset)
        {
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Same flow as AddPeriodicData, except that the cache created for a new channel stores
            // timestamped samples.
            var localChannelId = data.ChannelId + localChannelOffset;

            var cache = channelCaches.GetOrAdd(localChannelId, _ =>
            {
                var sampleSize = SampleSize(localChannelId);

                return DataCache<TimestampedData, IMountedDataPage>.OfTimestampedData(sampleSize);
            });

            cache.AddData(data);

            // The range comes from the first and last sample times reported by TimeBounds.
            var (startTime, endTime) = data.TimeBounds();
            var range = new TimeRange(startTime, endTime);

            ExtendTimeRange(range);

            RaiseDataAdded(new MountedSessionEvents.DataAdded(localChannelId, range));
        }
    }
}
