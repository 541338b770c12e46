// Stand-in for SharpDX.Direct3D9.PresentParameters (SharpDX.Direct3D9 4.0.1, not served here): the members 036 sets.
using System;
using System.Runtime.InteropServices;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// D3DPRESENT_PARAMETERS in its native layout; the back buffer fields left at zero take the
    /// window's size and the display's format.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PresentParameters
    {
        private int backBufferWidth;
        private int backBufferHeight;
        private int backBufferFormat;
        private int backBufferCount;
        private int multiSampleType;
        private int multiSampleQuality;
        private int swapEffect;
        private IntPtr deviceWindowHandle;
        private int windowed;
        private int enableAutoDepthStencil;
        private int autoDepthStencilFormat;
        private int presentFlags;
        private int fullScreenRefreshRateInHz;
        private int presentationInterval;

        public IntPtr DeviceWindowHandle
        {
            get => deviceWindowHandle;
            set => deviceWindowHandle = value;
        }

        public PresentInterval PresentationInterval
        {
            get => (PresentInterval)presentationInterval;
            set => presentationInterval = (int)value;
        }

        public SwapEffect SwapEffect
        {
            get => (SwapEffect)swapEffect;
            set => swapEffect = (int)value;
        }

        public bool Windowed
        {
            get => windowed != 0;
            set => windowed = value ? 1 : 0;
        }
    }
}
