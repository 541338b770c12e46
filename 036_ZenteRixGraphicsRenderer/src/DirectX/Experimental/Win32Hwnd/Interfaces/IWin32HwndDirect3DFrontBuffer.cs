/*
 * An experimental front buffer for a Win32 window handle, which presents from a Windows Direct3D
 * back buffer.
 */
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Win32Hwnd.Interfaces
{
    internal interface IWin32HwndDirect3DFrontBuffer : IFrontBuffer
    {
        #region Methods

        void Present(IWindowsDirect3DBackBuffer backBuffer);

        #endregion
    }
}
