using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Defines points in time of interest in the session
    /// </summary>
    public class Marker : EntityBase
    {
        public const string DefaultMarkerType = "MARKER";

        /// <summary>
        /// The marker type is empty here, so the next constructor substitutes DefaultMarkerType.
        /// </summary>
        public Marker(long startTimestamp, string label) : this(startTimestamp, label, string.Empty, string.Empty){}

        /// <summary>
        /// The start timestamp is also used as the end, and an empty type becomes "MARKER".
        /// </summary>
        public Marker(long startTimestamp, string label, string description, string markerType)
            : this(startTimestamp, startTimestamp, label, string.IsNullOrEmpty(markerType) ? DefaultMarkerType : markerType, description)
        {
        }

        /// <summary>
        /// Creates a marker that can then be passed to a SessionRecorder
        /// </summary>
        /// <param name="startTimestamp">Nanoseconds from the start of the session</param>
        /// <param name="endTimestamp">Nanoseconds from the start of the session, null if this is an info marker</param>
        /// <param name="label">Display text for the marker</param>
        /// <param name="markerType">Type of marker, used for filtering and rendering</param>
        /// <param name="description">Descriptive text for the user to see</param>
        /// <param name="guid">Uniquely identifies the marker, if not set a new guid is generated</param>
        /// <exception cref="ArgumentException">Label or marker type is empty or null</exception>
        /// <exception cref="ArgumentException"><paramref name="startTimestamp"/> or <paramref name="endTimestamp"/> are less than zero</exception>
        public Marker(long? startTimestamp, long? endTimestamp, string label, string markerType, string description, string guid = null)
        {
            if (string.IsNullOrEmpty(label)) throw new ArgumentException("label is required", nameof(label));
            if (string.IsNullOrEmpty(markerType)) throw new ArgumentException("markerType is required", nameof(markerType));

            // The marker type may be at most 32 characters.
            ValidationHelper.ValidateArgumentLength(markerType, nameof(markerType), 32);

            // A null timestamp passes, because a lifted comparison with null is false.
            if (startTimestamp < 0) throw new ArgumentException($"Value cannot be less than zero.", nameof(startTimestamp));
            if (endTimestamp < 0) throw new ArgumentException($"Value cannot be less than zero.", nameof(endTimestamp));

            // A guid that is supplied must parse, otherwise Guid.Parse throws FormatException.
            MarkerGuid = string.IsNullOrEmpty(guid) ? Guid.NewGuid() : Guid.Parse(guid);
            MarkerType = markerType;
            Label = label;
            Description = description;
            StartTimestamp = startTimestamp;
            EndTimestamp = endTimestamp;
            IsTransient = false;
        }

        /// <summary>
        /// This method is used when processing input parameter transient markers.
        /// </summary>
        /// <param name="startTimestamp">Nanoseconds from the start of the session</param>
        /// <param name="endTimestamp">Nanoseconds from the start of the session, null if this is an info marker</param>
        /// <param name="label">Display text for the marker</param>
        /// <param name="markerType">Type of marker, used for filtering and rendering</param>
        /// <param name="description">Descriptive text for the user to see</param>
        /// <param name="guid">Uniquely identifies the marker, if not set a new guid is generated</param>
        /// <exception cref="ArgumentException">Label or marker type is empty or null</exception>
        /// <exception cref="ArgumentException"><paramref name="startTimestamp"/> or <paramref name="endTimestamp"/> are less than zero</exception>
        public static Marker CreateTransientMarker(long? startTimestamp, long? endTimestamp, string label, string markerType, string description, string guid = null)
        {
            // The initializer runs after the constructor, so validation is the same as for a
            // normal marker.
            return new Marker(startTimestamp, endTimestamp, label, markerType, description, guid) { IsTransient = true };
        }
        
        /// <summary>
        /// Kept private. Properties returns a snapshot, so labels can only be added through
        /// AddLabel.
        /// </summary>
        private readonly List<MarkerLabel> properties = new List<MarkerLabel>();

        public void AddLabel(MarkerLabel label)
        {
            // Copies the marker's Id at the moment of adding. A later change to Id is not carried
            // over.
            label.MarkerId = Id;
            properties.Add(label);
        }

        /// <summary>
        /// Marker Name/Value properties
        /// </summary>
        public ImmutableList<MarkerLabel> Properties => properties.ToImmutableList();

        /// <summary>
        /// Unique guid for this marker, can be used by the caller to track a lifetime
        /// </summary>
        public Guid MarkerGuid { get; internal set; }

        /// <summary>
        /// <see cref="Marker.DefaultMarkerType"/>, or set when constructing marker
        /// </summary>
        public string MarkerType { get; }

        /// <summary>
        /// Validated as non-empty. Description is not validated and may be null.
        /// </summary>
        public string Label { get; }
        public string Description { get; }

        /// <summary>
        /// Nanoseconds from start of session, null if this is a transient info marker
        /// </summary>
        public long? StartTimestamp { get; }

        /// <summary>
        /// Nanoseconds from start of session, null if this is not a ranged marker <see cref="StartTimestamp"/> equal <see cref="EndTimestamp"/>
        /// </summary>
        public long? EndTimestamp { get; internal set; }

        /// <summary>
        /// True is this is a transient info marker
        /// </summary>
        public bool IsTransient { get; private set; }

        public override string ToString()
        {
            return $"Marker guid: {MarkerGuid}, type: {MarkerType}, label: {Label}, description {Description}, start timestamp: {StartTimestamp}, end timestamp {EndTimestamp}";
        }

        public string ToStringWithTransient()
        {
            return $"Marker guid: {MarkerGuid}, type: {MarkerType}, label: {Label}, description {Description}, start timestamp: {StartTimestamp}, end timestamp {EndTimestamp}, transient: {IsTransient}";
        }
    }
}
