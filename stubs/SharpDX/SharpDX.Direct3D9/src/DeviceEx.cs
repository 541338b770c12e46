// Stand-in for SharpDX.Direct3D9.DeviceEx (SharpDX.Direct3D9 4.0.1, not served here): the members 036 calls.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// An IDirect3DDevice9Ex, made by IDirect3D9Ex::CreateDeviceEx (vtable slot 20); a windowed
    /// device passes no full-screen display mode.
    /// </summary>
    public sealed class DeviceEx : Device
    {
        public DeviceEx(Direct3DEx direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, PresentParameters presentParameters)
            : base(Create(direct3D, adapter, deviceType, controlHandle, createFlags, presentParameters))
        {
        }

        private static unsafe IntPtr Create(Direct3DEx direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, PresentParameters presentParameters)
        {
            IntPtr pointer = direct3D.NativePointer;
            IntPtr* vtable = *(IntPtr**)pointer;
            var createDeviceEx = (delegate* unmanaged[Stdcall]<IntPtr, int, int, IntPtr, int, PresentParameters*, IntPtr, IntPtr*, int>)vtable[20];
            IntPtr device;
            new Result(createDeviceEx(pointer, adapter, (int)deviceType, controlHandle, (int)createFlags, &presentParameters, IntPtr.Zero, &device)).CheckError();
            return device;
        }
    }
}
