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
        OnDemand = 0x4
    }
}
