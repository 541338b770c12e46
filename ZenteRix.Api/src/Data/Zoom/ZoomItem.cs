using System;

namespace ZenteRix.Api.Data.Zoom
{
    /// <summary>
    /// One step of a session's zoom history: the range shown before the zoom, and the zoom box's offset
    /// and size in the display that made it, so that undoing the zoom brings both back.
    /// </summary>
    public sealed class ZoomItem
    {
        public DataRange DataRange { get; set; }

        public double ZoomOffset { get; set; }

        public double ZoomSize { get; set; }

        public Guid OriginatingDisplayIdentifier { get; set; }
    }
}
