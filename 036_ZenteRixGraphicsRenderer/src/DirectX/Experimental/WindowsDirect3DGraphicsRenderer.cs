namespace ZenteRix.Graphics.Renderer.DirectX.Experimental
{
    using System;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Api.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.Interfaces;

    /// <summary>
    ///     Used to render graphics with a Direct3D back buffer.
    /// </summary>
    public sealed class WindowsDirect3DGraphicsRenderer : ZenteRix.Api.Core.System.DisposableBase
    {
        #region Fields

        /// <summary>
        ///     The logger.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        ///     The Direct3D device.
        /// </summary>
        private IWindowsDirect3D direct3D;

        /// <summary>
        ///     The graphics device.
        /// </summary>
        private IDirect3DGraphics graphics;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="WindowsDirect3DGraphicsRenderer" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public WindowsDirect3DGraphicsRenderer(ILogger logger)
        {
            this.logger = logger;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Renders the specified draw graphics.
        /// </summary>
        /// <param name="drawGraphics">The draw graphics.</param>
        /// <param name="waitForVSync">if set to <c>true</c> [wait for v sync].</param>
        public void Render(Action<IGraphics> drawGraphics, bool waitForVSync)
        {
            // Draws and presents in one call on the device created by SetClientDetails.
            // SetClientDetails must be called first.
            this.graphics.BeginDraw();

            drawGraphics.Invoke(this.graphics);

            this.graphics.EndDraw();

            this.direct3D.Present(waitForVSync);
        }

        /// <summary>
        ///     Sets the client details.
        /// </summary>
        /// <param name="clientDetails">The client details.</param>
        public void SetClientDetails(ClientDetails clientDetails)
        {
            // The device is rebuilt for each set of client details, such as a new size or window.
            // A fixed WindowsForms option is used, so the caller's graphics options are ignored.
            var graphicsOptions = new GraphicsOptions(SwapChainSubSystem.WindowsFormsDirect3D, false);

            this.direct3D?.Dispose();
            // The old device is disposed before its replacement is created, so the two never
            // coexist.
            this.direct3D = WindowsDirect3D.Create(this.logger, graphicsOptions, clientDetails);

            this.graphics?.Dispose();
            this.graphics = Direct3DGraphics.Create(this.direct3D);
        }

        #endregion

        #region Methods

        protected override void OnDisposeManagedResources()
        {
            this.graphics?.Dispose();
            this.direct3D?.Dispose();
        }

        #endregion
    }
}
