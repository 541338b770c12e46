namespace ZenteRix.Graphics.Renderer.DirectX
{
    using SharpDX.Direct3D11;

    /// <content>
    ///     The properties and fields of the <see cref="WindowsDirect3D" /> class.
    /// </content>
    internal sealed partial class WindowsDirect3D
    {
        #region Properties

        /// <summary>
        ///     Gets the back buffer copy.
        /// </summary>
        /// <value>The back buffer copy.</value>
        public ShaderResourceView BackBufferCopy { get; private set; }

        #endregion
    }
}
