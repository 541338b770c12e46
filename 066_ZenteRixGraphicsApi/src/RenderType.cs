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
        All = RenderGraphics | RenderInteractiveGraphics
    }
}
