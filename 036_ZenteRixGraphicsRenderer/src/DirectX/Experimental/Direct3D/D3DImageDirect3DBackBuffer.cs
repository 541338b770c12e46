namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct3D
{
    using System.Windows.Interop;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Api.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.Experimental.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
    using ZenteRix.Graphics.Renderer.Interfaces;

    /// <summary>
    /// Back buffer for WPF. It renders through a D3D11 texture shared with D3D9 and shown by a
    /// D3DImage.
    /// </summary>
    internal sealed class D3DImageDirect3DBackBuffer : BackBufferBase, ID3DImageBackBuffer
    {
        #region Fields

        /// <summary>
        ///     The Direct3D device.
        /// </summary>
        private ID3DImageDirect3D direct3D;

        /// <summary>
        ///     The graphics device.
        /// </summary>
        private IDirect3DGraphics graphics;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="D3DImageDirect3DBackBuffer" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="graphicsOptions">The graphics options.</param>
        public D3DImageDirect3DBackBuffer(ILogger logger, GraphicsOptions graphicsOptions)
            : base(logger, graphicsOptions)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the graphics.
        /// </summary>
        /// <value>The graphics.</value>
        public override IGraphicsInternal Graphics
        {
            get
            {
                return this.graphics;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Present the image source.
        /// </summary>
        /// <param name="imageSource">The image source.</param>
        public void Present(D3DImage imageSource)
        {
            lock (this.BackBufferLock)
            {
                // While a reset is pending, the D3D objects may be disposed or recreated, so
                // nothing is presented.
                if (this.IsResetBackBufferPending)
                {
                    return;
                }

                this.direct3D.Present(imageSource);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Clears the graphics.
        /// </summary>
        protected override void OnClearGraphics()
        {
            this.graphics?.Dispose();
            this.graphics = null;

            this.direct3D?.Dispose();
            this.direct3D = null;
        }

        /// <summary>
        ///     Inits the graphics.
        /// </summary>
        protected override void OnInitGraphics()
        {
            this.direct3D = D3DImageDirect3D.Create(this.Logger, this.GraphicsOptions, this.ClientDetails);
            this.graphics = Direct3DGraphics.Create(this.direct3D);
        }

        #endregion
    }
}
