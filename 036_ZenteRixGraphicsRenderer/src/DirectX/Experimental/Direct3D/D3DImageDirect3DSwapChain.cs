namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct3D
{
    using System.Windows.Interop;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Api.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.Experimental.Interfaces;

    /// <summary>
    /// Swap chain for WPF. On refresh, the front buffer's D3DImage is handed to the back buffer for
    /// presenting.
    /// </summary>
    internal sealed class D3DImageDirect3DSwapChain : SwapChainBase
    {
        #region Fields

        /// <summary>
        ///     The back buffer.
        /// </summary>
        private readonly ID3DImageBackBuffer backBuffer;

        /// <summary>
        ///     The front buffer.
        /// </summary>
        private readonly ID3DImageFrontBuffer frontBuffer;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="D3DImageDirect3DSwapChain" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="graphicsOptions">The graphics options.</param>
        /// <param name="renderer">The graphics renderer.</param>
        public D3DImageDirect3DSwapChain(ILogger logger, GraphicsOptions graphicsOptions, IGraphicsRenderer renderer)
            : base(graphicsOptions, renderer)
        {
            this.frontBuffer = new D3DImageFrontBuffer();
            this.FrontBuffer = this.frontBuffer;

            this.backBuffer = new D3DImageDirect3DBackBuffer(logger, graphicsOptions);
            this.BackBuffer = this.backBuffer;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Called when [refresh front buffer].
        /// </summary>
        protected override void OnRefreshFrontBuffer()
        {
            this.frontBuffer.Present(this.backBuffer);
        }

        #endregion
    }
}
