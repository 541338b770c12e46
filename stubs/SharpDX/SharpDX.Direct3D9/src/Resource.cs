// Stand-in for SharpDX.Direct3D9.Resource (SharpDX.Direct3D9 4.0.1, not served here): the members 036 calls.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// A Direct3D 9 device resource (surface, texture) behind a COM pointer; disposing it releases
    /// the pointer. The debug name is kept on the object.
    /// </summary>
    public abstract class Resource : ComObject
    {
        protected Resource(IntPtr nativePointer) : base(nativePointer)
        {
        }

        public string DebugName { get; set; }
    }
}
