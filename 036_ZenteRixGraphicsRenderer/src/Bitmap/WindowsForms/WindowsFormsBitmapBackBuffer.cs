/*
 * Keeps the drawing surface for the Windows Forms bitmap path as a double-buffered GDI graphics
 * object. OnInitGraphics creates it and OnClearGraphics disposes it. Render copies it into the
 * front buffer's GDI graphics. The graphics and gdiGraphics fields hold the same object through
 * two interfaces. One lock guards creation, clearing and copying, so Render never sees the pair
 * half assigned or already disposed.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Bitmap.WindowsForms.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap.WindowsForms
{
    internal sealed class WindowsFormsBitmapBackBuffer : BackBufferBase, IWindowsFormsBitmapBackBuffer
    {
        #region Private Fields

        private readonly object graphicsLock = new object();
        private IGdiGraphics gdiGraphics;
        private IGraphicsInternal graphics;

        #endregion

        #region Constructors

        public WindowsFormsBitmapBackBuffer(ILogger logger, GraphicsOptions graphicsOptions) : base(logger, graphicsOptions)
        {
        }

        #endregion

        #region IWindowsFormsBitmapBackBuffer Implementation

        public override IGraphicsInternal Graphics
        {
            get
            {
                return graphics;
            }
        }

        public void Render(IGdiGraphics frontBufferGraphics)
        {
            lock (graphicsLock)
            {
                // Does nothing while no graphics exist, for example before init or after a clear.
                gdiGraphics?.CopyGraphics(frontBufferGraphics);
            }
        }

        #endregion

        #region Protected Override Methods

        protected override void OnClearGraphics()
        {
            lock (graphicsLock)
            {
                graphics?.Dispose();
                graphics = null;
                // Both references are nulled together under the lock, so Render cannot copy from
                // the disposed object.
                gdiGraphics = null;
            }
        }

        protected override void OnInitGraphics()
        {
            lock (graphicsLock)
            {
                graphics = GdiGraphics.CreateDoubleBuffered(GraphicsOptions, ClientDetails);
                // The same object is kept as IGdiGraphics for copying. The cast throws if the
                // created object does not implement that interface.
                gdiGraphics = (IGdiGraphics)graphics;
            }
        }

        #endregion
    }
}
