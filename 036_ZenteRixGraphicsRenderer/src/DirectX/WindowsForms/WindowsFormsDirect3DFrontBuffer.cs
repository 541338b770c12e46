namespace ZenteRix.Graphics.Renderer.DirectX.WindowsForms
{
    using System;
    using System.Drawing;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Api.Geometry;
    using ZenteRix.Graphics.Api.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.WindowsForms.Interfaces;

    using GraphicsRectangle = ZenteRix.Graphics.Api.Geometry.GraphicsRectangle;

    /// <summary>
    /// Window front buffer with no surface of its own. Painting and interactive redraws both just
    /// present the shared back buffer.
    /// </summary>
    internal sealed class WindowsFormsDirect3DFrontBuffer : FrontBufferBase, IWindowsFormsDirect3DFrontBuffer
    {
        #region Fields

        /// <summary>
        ///     The back buffer.
        /// </summary>
        private readonly IWindowsDirect3DBackBuffer backBuffer;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="WindowsFormsDirect3DFrontBuffer" /> class.
        /// </summary>
        /// <param name="backBuffer">The back buffer.</param>
        public WindowsFormsDirect3DFrontBuffer(IWindowsDirect3DBackBuffer backBuffer)
        {
            this.backBuffer = backBuffer;
        }

        #endregion

        #region Public Events

        /// <summary>
        ///     Occurs when the front buffer has been invalidated.
        /// </summary>
        public event EventHandler Invalidated;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Draws the interactive graphics.
        /// </summary>
        /// <param name="drawAction">The draw action.</param>
        /// <param name="clientDetails">The client details.</param>
        public void DrawInteractiveGraphics(Action<IGraphics> drawAction, ClientDetails clientDetails)
        {
            // Interactive graphics are drawn inside the back buffer's Present through the
            // renderer, so drawAction is not invoked here.
            this.Present();
        }

        /// <summary>
        ///     Paints the specified front buffer graphics.
        /// </summary>
        /// <param name="frontBufferGraphics">The front buffer graphics.</param>
        /// <param name="clipRectangle">The clip rectangle.</param>
        /// <param name="updateGraphics">Whether to update the graphics.</param>
        public void Paint(System.Drawing.Graphics frontBufferGraphics, GraphicsRectangle clipRectangle, bool updateGraphics)
        {
            // Before the graphics exist, or after they are cleared, the window is painted black
            // through GDI+ rather than presented.
            if (this.backBuffer.Graphics == null)
            {
                frontBufferGraphics.Clear(Color.Black);
                return;
            }

            this.Present();
        }

        /// <summary>
        ///     Presents the buffer.
        /// </summary>
        public void Present()
        {
            this.backBuffer.Present();
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Fires the invalidated.
        /// </summary>
        private void FireInvalidated()
        {
            this.Invalidated?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
