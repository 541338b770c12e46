// Stand-in for SharpDX.Direct3D9.Device (SharpDX.Direct3D9 4.0.1, not served here): the members 036 calls.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// An IDirect3DDevice9 that textures are created on.
    /// </summary>
    public class Device : ComObject
    {
        protected Device(IntPtr nativePointer) : base(nativePointer)
        {
        }
    }
}
