/*
 * Declares what a mounted session accepts from the data feed: session and time-range updates,
 * configuration and its binding, single events and samples, and packed chunks of each. Three
 * events report channel, events and configuration requests that could not be resolved.
 */
using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Data;
using SELNEVO.RTA.Model.Net.Stream;
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.MountedSessions;

namespace PRIDETIX.SqlRace.RTA
{
    internal interface IRTAMountedSessionAccess
    {
        void UpdateSession(Session session);
        void ExtendTimeRange(StreamTimeRange timeRange);
        void AddConfiguration(IMountedConfiguration config);
        void BindConfiguration(IEnumerable<KeyValuePair<string, uint>> channelOffsets);
        /// <summary>
        /// Every single-message Add below has a chunk counterpart. The sample variants of both take
        /// the same uint local channel offset, while events take none.
        /// </summary>
        void AddEvent(Event data);
        void AddRowData(RowData data, uint localChannelOffset);
        void AddPeriodicData(PeriodicData data, uint localChannelOffset);
        void AddTimestampedData(TimestampedData data, uint localChannelOffset);
        void AddEventsChunk(Chunk chunk);
        void AddRowDataChunk(Chunk chunk, uint localChannelOffset);
        void AddPeriodicDataChunk(Chunk chunk, uint localChannelOffset);
        void AddTimestampedDataChunk(Chunk chunk, uint localChannelOffset);

        event EventHandler<UnresolvedChannelEventArgs> UnresolvedChannelRequest;
        event EventHandler<UnresolvedEventsEventArgs> UnresolvedEventsRequest;
        event EventHandler<UnresolvedConfigurationEventArgs> UnresolvedConfiguration;
    }
}
