namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Win32Hwnd
{
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Api.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.Experimental.Win32Hwnd.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.Interfaces;

    /// <summary>
    /// Swap chain for a raw window handle. The front buffer is given the back buffer on each
    /// refresh instead of holding a reference to it.
    /// </summary>
    internal sealed class Win32HwndDirect3DSwapChain : SwapChainBase
    {
        #region Fields

        /// <summary>
        ///     The back buffer.
        /// </summary>
        private readonly IWindowsDirect3DBackBuffer backBuffer;

        /// <summary>
        ///     The front buffer.
        /// </summary>
        private readonly IWin32HwndDirect3DFrontBuffer frontBuffer;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="Win32HwndDirect3DSwapChain" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="graphicsOptions">The graphics options.</param>
        /// <param name="renderer">The graphics renderer.</param>
        public Win32HwndDirect3DSwapChain(ILogger logger, GraphicsOptions graphicsOptions, IGraphicsRenderer renderer)
            : base(graphicsOptions, renderer)
        {
            this.backBuffer = new WindowsDirect3DBackBuffer(logger, graphicsOptions, renderer);
            this.BackBuffer = this.backBuffer;

            this.frontBuffer = new Win32HwndDirect3DFrontBuffer();
            this.FrontBuffer = this.frontBuffer;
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
