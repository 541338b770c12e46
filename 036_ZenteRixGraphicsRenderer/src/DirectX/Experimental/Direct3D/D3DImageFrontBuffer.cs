/*
 * Lazily creates the WPF D3DImage used as this front buffer's Source, then has the back buffer
 * present into it.
 */
namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct3D
{
    using System.Windows.Interop;
    using ZenteRix.Graphics.Renderer.DirectX.Experimental.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.WindowsForms.Interfaces;

    internal sealed class D3DImageFrontBuffer : ImageSourceFrontBufferBase, ID3DImageFrontBuffer
    {
        /// <summary>
        ///     Present the specified back buffer.
        /// </summary>
        /// <param name="backBuffer">The back buffer.</param>
        public void Present(ID3DImageBackBuffer backBuffer)
        {
            var imageSource = (D3DImage)this.Source;
            // Source stays null until the first Present, so the image is made once and reused
            // afterwards.
            if (imageSource == null)
            {
                imageSource = new D3DImage();
                this.Source = imageSource;
            }

            backBuffer.Present(imageSource);
        }
    }
}
