using System;

namespace ZenteRix.Graphics.Api
{
    /// <summary>
    /// Flags. All is both render kinds combined, and None means render nothing.
    /// </summary>
    [Flags]
    public enum RenderType
    {
        None = 0x0,
        RenderGraphics = 0x1,
        RenderInteractiveGraphics = 0x2,
        All = RenderGraphics | RenderInteractiveGraphics,

        /// <summary>
        /// The item changed on the user's demand (a handle dragged, a placer opened or closed): the
        /// renderer redraws the graphics layer it draws in.
        /// </summary>
        OnDemand = 0x4,

        // The waveform display's names for the layers its items draw in: items drawn in
        // OnDrawGraphics ask for the graphics layer, items drawn in OnDrawInteractiveGraphics for
        // the interactive one.
        Graphics = RenderGraphics,
        GraphicsLayerRender = RenderGraphics,
        RequireInvalidate = RenderGraphics,
        Draw = RenderGraphics,
        Foreground = RenderGraphics,

        /// <summary>
        /// Nothing valid to draw on top: the graphics layer repaints its background colour only.
        /// </summary>
        FromBackgroundColour = RenderGraphics,
        Interactive = RenderInteractiveGraphics,
        BothRenderers = All,

        /// <summary>
        /// No data any more: both layers repaint so nothing stale is left on screen.
        /// </summary>
        Cleanup = All
    }
}
