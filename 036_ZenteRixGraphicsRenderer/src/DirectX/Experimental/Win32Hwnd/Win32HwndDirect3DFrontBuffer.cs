/*
 * Front buffer with no image of its own. Present only forwards to the back buffer, which does all
 * of the presenting.
 */
namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Win32Hwnd
{
    using ZenteRix.Graphics.Renderer.DirectX.Experimental.Win32Hwnd.Interfaces;
    using ZenteRix.Graphics.Renderer.DirectX.Interfaces;

    internal sealed class Win32HwndDirect3DFrontBuffer : FrontBufferBase, IWin32HwndDirect3DFrontBuffer
    {
        /// <summary>
        ///     Presents the buffer.
        /// </summary>
        /// <param name="backBuffer">The back buffer.</param>
        public void Present(IWindowsDirect3DBackBuffer backBuffer)
        {
            backBuffer.Present();
        }
    }
}
