// Stand-in for SharpDX.Direct3D9.CreateFlags (SharpDX.Direct3D9 4.0.1, not served here): the values 036 uses.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// D3DCREATE behaviour flags.
    /// </summary>
    [Flags]
    public enum CreateFlags
    {
        FpuPreserve = 0x2,
        Multithreaded = 0x4,
        HardwareVertexProcessing = 0x40
    }
}
