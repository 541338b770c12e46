// Stand-in for SharpDX.Direct3D9.SwapEffect (SharpDX.Direct3D9 4.0.1, not served here): the values 036 uses.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// D3DSWAPEFFECT values.
    /// </summary>
    public enum SwapEffect
    {
        Discard = 1
    }
}
