/*
 * A Direct3D wrapper, in the experimental interfaces, that can present into a WPF D3DImage.
 */
using System.Windows.Interop;
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;

namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Interfaces
{
    internal interface ID3DImageDirect3D : IDirect3D
    {
        void Present(D3DImage imageSource);
    }
}
