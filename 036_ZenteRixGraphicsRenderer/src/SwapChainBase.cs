/*
 * Pairs a back buffer and a front buffer that subclasses assign through the protected setters.
 * Drawing calls and graphics initialisation go to the back buffer, clearing goes to both, and
 * refreshing the front buffer is left to the subclass. Every public method dereferences the
 * buffers, so both must be assigned before any of them is called.
 */
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer
{
    internal abstract class SwapChainBase : DisposableBase, ISwapChainInternal
    {

        private readonly GraphicsOptions graphicsOptions;

        #region Constructors

        protected SwapChainBase(GraphicsOptions graphicsOptions, IGraphicsRenderer renderer)
        {
            this.graphicsOptions = graphicsOptions;
            this.Renderer = renderer;
        }

        #endregion

        #region Properties

        public IBackBuffer BackBuffer { get; protected set; }

        public IFrontBuffer FrontBuffer { get; protected set; }

        /// <summary>
        /// Exposes the back buffer's graphics, so drawing code always targets the back buffer.
        /// </summary>
        public IGraphicsInternal Graphics => this.BackBuffer.Graphics;

        protected IGraphicsRenderer Renderer { get; }

        public SwapChainSubSystem SwapChainSubSystem => this.graphicsOptions.SwapChain;


        #endregion

        #region Methods

        public void BeginDraw()
        {
            this.BackBuffer.BeginDraw(); 
        }

        /// <summary>
        /// The front buffer is cleared first, then the back buffer.
        /// </summary>
        public void ClearGraphics()
        {
            this.FrontBuffer.ClearGraphics();
            this.BackBuffer.ClearGraphics();
        }

        public void EndDraw()
        {
            this.BackBuffer.EndDraw();
        }

        public bool InitGraphics()
        {
            return this.BackBuffer.InitGraphics();
        }

        public void RefreshFrontBuffer()
        {
            this.OnRefreshFrontBuffer();
        }

        public bool SetClientDetails(ClientDetails clientDetails)
        {
            // The front buffer decides whether the new client details apply. The back buffer is
            // updated, and true returned, only when the front buffer accepts them.
            if (this.FrontBuffer.SetClientDetails(clientDetails))
            {
                this.BackBuffer.SetClientDetails(clientDetails);
                return true;
            }
            return false;
        }

        protected override void OnDisposeManagedResources()
        {
            // The swap chain disposes both buffers it holds, front first.
            this.FrontBuffer.Dispose();
            this.BackBuffer.Dispose();
        }

        /// <summary>
        /// Subclasses define how the back buffer's content reaches the front buffer.
        /// </summary>
        protected abstract void OnRefreshFrontBuffer();

        #endregion
    }
}
