/*
 * A Windows Forms bitmap front buffer with a parameterless Render call.
 */
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap.WindowsForms.Interfaces
{
    internal interface IWindowsFormsBitmapFrontBuffer : IFrontBuffer
    {
        #region Methods

        void Render();

        #endregion
    }
}
