/*
 * Holds one marker's times, label, type, description and identifier as settable properties, plus a
 * private list of properties that callers extend with AddProperty and read back as an immutable
 * snapshot. The static factory sets the init-only IsTransient flag, which otherwise stays false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.MarkersEditor.Models
{
    public class Marker : IMarker
    {
        private readonly List<IMarkerProperty> properties = new();

        public static Marker CreateTransientMarker(long? startTimestamp, long? endTimestamp, string label, string markerType, string description, Guid markerGuid)
        {
            return new Marker
            {
                StartTimestamp = startTimestamp,
                EndTimestamp = endTimestamp,
                Label = label,
                MarkerType = markerType,
                Description = description,
                MarkerGuid = markerGuid,
                IsTransient = true
            };
        }

        public string Description { get; set; }
        public long? EndTimestamp { get; set; }
        public string Label { get; set; }
        public Guid MarkerGuid { get; set; }

        /// <summary>
        /// Reading PreviousMarkerGuid on this class always throws NotSupportedException.
        /// </summary>
        public Guid PreviousMarkerGuid => throw new NotSupportedException();

        public string MarkerType { get; set; }

        /// <summary>
        /// Each read copies the current list into a new immutable list, so later AddProperty calls
        /// do not change a snapshot already taken.
        /// </summary>
        public ImmutableList<IMarkerProperty> Properties => properties.ToImmutableList();

        public long? StartTimestamp { get; set; }
        public bool IsTransient { get; init; }

        public void AddProperty(IMarkerProperty property)
        {
            properties.Add(property);
        }
    }
}
