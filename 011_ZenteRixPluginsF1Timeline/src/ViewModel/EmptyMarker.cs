/*
 * Minimal IMarker that carries only a Guid. Every other property is null, default or false, and
 * the timestamp setters and AddProperty throw, so instances can be read but not changed.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    [ExcludeFromCodeCoverage]
    class EmptyMarker : IMarker
    {
        public EmptyMarker(Guid guid)
        {
            this.MarkerGuid = guid;
        }

        /// <summary>
        /// Returns null rather than an empty list; readers must allow for that.
        /// </summary>
        public ImmutableList<IMarkerProperty> Properties => null;

        // Non-nullable properties are actually not used but must be present
        public Guid MarkerGuid { get; }

        public Guid PreviousMarkerGuid { get; }

        public string MarkerType { get; }

        public string Label { get; }

        public string Description { get; }

        public long? StartTimestamp
        {
            get => null;
            // Assigning a timestamp throws NotImplementedException.
            set => throw new NotImplementedException();
        }

        public long? EndTimestamp
        {
            get => null;
            set => throw new NotImplementedException();
        }

        public bool IsTransient => false;

        /// <summary>
        /// Adding a property always throws NotSupportedException.
        /// </summary>
        public void AddProperty(IMarkerProperty property) => throw new NotSupportedException();
    }
}
