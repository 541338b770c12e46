/*
 * Wires up the Windows Forms bitmap swap chain. The back buffer is built first, because the front
 * buffer's constructor needs it; both are then registered with the base class. Refreshing the
 * front buffer only calls its Render, which raises Invalidated so the host repaints.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Bitmap.WindowsForms.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap.WindowsForms
{
    internal sealed class WindowsFormsBitmapSwapChain : SwapChainBase
    {
        #region Private Fields

        private readonly IWindowsFormsBitmapFrontBuffer frontBuffer;

        #endregion

        #region Constructors

        public WindowsFormsBitmapSwapChain(ILogger logger, GraphicsOptions graphicsOptions, IGraphicsRenderer renderer) : base(graphicsOptions, renderer)
        {
            var backBuffer = new WindowsFormsBitmapBackBuffer(logger, graphicsOptions);
            BackBuffer = backBuffer;
            frontBuffer = new WindowsFormsBitmapFrontBuffer(backBuffer, renderer);
            FrontBuffer = frontBuffer;
        }

        #endregion

        #region Protected Override Methods

        protected override void OnRefreshFrontBuffer()
        {
            frontBuffer.Render();
        }

        #endregion
    }
}
