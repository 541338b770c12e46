/*
 * Paints the bitmap back buffer onto a Windows Forms surface. Render and DrawInteractiveGraphics
 * only raise Invalidated; the actual drawing happens in Paint. Paint creates a private GDI
 * graphics object on first use, sized from this buffer's ClientDetails. When asked to update,
 * Paint copies the back buffer into it and has the renderer redraw interactive graphics on top. It
 * then draws the clip rectangle to the target's device context. Changing client details discards
 * that object, so the next Paint rebuilds it.
 */
using System;
using System.Drawing;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Bitmap.WindowsForms.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap.WindowsForms
{
    internal sealed class WindowsFormsBitmapFrontBuffer : FrontBufferBase, IWindowsFormsBitmapFrontBuffer, IGraphicsFrontBufferWindowsForms
    {
        #region Private Fields

        private readonly IWindowsFormsBitmapBackBuffer backBuffer;
        private readonly IGraphicsRenderer renderer;
        private IGdiGraphics gdiGraphics;
        private IGraphicsInternal graphics;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the back buffer to copy from and the renderer that redraws interactive graphics on
        /// each update.
        /// </summary>
        public WindowsFormsBitmapFrontBuffer(IWindowsFormsBitmapBackBuffer backBuffer, IGraphicsRenderer renderer)
        {
            this.backBuffer = backBuffer;
            this.renderer = renderer;
        }

        #endregion

        #region Implementation of IGraphicsFrontBufferWindowsForms

        public event EventHandler Invalidated;

        public void DrawInteractiveGraphics(Action<IGraphics> drawAction, ClientDetails clientDetails)
        {
            FireInvalidated();
        }

        public void Paint(System.Drawing.Graphics frontBufferGraphics, GraphicsRectangle clipRectangle, bool updateGraphics)
        {
            var backBufferGraphics = backBuffer.Graphics;
            // If the back buffer has no graphics yet, Paint fills the surface with black and
            // builds nothing.
            if (backBufferGraphics == null)
            {
                frontBufferGraphics.Clear(Color.Black);
                return;
            }

            if (gdiGraphics == null)
            {
                graphics = GdiGraphics.Create(backBuffer.GraphicsOptions, ClientDetails);
                gdiGraphics = (IGdiGraphics)graphics;
            }

            if (updateGraphics)
            {
                backBuffer.Render(gdiGraphics);
                // The back-buffer copy runs first, so interactive graphics are drawn on top of it
                // rather than overwritten.
                renderer.RedrawInteractiveGraphics(graphics);
            }

            // The device context is held only while drawing and then released. The
            // System.Drawing.Graphics object cannot be used while its HDC is out.
            var hdc = frontBufferGraphics.GetHdc();
            gdiGraphics.RenderGraphics(hdc, clipRectangle);
            frontBufferGraphics.ReleaseHdc(hdc);
        }

        #endregion

        #region IWindowsFormsBitmapFrontBuffer Implementation

        public void Render()
        {
            FireInvalidated();
        }

        #endregion

        #region Protected Override Methods

        protected override void OnClearGraphics()
        {
            graphics?.Dispose();
            graphics = null;
            gdiGraphics = null;
        }

        protected override bool OnSetClientDetails()
        {
            // Dropping the private graphics makes the next Paint recreate it at the new client
            // size. The call always reports success.
            ClearGraphics();
            return true;
        }

        #endregion

        #region Private Methods

        private void FireInvalidated()
        {
            Invalidated?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
