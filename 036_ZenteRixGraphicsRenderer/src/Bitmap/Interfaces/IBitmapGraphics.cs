/*
 * Bitmap graphics that can copy pixels into a caller-supplied buffer and stride.
 */
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap.Interfaces
{
    internal interface IBitmapGraphics : IGraphicsInternal
    {
        #region Methods

        void CopyPixels(ref byte[] backBuffer, ref int backBufferStride);

        #endregion
    }
}
