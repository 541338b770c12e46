using System;
using System.Collections.Immutable;

namespace ZenteRix.Api.Data
{
    /// <summary>
    /// A marker of a session: a point in time or a range, of a type (laps are markers too), with its properties.
    /// </summary>
    public interface IMarker : IInterval
    {
        string Label { get; }

        Guid MarkerGuid { get; }

        Guid PreviousMarkerGuid { get; }

        string Description { get; }

        string MarkerType { get; }

        ImmutableList<IMarkerProperty> Properties { get; }

        /// <summary>
        /// Whether the marker lives only in memory (not stored with the session).
        /// </summary>
        bool IsTransient { get; }

        /// <summary>
        /// The marker's start; a marker whose times are fixed refuses a new one.
        /// </summary>
        new long? StartTimestamp
        {
            get => ((IInterval)this).StartTimestamp;
            set => throw new InvalidOperationException("The marker's times cannot be changed.");
        }

        /// <summary>
        /// The marker's end; a marker whose times are fixed refuses a new one.
        /// </summary>
        new long? EndTimestamp
        {
            get => ((IInterval)this).EndTimestamp;
            set => throw new InvalidOperationException("The marker's times cannot be changed.");
        }
    }
}
