/*
 * A Windows Forms Direct3D front buffer with a parameterless Present.
 */
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.DirectX.WindowsForms.Interfaces
{
    internal interface IWindowsFormsDirect3DFrontBuffer : IFrontBuffer
    {
        #region Methods

        void Present();

        #endregion
    }
}
