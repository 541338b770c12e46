// Stand-in for SharpDX.D3DCompiler.CompilationResult (SharpDX.D3DCompiler, not served at the SharpDX version used here): the members 036 calls.
using System;
using System.Runtime.InteropServices;

namespace SharpDX.D3DCompiler
{
    /// <summary>
    /// The code blob the compiler returned; disposing releases it.
    /// </summary>
    public sealed class CompilationResult : IDisposable
    {
        private IntPtr blob;

        internal CompilationResult(IntPtr blob, string message)
        {
            this.blob = blob;
            Message = message;
            Bytecode = new ShaderBytecode(NativeMethods.ReadBlob(blob));
        }

        public ShaderBytecode Bytecode { get; }

        /// <summary>
        /// The compiler's warnings, or null.
        /// </summary>
        public string Message { get; }

        public void Dispose()
        {
            if (blob != IntPtr.Zero)
            {
                Marshal.Release(blob);
                blob = IntPtr.Zero;
            }
        }
    }
}
