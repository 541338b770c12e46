/*
 * A bitmap front buffer that renders from a given bitmap back buffer.
 */
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap.Interfaces
{
    internal interface IBitmapFrontBuffer : IFrontBuffer
    {
        void Render(IBitmapBackBuffer backBuffer);
    }
}
