namespace ZenteRix.Graphics.Renderer.DirectX.WindowsForms
{
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Api.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.WindowsForms.Interfaces;

    /// <summary>
    /// Swap chain for a window target. The front buffer is only a thin wrapper that presents the
    /// same WindowsDirect3DBackBuffer.
    /// </summary>
    internal sealed class WindowsFormsDirect3DSwapChain : SwapChainBase
    {
        #region Fields

        /// <summary>
        ///     The front buffer.
        /// </summary>
        private readonly IWindowsFormsDirect3DFrontBuffer frontBuffer;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="WindowsFormsDirect3DSwapChain" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="graphicsOptions">The graphics options.</param>
        /// <param name="renderer">The graphics renderer.</param>
        public WindowsFormsDirect3DSwapChain(ILogger logger, GraphicsOptions graphicsOptions, IGraphicsRenderer renderer)
            : base(graphicsOptions, renderer)
        {
            // The back buffer is created first because the front buffer's constructor needs it.
            var backBuffer = new WindowsDirect3DBackBuffer(logger, graphicsOptions, renderer);
            this.BackBuffer = backBuffer;

            this.frontBuffer = new WindowsFormsDirect3DFrontBuffer(backBuffer);

            this.FrontBuffer = this.frontBuffer;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Called when [refresh front buffer].
        /// </summary>
        protected override void OnRefreshFrontBuffer()
        {
            this.frontBuffer.Present();
        }

        #endregion
    }
}
