// Stand-in for SharpDX.Direct3D9.Usage (SharpDX.Direct3D9 4.0.1, not served here): the values 036 uses.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// D3DUSAGE values.
    /// </summary>
    [Flags]
    public enum Usage
    {
        RenderTarget = 0x1
    }
}
