namespace ZenteRix.Graphics.Renderer.DirectX
{
    using ZenteRix.Api.Core;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
    using SharpDX;
    using SharpDX.Direct3D;
    using SharpDX.Direct3D11;
    using SharpDX.DXGI;
    using Device = SharpDX.Direct3D11.Device;
    using Resource = SharpDX.Direct3D11.Resource;

    /// <content>
    ///     The methods of the <see cref="WindowsDirect3D" /> class.
    /// </content>
    internal sealed partial class WindowsDirect3D
    {
        /// <summary>
        /// Named HRESULT values compared against SharpDXException.HResult in Present. The unchecked
        /// casts are needed because both codes exceed int.MaxValue as unsigned literals.
        /// </summary>
        internal sealed class HResults
        {
            /// <summary>
            ///     HResult code for D2DERR_RECREATE_TARGET.
            /// </summary>
            public const int D2DERR_RECREATE_TARGET = unchecked((int)0x8899000C);

            /// <summary>
            ///     HResult code for DXGI_ERROR_DEVICE_REMOVED.
            /// </summary>
            public const int DXGI_ERROR_DEVICE_REMOVED = unchecked((int)0x887A0005);
        }
    }
}
