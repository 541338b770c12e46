// Stand-in for SharpDX.Direct3D9.Direct3DEx (SharpDX.Direct3D9 4.0.1, not served here): the members 036 calls.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// The IDirect3D9Ex object that devices are created from.
    /// </summary>
    public sealed class Direct3DEx : ComObject
    {
        public Direct3DEx() : base(Create())
        {
        }

        private static IntPtr Create()
        {
            new Result(NativeMethods.Direct3DCreate9Ex(NativeMethods.SdkVersion, out IntPtr direct3D9Ex)).CheckError();
            return direct3D9Ex;
        }
    }
}
