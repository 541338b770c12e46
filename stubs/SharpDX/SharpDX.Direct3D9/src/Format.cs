// Stand-in for SharpDX.Direct3D9.Format (SharpDX.Direct3D9 4.0.1, not served here): the values 036 uses.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// D3DFORMAT values.
    /// </summary>
    public enum Format
    {
        A8R8G8B8 = 21
    }
}
