namespace ZenteRix.Graphics.Renderer.DirectX
{
    using System.Threading;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Api.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
    using ZenteRix.Graphics.Renderer.Interfaces;

    /// <summary>
    /// Back buffer for the window swap chain. It draws the frame once, keeps a resolved copy, and
    /// then overlays interactive graphics on top of that copy at each Present.
    /// </summary>
    internal sealed class WindowsDirect3DBackBuffer : BackBufferBase, IWindowsDirect3DBackBuffer
    {
        #region Fields

        /// <summary>
        ///     The graphic renderer.
        /// </summary>
        private readonly IGraphicsRenderer renderer;

        /// <summary>
        ///     The Direct3D device.
        /// </summary>
        private IWindowsDirect3D direct3D;

        /// <summary>
        ///     The graphics device.
        /// </summary>
        private IDirect3DGraphics graphics;

        /// <summary>
        ///     Whether the back buffer has ever been presented.
        /// </summary>
        private bool hasBackBufferBeenPresented;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="WindowsDirect3DBackBuffer" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="graphicsOptions">The graphics options.</param>
        /// <param name="renderer">The graphics renderer.</param>
        public WindowsDirect3DBackBuffer(ILogger logger, GraphicsOptions graphicsOptions, IGraphicsRenderer renderer)
            : base(logger, graphicsOptions)
        {
            this.renderer = renderer;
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
        ///     Presents the instance.
        /// </summary>
        public void Present()
        {
            // This is the same lock that OnPreBeginDraw takes and OnPostEndDraw releases, so a
            // present never interleaves with a frame being drawn.
            lock (this.BackBufferLock)
            {
                // While a reset is pending or before the graphics exist, there is nothing valid to
                // present.
                if (this.IsResetBackBufferPending || this.graphics == null)
                {
                    return;
                }

                // The first Present after a full draw shows the buffer as drawn by OnPostEndDraw.
                // Every later Present rebuilds the frame from BackBufferCopy plus fresh
                // interactive graphics, because the Discard swap effect leaves the buffer contents
                // undefined after a present.
                if (this.hasBackBufferBeenPresented)
                {
                    this.graphics.BeginDraw();

                    this.graphics.DrawQuad(0, 0, this.ClientDetails.PixelWidth, this.ClientDetails.PixelHeight, this.direct3D.BackBufferCopy, true);

                    this.renderer.RedrawInteractiveGraphics(this.graphics);

                    this.graphics.EndDraw();
                }
                else
                {
                    this.hasBackBufferBeenPresented = true;
                }

                this.direct3D.Present(false);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Called when [clear graphics].
        /// </summary>
        protected override void OnClearGraphics()
        {
            this.graphics?.Dispose();
            this.graphics = null;

            this.direct3D?.Dispose();
            this.direct3D = null;
        }

        /// <summary>
        ///     Called when [init graphics].
        /// </summary>
        protected override void OnInitGraphics()
        {
            this.direct3D = WindowsDirect3D.Create(this.Logger, this.GraphicsOptions, this.ClientDetails);
            this.graphics = Direct3DGraphics.Create(this.direct3D);
        }

        /// <summary>
        ///     Called after [end draw].
        /// </summary>
        protected override void OnPostEndDraw()
        {
            try
            {
                this.direct3D.CopyBackBuffer();

                // Reset so the next Present shows this frame's buffer directly instead of
                // repainting it.
                this.hasBackBufferBeenPresented = false;

                this.graphics.BeginDraw();

                this.renderer.RedrawInteractiveGraphics(this.graphics);

                this.graphics.EndDraw();
            }
            finally
            {
                // Releases the lock taken in OnPreBeginDraw. It sits in finally so a failed
                // overlay draw cannot leave the lock held.
                Monitor.Exit(this.BackBufferLock);
            }
        }

        /// <summary>
        ///     Called before [begin draw].
        /// </summary>
        protected override void OnPreBeginDraw()
        {
            // Re-entry on the thread that already holds the lock skips a second Enter.
            // OnPostEndDraw exits only once, so a nested Enter would leave the lock held.
            if (Monitor.IsEntered(this.BackBufferLock))
            {
                return;
            }

            Monitor.Enter(this.BackBufferLock);
        }

        #endregion
    }
}
