/*
 * Ties the bitmap front and back buffers into a swap chain. The constructor creates both buffers,
 * keeps typed references for its own use and hands them to the base properties. Each front buffer
 * refresh makes the front buffer render from the back buffer.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Bitmap.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap
{
    internal sealed class BitmapSwapChain :
        SwapChainBase
    {
        #region fields

        private readonly IBitmapBackBuffer backBuffer;
        private readonly IBitmapFrontBuffer frontBuffer;

        #endregion

        #region constructor/destructor

        public BitmapSwapChain(ILogger logger, GraphicsOptions graphicsOptions, IGraphicsRenderer renderer) :
            base(graphicsOptions, renderer)
        {
            this.frontBuffer = new BitmapFrontBuffer();
            this.FrontBuffer = this.frontBuffer;

            this.backBuffer = new BitmapBackBuffer(logger, graphicsOptions);
            this.BackBuffer = this.backBuffer;
        }

        #endregion

        #region methods

        protected override void OnRefreshFrontBuffer()
        {
            this.frontBuffer.Render(this.backBuffer);
        }

        #endregion
    }
}
