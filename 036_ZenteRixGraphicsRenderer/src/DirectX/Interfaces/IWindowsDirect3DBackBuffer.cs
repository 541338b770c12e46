/*
 * A Windows Direct3D back buffer with a parameterless Present.
 */
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.DirectX.Interfaces
{
    internal interface IWindowsDirect3DBackBuffer : IBackBuffer
    {
        #region Methods

        void Present();

        #endregion
    }
}
