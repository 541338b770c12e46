/*
 * Direct3D 11 device bound to a window through a DXGI swap chain, plus a single-sample texture
 * that holds a copy of the last frame. CreateD3D11Device creates the device and swap chain
 * together on the chosen adapter and falls back to WARP if that fails. CreateD3D11RenderTarget
 * needs the swap chain, so it must run later; it returns the swap chain's buffer as the render
 * target and builds the copy texture with a view over it. CopyBackBuffer fills the copy, which
 * callers draw back as a quad through BackBufferCopy. Present shows the swap chain, logging
 * device-lost errors rather than throwing them.
 */
namespace ZenteRix.Graphics.Renderer.DirectX
{
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
    using SharpDX;
    using SharpDX.Direct3D;
    using SharpDX.Direct3D11;
    using SharpDX.DXGI;
    using Device = SharpDX.Direct3D11.Device;
    using Resource = SharpDX.Direct3D11.Resource;

    internal sealed partial class WindowsDirect3D : Direct3DBase, IWindowsDirect3D
    {
        #region Fields

        /// <summary>
        ///     The back buffer.
        /// </summary>
        private Texture2D backBuffer;

        /// <summary>
        ///     Optional swap chain.
        /// </summary>
        private SwapChain swapChain;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="WindowsDirect3D" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="graphicsOptions">The graphics options.</param>
        /// <param name="clientDetails">The client details.</param>
        private WindowsDirect3D(ILogger logger, GraphicsOptions graphicsOptions, ClientDetails clientDetails)
            : base(logger, graphicsOptions, clientDetails)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Copies the back buffer.
        /// </summary>
        public void CopyBackBuffer()
        {
            // Resolves the render target, which may be multisampled, into the single-sample
            // backBuffer that BackBufferCopy reads. Subresource 0 is the only level of each.
            Context.ResolveSubresource(RenderTarget, 0, backBuffer, 0, Format.B8G8R8A8_UNorm);
        }

        /// <summary>
        ///     Presents the instance.
        /// </summary>
        /// <param name="waitForVSync">if set to <c>true</c> [wait for v sync].</param>
        public void Present(bool waitForVSync)
        {
            // A sync interval of 1 waits for one vertical blank, and 0 presents at once.
            try
            {
                this.swapChain.Present(waitForVSync ? 1 : 0, PresentFlags.None);
            }
            catch (SharpDXException exception)
            {
                // These two codes mean the render target or device was lost. They are logged and
                // the frame is dropped so the caller keeps running; every other SharpDX error is
                // rethrown.
                if (exception.HResult == HResults.D2DERR_RECREATE_TARGET || exception.HResult == HResults.DXGI_ERROR_DEVICE_REMOVED)
                {
                    this.Logger.Error("Present failed.", exception);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        ///     Creates the specified logger.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="graphicsOptions">The graphics options.</param>
        /// <param name="clientDetails">The client details.</param>
        /// <returns>The created graphics.</returns>
        public static IWindowsDirect3D Create(ILogger logger, GraphicsOptions graphicsOptions, ClientDetails clientDetails)
        {
            // The constructor is private, so every instance comes from here already initialized.
            var windowsDirect3D = new WindowsDirect3D(logger, graphicsOptions, clientDetails);
            windowsDirect3D.Init();
            return windowsDirect3D;
        }

        #endregion

        #region Methods

        protected override Device CreateD3D11Device()
        {
            using (var factory = new Factory1())
            {
                // IgnoreAll stops DXGI from acting on the window's messages, such as Alt+Enter
                // full-screen switching.
                factory.MakeWindowAssociation(
                    this.ClientDetails.WindowHandle, 
                    WindowAssociationFlags.IgnoreAll);

                // One windowed buffer the size of the client area in B8G8R8A8, using
                // SampleDescription, so it may be multisampled. Discard leaves the buffer contents
                // undefined after Present.
                var swapChainDescription =
                    new SwapChainDescription
                        {
                            BufferCount = 1, 
                            ModeDescription =
                                new ModeDescription(
                                this.ClientDetails.PixelWidth, 
                                this.ClientDetails.PixelHeight, 
                                new Rational(60, 1), 
                                Format.B8G8R8A8_UNorm), 
                            IsWindowed = true, 
                            OutputHandle = this.ClientDetails.WindowHandle, 
                            SampleDescription = this.SampleDescription, 
                            SwapEffect = SwapEffect.Discard, 
                            Usage = Usage.RenderTargetOutput, 
                            Flags = SwapChainFlags.None
                        };

                Device device;

                try
                {
                    // An out-of-range index falls back to the first adapter. With two adapters, an
                    // AdapterIndex of -1 or 2 both become 0.
                    var adapterIndex = this.GraphicsOptions.AdapterIndex;
                    if (adapterIndex < 0 || adapterIndex >= factory.GetAdapterCount1())
                    {
                        adapterIndex = 0;
                    }

                    using (var adapter = factory.GetAdapter1(adapterIndex))
                    {
                        // Creates the device and the swap chain in one call; the out parameter
                        // fills the swapChain field.
                        Device.CreateWithSwapChain(
                            adapter, this.DeviceCreationFlags, this.FeatureLevels, swapChainDescription, out device, out this.swapChain);
                    }
                }
                catch (SharpDXException exception)
                {
                    // Any SharpDX failure, including a failed adapter lookup, retries on WARP with
                    // the same swap chain description. An exception from that retry reaches the
                    // caller.
                    this.Logger.Error("DirectX device creation failed.", exception);
                    this.Logger.Warning("Falling back to software driver.");

                    Device.CreateWithSwapChain(
                        DriverType.Warp, this.DeviceCreationFlags, this.FeatureLevels, swapChainDescription, out device, out this.swapChain);
                }

                // Registered after either path so the swap chain is disposed with this instance.
                this.RegisterResourceForDisposal(this.swapChain, "swapChain");

                return device;
            }
        }

        /// <summary>
        ///     Creates the render target.
        /// </summary>
        /// <returns>The render target.</returns>
        protected override Texture2D CreateD3D11RenderTarget()
        {
            // Buffer 0 of the swap chain becomes the render target that drawing goes to. This
            // reads swapChain, so CreateD3D11Device must already have run.
            var dxgiBackBuffer = Resource.FromSwapChain<Texture2D>(this.swapChain, 0);

            // Single-sample and bound only as a shader resource, with the render target's size and
            // format, so it can receive the resolve and be sampled as a texture.
            this.backBuffer = new Texture2D(
                this.Device, 
                new Texture2DDescription
                    {
                        BindFlags = BindFlags.ShaderResource, 
                        Format = Format.B8G8R8A8_UNorm, 
                        Width = this.ClientDetails.PixelWidth, 
                        Height = this.ClientDetails.PixelHeight, 
                        MipLevels = 1, 
                        SampleDescription = new SampleDescription(1, 0), 
                        Usage = ResourceUsage.Default, 
                        OptionFlags = ResourceOptionFlags.None, 
                        CpuAccessFlags = CpuAccessFlags.None, 
                        ArraySize = 1
                    });

            this.RegisterResourceForDisposal(this.backBuffer, "backBuffer");

            // The view lets a caller draw the saved frame back with a textured quad without
            // rendering it again.
            this.BackBufferCopy = new ShaderResourceView(this.Device, this.backBuffer);
            this.RegisterResourceForDisposal(this.BackBufferCopy, "BackBufferCopy");

            return dxgiBackBuffer;
        }

        #endregion
    }
}
