// Stand-in for SharpDX.Direct3D9.PresentInterval (SharpDX.Direct3D9 4.0.1, not served here): the values 036 uses.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// D3DPRESENT_INTERVAL values.
    /// </summary>
    public enum PresentInterval
    {
        Default = 0
    }
}
