// Stand-in for SharpDX.D3DCompiler.ShaderBytecode (SharpDX.D3DCompiler, not served at the SharpDX version used here): the members 036 calls.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SharpDX.D3DCompiler
{
    /// <summary>
    /// Compiled shader code, and the compiler that makes it from HLSL source text.
    /// </summary>
    public sealed class ShaderBytecode
    {
        public ShaderBytecode(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }

        /// <summary>
        /// Compiles the entry point of the HLSL text for the profile (for example "vs_4_0"). A
        /// failed compilation throws with the compiler's messages.
        /// </summary>
        public static CompilationResult Compile(string shaderSource, string entryPoint, string profile)
        {
            byte[] source = Encoding.ASCII.GetBytes(shaderSource);
            int result = NativeMethods.D3DCompile(source, (nuint)source.Length, null, IntPtr.Zero, IntPtr.Zero,
                entryPoint, profile, 0, 0, out IntPtr code, out IntPtr errors);
            string messages = null;
            if (errors != IntPtr.Zero)
            {
                messages = Encoding.ASCII.GetString(NativeMethods.ReadBlob(errors)).TrimEnd('\0');
                Marshal.Release(errors);
            }
            if (result < 0)
            {
                if (code != IntPtr.Zero)
                {
                    Marshal.Release(code);
                }
                throw new SharpDXException(new Result(result), "Shader {0} ({1}) failed to compile: {2}", entryPoint, profile, messages);
            }
            return new CompilationResult(code, messages);
        }
    }
}
