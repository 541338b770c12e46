namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct3D
{
    using System.Windows;
    using System.Windows.Interop;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Renderer.DirectX.Experimental.Interfaces;
    using SharpDX.Direct3D11;
    using SharpDX.DXGI;

    using Device1 = SharpDX.Direct3D9.Device;
    using Resource = SharpDX.DXGI.Resource;

    /// <summary>
    ///     Direct3D class.
    /// </summary>
    internal sealed partial class D3DImageDirect3D : Direct3DBase, ID3DImageDirect3D
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="D3DImageDirect3D" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="graphicsOptions">The graphics options.</param>
        /// <param name="clientDetails">The client details.</param>
        private D3DImageDirect3D(ILogger logger, GraphicsOptions graphicsOptions, ClientDetails clientDetails)
            : base(logger, graphicsOptions, clientDetails)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Present the image source.
        /// </summary>
        /// <param name="imageSource">The image source.</param>
        public void Present(D3DImage imageSource)
        {
            try
            {
                // The D3DImage must be locked while its back buffer is swapped and marked dirty.
                // Unlock in finally keeps the image usable if either step throws.
                imageSource.Lock();
                using (var surface = this.d3D9RenderTarget.GetSurfaceLevel(0))
                {
                    // The final true allows software rendering fallback in WPF.
                    imageSource.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surface.NativePointer, true);

                    // The whole surface is marked dirty, so WPF recomposites the full image.
                    imageSource.AddDirtyRect(new Int32Rect(0, 0, this.ClientDetails.PixelWidth, this.ClientDetails.PixelHeight));
                }
            }
            finally
            {
                imageSource.Unlock();
            }
        }

        /// <summary>
        ///     Ends the draw.
        /// </summary>
        public override void EndDraw()
        {
            // Flush makes sure the D3D11 writes reach the shared texture before D3D9 or WPF read
            // it.
            this.Context.ResolveSubresource(this.RenderTarget, 0, this.backBuffer, 0, Format.B8G8R8A8_UNorm);
            this.Context.Flush();
        }

        #endregion
    }
}
