/*
 * An experimental back buffer contract that presents its contents into a WPF D3DImage.
 */
using System.Windows.Interop;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Interfaces
{
    internal interface ID3DImageBackBuffer : IBackBuffer
    {
        #region Methods

        void Present(D3DImage imageSource);

        #endregion
    }
}
