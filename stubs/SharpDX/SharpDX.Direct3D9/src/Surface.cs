// Stand-in for SharpDX.Direct3D9.Surface (SharpDX.Direct3D9 4.0.1, not served here): the members 036 calls.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// An IDirect3DSurface9, such as a level of a texture; its pointer is what a WPF D3DImage shows.
    /// </summary>
    public sealed class Surface : Resource
    {
        internal Surface(IntPtr nativePointer) : base(nativePointer)
        {
        }
    }
}
