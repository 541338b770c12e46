/*
 * Read-only per-frame drawing state: border extents, client details, the interaction item pool,
 * display area validity, and the x-axis start and end nano values.
 */
using ZenteRix.Graphics.Api;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IFrameProperties
    {
        IBorderExtents Border { get; }
        ClientDetails ClientDetails { get; }
        InteractionItemPool InteractionItemPool { get; }
        bool IsDisplayAreaValid { get; }
        long XAxisEndNanoValue { get; }
        long XAxisStartNanoValue { get; }
    }
}
