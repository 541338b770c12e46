/*
 * Events graphics item with toggles for events, the date marker and drag offset mode.
 */
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IEvents : IGraphicsItem
    {
        bool ShowEvents { get; set; }
        bool ShowDateMarker { get; set; }
        bool IsInDragOffsetMode { get; set; }
    }
}
