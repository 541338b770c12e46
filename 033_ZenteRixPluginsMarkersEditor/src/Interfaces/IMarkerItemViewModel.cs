/*
 * Gives a read-only view of one listed marker. ToDto copies these values and uses EndTime only
 * when IsRange is true.
 */
using System;
using System.Collections.Immutable;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.MarkersEditor.Interfaces
{
    public interface IMarkerItemViewModel
    {
        string Description { get; }
        long EndTime { get; }
        bool IsRange { get; }
        bool IsTransient { get; }
        string Label { get; }
        Guid MarkerGuid { get; }
        long StartTime { get; }
        string MarkerType { get; }
        /// <summary>
        /// ToDto skips a null list and copies every entry otherwise.
        /// </summary>
        ImmutableList<IMarkerProperty> Properties { get; }

        long Duration { get; }
    }
}
