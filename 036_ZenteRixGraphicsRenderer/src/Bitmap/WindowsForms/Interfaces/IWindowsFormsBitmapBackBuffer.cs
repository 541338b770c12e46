/*
 * A Windows Forms bitmap back buffer that renders by copying into front-buffer GDI graphics.
 */
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap.WindowsForms.Interfaces
{
    internal interface IWindowsFormsBitmapBackBuffer : IBackBuffer
    {
        #region Methods

        void Render(IGdiGraphics frontBufferGraphics);

        #endregion
    }
}
