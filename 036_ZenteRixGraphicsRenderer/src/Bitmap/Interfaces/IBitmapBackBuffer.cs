/*
 * A bitmap back buffer that can render itself into a WPF WriteableBitmap.
 */
using System.Windows.Media.Imaging;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap.Interfaces
{
    internal interface IBitmapBackBuffer : IBackBuffer
    {
        void Render(WriteableBitmap imageSource);
    }
}
