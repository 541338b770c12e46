using System;
using System.Collections.Immutable;
using System.Linq;
using ZenteRix.Api.Data;

namespace ZenteRix.Client.Platform.Data
{
    /// <summary>
    /// <see cref="IMarker"/> over a marker of a loaded SQL Race session; a stored marker has no previous identity.
    /// </summary>
    public sealed class SqlRaceMarker : IMarker
    {
        public SqlRaceMarker(PRIDETIX.SqlRace.Domain.Marker marker)
        {
            Marker = marker;
        }

        /// <summary>
        /// The stored marker itself, for callers that need more than this view gives.
        /// </summary>
        public PRIDETIX.SqlRace.Domain.Marker Marker { get; }

        public string Label => Marker.Label;

        public long? StartTimestamp => Marker.StartTimestamp;

        public long? EndTimestamp => Marker.EndTimestamp;

        public Guid MarkerGuid => Marker.MarkerGuid;

        public Guid PreviousMarkerGuid => Guid.Empty;

        public string Description => Marker.Description;

        public string MarkerType => Marker.MarkerType;

        /// <summary>
        /// New wrappers in a new list on every read: the list's count is fixed at the read, while
        /// each wrapper reads its label live.
        /// </summary>
        public ImmutableList<IMarkerProperty> Properties =>
            Marker.Properties.Select(p => (IMarkerProperty)new SqlRaceMarkerProperty(p)).ToImmutableList();

        public bool IsTransient => Marker.IsTransient;
    }
}
