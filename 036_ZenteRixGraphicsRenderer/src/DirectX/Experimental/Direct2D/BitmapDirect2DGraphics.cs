/*
 * Draws with Direct2D on a hardware Direct3D 11 device and exposes the result as CPU-readable
 * bytes. OnInitDirect2D builds the device chain and two bitmaps of the client size. Drawing goes
 * into renderBitmap, OnPostEndDraw copies it into backBufferBitmap, and CopyPixels maps that
 * bitmap and copies its bytes into a caller-owned array. Every resource created here is registered
 * for disposal with the base class.
 */
using System.Runtime.InteropServices;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Renderer.Bitmap.Interfaces;

using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

using Device = SharpDX.Direct3D11.Device;

namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct2D
{
    internal sealed class BitmapDirect2DGraphics :
        Direct2DGraphicsBase,
        IBitmapGraphics
    {
        #region fields

        /// <summary>
        /// 96 DPI makes one Direct2D unit equal one pixel.
        /// </summary>
        private const float BitmapDpi = 96.0f;

        private Bitmap1? backBufferBitmap;
        private Device? device;
        private Bitmap1? renderBitmap;

        #endregion

        #region constructor/destructor

        private BitmapDirect2DGraphics(GraphicsOptions graphicsOptions, ClientDetails clientDetails) : base(graphicsOptions, clientDetails)
        {
        }

        #endregion

        #region methods

        public void CopyPixels(ref byte[]? backBuffer, ref int backBufferStride)
        {
            // Mapping for read works only on a bitmap created with CpuRead. Unmap in finally keeps
            // the bitmap from staying mapped if the copy throws.
            DataRectangle dataRectangle = this.backBufferBitmap!.Map(MapOptions.Read);
            try
            {
                if (backBuffer is null)
                {
                    // initialize the backBuffer using information from the DataRectangle
                    backBufferStride = dataRectangle.Pitch;
                    // Sized from the mapped pitch, e.g. 50 rows × pitch 512 gives 25600 bytes;
                    // later calls reuse the array for as long as the caller keeps it.
                    backBuffer = new byte[ClientDetails.PixelHeight * backBufferStride];
                }

                Marshal.Copy(dataRectangle.DataPointer, backBuffer, 0, backBuffer.Length);
            }
            finally
            {
                this.backBufferBitmap.Unmap();
            }
        }

        /// <summary>
        /// The constructor is private, so every instance goes through Init before it is returned.
        /// </summary>
        public static IBitmapGraphics Create(GraphicsOptions graphicsOptions, ClientDetails clientDetails)
        {
            BitmapDirect2DGraphics bitmapDirect2DGraphics = new BitmapDirect2DGraphics(graphicsOptions, clientDetails);
            bitmapDirect2DGraphics.Init();
            return bitmapDirect2DGraphics;
        }

        protected override void OnInitDirect2D(out SharpDX.Direct2D1.Factory d2D1Factory, out SharpDX.Direct2D1.RenderTarget d2D1RenderTarget)
        {
            // BgraSupport is required for Direct2D to work on top of a Direct3D 11 device.
            this.device = new Device(DriverType.Hardware, DeviceCreationFlags.BgraSupport);
            this.RegisterResourceForDisposal(this.device, nameof(this.device));

            SharpDX.DXGI.Device dxgiDevice = this.device.QueryInterface<SharpDX.DXGI.Device>();
            this.RegisterResourceForDisposal(dxgiDevice, nameof(dxgiDevice));

            SharpDX.Direct2D1.Device d2Device = new SharpDX.Direct2D1.Device(dxgiDevice);
            this.RegisterResourceForDisposal(d2Device, nameof(d2Device));

            SharpDX.Direct2D1.DeviceContext d2Context = new SharpDX.Direct2D1.DeviceContext(d2Device, DeviceContextOptions.None);
            this.RegisterResourceForDisposal(d2Context, nameof(d2Context));

            SharpDX.Direct2D1.PixelFormat pixelFormat = new SharpDX.Direct2D1.PixelFormat(Format.B8G8R8A8_UNorm, SharpDX.Direct2D1.AlphaMode.Premultiplied);

            // create the render bitmap
            this.renderBitmap = new Bitmap1(d2Context, new Size2(this.ClientDetails.PixelWidth, this.ClientDetails.PixelHeight), new BitmapProperties1(pixelFormat, BitmapDpi, BitmapDpi, BitmapOptions.Target | BitmapOptions.CannotDraw));
            this.RegisterResourceForDisposal(this.renderBitmap, nameof(this.renderBitmap));
            // Target lets the device context draw into this bitmap; CannotDraw means it is never
            // used as a drawing source.
            d2Context.Target = this.renderBitmap;

            // create the back buffer bitmap using back buffer bitmap properties
            this.backBufferBitmap = new Bitmap1(d2Context, new Size2(this.ClientDetails.PixelWidth, this.ClientDetails.PixelHeight), new BitmapProperties1(pixelFormat, BitmapDpi, BitmapDpi, BitmapOptions.CannotDraw | BitmapOptions.CpuRead));
            this.RegisterResourceForDisposal(this.backBufferBitmap, nameof(this.backBufferBitmap));

            d2D1Factory = d2Device.Factory;
            d2D1RenderTarget = d2Context;
        }

        /// <summary>
        /// Direct2D does not allow CpuRead on a Target bitmap, so each finished frame is copied
        /// into the readable bitmap here before CopyPixels can read it.
        /// </summary>
        protected override void OnPostEndDraw()
        {
            // copy from the render bitmap to the backbuffer bitmap
            this.backBufferBitmap!.CopyFromBitmap(this.renderBitmap);
        }

        #endregion
    }
}
