/*
 * Renders with Direct3D 11 and hands each frame to a WPF D3DImage through a Direct3D 9Ex texture
 * that shares memory with a Direct3D 11 texture. OnInit takes a reference on a process-wide
 * Direct3D 9Ex device. It then runs the base initialization, creates a shareable single-sample
 * back buffer, and opens that buffer as a Direct3D 9 texture by its shared handle. The Direct3D 9
 * context and device are static and counted under InitLock, so all instances share one device and
 * the last instance to dispose frees it.
 */
namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct3D
{
    using System;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Renderer.DirectX.Experimental.Interfaces;
    using SharpDX;
    using SharpDX.Direct3D;
    using SharpDX.Direct3D11;
    using SharpDX.DXGI;
    using Device = SharpDX.Direct3D11.Device;
    using DeviceEx = SharpDX.Direct3D9.DeviceEx;

    /// <content>
    ///     The methods for the <see cref="D3DImageDirect3D" /> class.
    /// </content>
    internal sealed partial class D3DImageDirect3D
    {
        #region Methods

        /// <summary>
        ///     Creates the instance.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="graphicsOptions">The graphics options.</param>
        /// <param name="clientDetails">The client details.</param>
        /// <returns>The created graphics.</returns>
        public static ID3DImageDirect3D Create(
            ILogger logger, 
            GraphicsOptions graphicsOptions, 
            ClientDetails clientDetails)
        {
            // The constructor is private, so Create is the only way to get an instance and the
            // instance it returns has already been initialized.
            var d3DImageDirect3D = new D3DImageDirect3D(logger, graphicsOptions, clientDetails);
            d3DImageDirect3D.Init();
            return d3DImageDirect3D;
        }

        #endregion

        /// <summary>
        /// Tries a hardware device first. If SharpDX throws, it logs the error and falls back to
        /// WARP, the software rasterizer, with the same flags and feature levels. An exception from
        /// the WARP attempt reaches the caller.
        /// </summary>
        protected override Device CreateD3D11Device()
        {
            try
            {
                return new Device(DriverType.Hardware, this.DeviceCreationFlags, this.FeatureLevels);
            }
            catch (SharpDXException exception)
            {
                this.Logger.Error("DirectX device creation failed.", exception);
                this.Logger.Warning("Falling back to software driver.");

                return new Device(DriverType.Warp, this.DeviceCreationFlags, this.FeatureLevels);
            }
        }

        /// <summary>
        ///     Creates the render target.
        /// </summary>
        /// <returns>The render target.</returns>
        protected override Texture2D CreateD3D11RenderTarget()
        {
            // This target uses SampleDescription, so it may be multisampled, and it is not shared.
            // EndDraw resolves it into the shared single-sample backBuffer.
            return new Texture2D(
                this.Device, 
                new Texture2DDescription
                    {
                        BindFlags = BindFlags.RenderTarget, 
                        Format = Format.B8G8R8A8_UNorm, 
                        Width = this.ClientDetails.PixelWidth, 
                        Height = this.ClientDetails.PixelHeight, 
                        MipLevels = 1, 
                        SampleDescription = this.SampleDescription, 
                        Usage = ResourceUsage.Default, 
                        CpuAccessFlags = CpuAccessFlags.None, 
                        ArraySize = 1
                    });
        }

        /// <summary>
        ///     Called when [dispose unmanaged resources].
        /// </summary>
        protected override void OnDisposeUnmanagedResources()
        {
            // Drops this instance's reference on the shared Direct3D 9 device before the base
            // class runs its own disposal.
            DisposeDirectX();
            base.OnDisposeUnmanagedResources();
        }

        /// <summary>
        ///     Called when [init].
        /// </summary>
        protected override void OnInit()
        {
            // Must come first, because CreateD3D9SharedRenderTarget opens its texture on the
            // static d3D9Device that this creates.
            InitDirectX();
            base.OnInit();

            // The Direct3D 11 buffer must exist before the Direct3D 9 texture, which is opened
            // from its shared handle. Both run after base.OnInit because they read this.Device.
            this.CreateD3D11SharedBackBuffer();
            this.CreateD3D9SharedRenderTarget();
        }

        /// <summary>
        ///     Creates the D3D11 shared back buffer.
        /// </summary>
        private void CreateD3D11SharedBackBuffer()
        {
            // Single-sample and marked Shared so Direct3D 9 can open it. Its B8G8R8A8 layout
            // matches the Direct3D 9 A8R8G8B8 texture that aliases it.
            this.backBuffer = new Texture2D(
                this.Device, 
                new Texture2DDescription
                    {
                        BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource, 
                        Format = Format.B8G8R8A8_UNorm, 
                        Width = this.ClientDetails.PixelWidth, 
                        Height = this.ClientDetails.PixelHeight, 
                        MipLevels = 1, 
                        SampleDescription = new SampleDescription(1, 0), 
                        Usage = ResourceUsage.Default, 
                        OptionFlags = ResourceOptionFlags.Shared, 
                        CpuAccessFlags = CpuAccessFlags.None, 
                        ArraySize = 1
                    });

            this.RegisterResourceForDisposal(this.backBuffer, "backBuffer");
        }

        /// <summary>
        ///     Creates the D3D9 shared render target.
        /// </summary>
        private void CreateD3D9SharedRenderTarget()
        {
            IntPtr sharedHandle;
            // The DXGI interface is needed only to read the shared handle, so the using block
            // releases it right away.
            using (var temp = this.backBuffer.QueryInterface<SharpDX.DXGI.Resource>())
            {
                sharedHandle = temp.SharedHandle;
            }

            // Passing a non-zero shared handle opens the existing Direct3D 11 texture rather than
            // allocating new memory. Size, one level, format and the Default pool therefore have
            // to match that texture.
            this.d3D9RenderTarget = new SharpDX.Direct3D9.Texture(
                d3D9Device, 
                this.ClientDetails.PixelWidth, 
                this.ClientDetails.PixelHeight, 
                1, 
                SharpDX.Direct3D9.Usage.RenderTarget, 
                SharpDX.Direct3D9.Format.A8R8G8B8, 
                SharpDX.Direct3D9.Pool.Default, 
                ref sharedHandle);

            this.RegisterResourceForDisposal(this.d3D9RenderTarget, "d3D9RenderTarget");
        }

        /// <summary>
        ///     Disposes the direct x.
        /// </summary>
        private static void DisposeDirectX()
        {
            // The count and the static device are shared by every instance on any thread, so
            // decrement and release happen under InitLock.
            lock (InitLock)
            {
                // Pre-decrement: with two instances, the first dispose takes the count from 2 to 1
                // and returns, and the second takes it from 1 to 0 and releases both objects.
                // Nulling them lets a later InitDirectX build fresh ones.
                if (--activeClients != 0)
                {
                    return;
                }

                d3D9Context.Dispose();
                d3D9Context = null;

                d3D9Device.Dispose();
                d3D9Device = null;
            }
        }

        /// <summary>
        ///     Inits the direct x.
        /// </summary>
        private static void InitDirectX()
        {
            lock (InitLock)
            {
                // Post-increment: only the call that finds the count at 0 creates the device,
                // leaving the count at 1. Later calls only raise the count and reuse the device.
                if (activeClients++ != 0)
                {
                    return;
                }

                d3D9Context = new SharpDX.Direct3D9.Direct3DEx();
                // Adapter 0, windowed, with the desktop window as device window. Multithreaded
                // lets the shared device be called from several threads. FpuPreserve stops
                // Direct3D 9 from changing the process's floating-point precision.
                d3D9Device = new DeviceEx(
                    d3D9Context, 
                    0, 
                    SharpDX.Direct3D9.DeviceType.Hardware, 
                    IntPtr.Zero, 
                    SharpDX.Direct3D9.CreateFlags.HardwareVertexProcessing | SharpDX.Direct3D9.CreateFlags.Multithreaded | SharpDX.Direct3D9.CreateFlags.FpuPreserve, 
                    new SharpDX.Direct3D9.PresentParameters
                        {
                            Windowed = true, 
                            SwapEffect = SharpDX.Direct3D9.SwapEffect.Discard, 
                            DeviceWindowHandle = NativeMethods.GetDesktopWindow(), 
                            PresentationInterval = SharpDX.Direct3D9.PresentInterval.Default
                        });
            }
        }
    }
}
