/*
 * An experimental front buffer contract that presents from a D3DImage back buffer.
 */
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Interfaces
{
    internal interface ID3DImageFrontBuffer : IFrontBuffer
    {
        #region Methods

        void Present(ID3DImageBackBuffer backBuffer);

        #endregion
    }
}
