/*
 * A Windows Direct3D wrapper that copies its back buffer to a shader resource and presents, with
 * optional vertical sync.
 */
using SharpDX.Direct3D11;

namespace ZenteRix.Graphics.Renderer.DirectX.Interfaces
{
    internal interface IWindowsDirect3D : IDirect3D
    {
        ShaderResourceView BackBufferCopy { get; }

        void CopyBackBuffer();
        void Present(bool waitForVSync);
    }
}
