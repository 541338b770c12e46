// Stand-in for SharpDX.Direct3D9.Texture (SharpDX.Direct3D9 4.0.1, not served here): the members 036 calls.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// An IDirect3DTexture9, made by IDirect3DDevice9::CreateTexture (vtable slot 23); with a
    /// shared handle it opens the texture another device shared instead of allocating one.
    /// </summary>
    public sealed class Texture : Resource
    {
        public Texture(Device device, int width, int height, int levelCount, Usage usage, Format format, Pool pool, ref IntPtr sharedHandle)
            : base(Create(device, width, height, levelCount, usage, format, pool, ref sharedHandle))
        {
        }

        /// <summary>
        /// IDirect3DTexture9::GetSurfaceLevel (vtable slot 18).
        /// </summary>
        public unsafe Surface GetSurfaceLevel(int level)
        {
            IntPtr pointer = NativePointer;
            IntPtr* vtable = *(IntPtr**)pointer;
            var getSurfaceLevel = (delegate* unmanaged[Stdcall]<IntPtr, int, IntPtr*, int>)vtable[18];
            IntPtr surface;
            new Result(getSurfaceLevel(pointer, level, &surface)).CheckError();
            return new Surface(surface);
        }

        private static unsafe IntPtr Create(Device device, int width, int height, int levelCount, Usage usage, Format format, Pool pool, ref IntPtr sharedHandle)
        {
            IntPtr pointer = device.NativePointer;
            IntPtr* vtable = *(IntPtr**)pointer;
            var createTexture = (delegate* unmanaged[Stdcall]<IntPtr, int, int, int, int, int, int, IntPtr*, IntPtr*, int>)vtable[23];
            IntPtr texture;
            IntPtr handle = sharedHandle;
            new Result(createTexture(pointer, width, height, levelCount, (int)usage, (int)format, (int)pool, &texture, &handle)).CheckError();
            sharedHandle = handle;
            return texture;
        }
    }
}
