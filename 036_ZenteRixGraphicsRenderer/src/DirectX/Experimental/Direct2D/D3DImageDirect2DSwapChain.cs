/*
 * Pairs a D3DImage front buffer with the Direct2D-on-Direct3D back buffer as a swap chain. The
 * constructor creates both buffers and registers them with the base class. A front buffer refresh
 * asks the front buffer to present from the back buffer.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct3D;
using ZenteRix.Graphics.Renderer.DirectX.Experimental.Interfaces;

namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct2D
{
    internal sealed class D3DImageDirect2DSwapChain : SwapChainBase
    {
        #region fields

        /// <summary>
        /// Typed copies of the base BackBuffer and FrontBuffer, kept so OnRefreshFrontBuffer can
        /// call the D3DImage-specific members.
        /// </summary>
        private readonly ID3DImageBackBuffer backBuffer;
        private readonly ID3DImageFrontBuffer frontBuffer;

        #endregion

        #region constructor/destructor

        public D3DImageDirect2DSwapChain(ILogger logger, GraphicsOptions graphicsOptions, IGraphicsRenderer renderer) :
            base(graphicsOptions, renderer)
        {
            this.frontBuffer = new D3DImageFrontBuffer();
            this.FrontBuffer = this.frontBuffer;

            this.backBuffer = new D3DImageDirect2DBackBuffer(logger, graphicsOptions);
            this.BackBuffer = this.backBuffer;
        }

        #endregion

        #region methods

        protected override void OnRefreshFrontBuffer()
        {
            this.frontBuffer.Present(this.backBuffer);
        }

        #endregion
    }
}
