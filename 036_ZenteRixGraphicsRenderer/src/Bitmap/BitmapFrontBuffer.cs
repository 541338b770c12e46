/*
 * Shows the back buffer's pixels in WPF by writing them into a WriteableBitmap used as the image
 * source. A fresh bitmap at the client size is created only when a reset was requested.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

using ZenteRix.Graphics.Renderer.Bitmap.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap
{
    internal sealed class BitmapFrontBuffer :
        ImageSourceFrontBufferBase,
        IBitmapFrontBuffer
    {
        #region fields

        private const double BitmapDpi = 96.0;

        #endregion

        #region methods

        public void Render(IBitmapBackBuffer backBuffer)
        {
            WriteableBitmap? emptyImageSource;
            // A reset bitmap uses Pbgra32 at 96 DPI, which matches the premultiplied BGRA bytes of
            // the bitmap graphics, one pixel per device-independent unit.
            if (this.ResetFrontBuffer)
            {
                // when resetting create the new image source
                emptyImageSource = new WriteableBitmap(this.ClientDetails.PixelWidth, this.ClientDetails.PixelHeight, BitmapDpi, BitmapDpi, PixelFormats.Pbgra32, null);
            }
            else
            {
                // get the existing image source
                emptyImageSource = (WriteableBitmap)this.Source;
            }

            backBuffer.Render(emptyImageSource);

            // Source is swapped only after Render has had the chance to fill the new bitmap, and
            // the flag is cleared so later frames reuse it.
            if (this.ResetFrontBuffer)
            {
                // set the new image source
                this.Source = emptyImageSource;
                this.ResetFrontBuffer = false;
            }
        }

        #endregion
    }
}
