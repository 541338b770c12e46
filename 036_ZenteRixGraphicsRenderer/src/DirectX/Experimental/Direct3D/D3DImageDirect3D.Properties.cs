namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct3D
{
    using SharpDX.Direct3D11;
    using DeviceEx = SharpDX.Direct3D9.DeviceEx;

    /// <content>
    ///     The properties and fields of the <see cref="D3DImageDirect3D" /> class.
    /// </content>
    internal sealed partial class D3DImageDirect3D
    {
        #region Static Fields

        /// <summary>
        ///     The active clients.
        /// </summary>
        private static int activeClients;

        /// <summary>
        ///     The D3D9 context.
        /// </summary>
        private static SharpDX.Direct3D9.Direct3DEx d3D9Context;

        /// <summary>
        ///     The D3D9 device.
        /// </summary>
        private static DeviceEx d3D9Device;

        /// <summary>
        ///     The initialize lock.
        /// </summary>
        private static readonly object InitLock = new object();

        #endregion

        #region Fields

        /// <summary>
        ///     The back buffer.
        /// </summary>
        private Texture2D backBuffer;

        /// <summary>
        ///     The D3D9 render target.
        /// </summary>
        private SharpDX.Direct3D9.Texture d3D9RenderTarget;

        #endregion
    }
}
