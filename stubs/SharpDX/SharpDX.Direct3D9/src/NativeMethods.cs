// Stand-in for SharpDX.Direct3D9 (SharpDX.Direct3D9 4.0.1, not served here): the d3d9.dll entry point behind Direct3DEx.
using System;
using System.Runtime.InteropServices;

namespace SharpDX.Direct3D9
{
    internal static class NativeMethods
    {
        /// <summary>
        /// D3D_SDK_VERSION of the Direct3D 9 headers.
        /// </summary>
        public const int SdkVersion = 32;

        [DllImport("d3d9.dll", ExactSpelling = true)]
        public static extern int Direct3DCreate9Ex(int sdkVersion, out IntPtr direct3D9Ex);
    }
}
