// Stand-in for SharpDX.D3DCompiler.ShaderSignature (SharpDX.D3DCompiler, not served at the SharpDX version used here): the members 036 calls.
using System.Runtime.InteropServices;

namespace SharpDX.D3DCompiler
{
    /// <summary>
    /// The input signature of compiled shader code, which an input layout is checked against.
    /// </summary>
    public sealed class ShaderSignature
    {
        private ShaderSignature(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }

        public static ShaderSignature GetInputSignature(byte[] shaderBytecode)
        {
            int result = NativeMethods.D3DGetInputSignatureBlob(shaderBytecode, (nuint)shaderBytecode.Length, out var blob);
            new Result(result).CheckError();
            try
            {
                return new ShaderSignature(NativeMethods.ReadBlob(blob));
            }
            finally
            {
                Marshal.Release(blob);
            }
        }
    }
}
