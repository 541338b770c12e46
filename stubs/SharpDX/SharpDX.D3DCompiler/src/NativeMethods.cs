// Stand-in for part of SharpDX.D3DCompiler (not served at the SharpDX version used here): the d3dcompiler_47.dll calls behind it.
using System;
using System.Runtime.InteropServices;

namespace SharpDX.D3DCompiler
{
    /// <summary>
    /// The HLSL compiler's entry points, and the two ID3DBlob methods (vtable slots 3 and 4) that
    /// read a blob's bytes.
    /// </summary>
    internal static class NativeMethods
    {
        private const string CompilerDll = "d3dcompiler_47.dll";

        [DllImport(CompilerDll, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int D3DCompile(byte[] srcData, nuint srcDataSize, string sourceName, IntPtr defines, IntPtr include,
            string entrypoint, string target, int flags1, int flags2, out IntPtr code, out IntPtr errorMessages);

        [DllImport(CompilerDll, ExactSpelling = true)]
        public static extern int D3DGetInputSignatureBlob(byte[] srcData, nuint srcDataSize, out IntPtr signatureBlob);

        /// <summary>
        /// Copies the blob's bytes; the blob itself is left to the caller to release.
        /// </summary>
        public static unsafe byte[] ReadBlob(IntPtr blob)
        {
            IntPtr* vtable = *(IntPtr**)blob;
            var getBufferPointer = (delegate* unmanaged[Stdcall]<IntPtr, IntPtr>)vtable[3];
            var getBufferSize = (delegate* unmanaged[Stdcall]<IntPtr, nuint>)vtable[4];
            var data = new byte[(int)getBufferSize(blob)];
            Marshal.Copy(getBufferPointer(blob), data, 0, data.Length);
            return data;
        }
    }
}
