/*
 * Draws with Direct2D into a GDI+ bitmap through a device-context render target and exposes the
 * pixels as bytes. OnInitDirect2D creates a 32bpp premultiplied bitmap of the client size, a
 * Graphics on it, a Direct2D factory, and a render target whose premultiplied BGRA format matches
 * the bitmap. OnPreBeginDraw binds the render target to the bitmap's HDC and OnPostEndDraw
 * releases it, so the two must run as a pair around each draw. CopyPixels then reads the bitmap
 * with LockBits.
 */
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Renderer.Bitmap.Interfaces;

using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;

using Device = SharpDX.Direct2D1.Device;

namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct2D
{
    internal sealed class GdiDirect2DGraphics :
        Direct2DGraphicsBase,
        IBitmapGraphics
    {
        #region fields

        private System.Drawing.Bitmap? bitmap;
        private System.Drawing.Graphics? graphics;
        /// <summary>
        /// Device context of graphics, valid only between OnPreBeginDraw and OnPostEndDraw.
        /// </summary>
        private nint hDc;
        private DeviceContextRenderTarget? renderTarget;

        #endregion

        #region constructor/destructor

        private GdiDirect2DGraphics(GraphicsOptions graphicsOptions, ClientDetails clientDetails) : base(graphicsOptions, clientDetails)
        {
        }

        #endregion

        #region methods

        public void CopyPixels(ref byte[]? backBuffer, ref int backBufferStride)
        {
            // Locks the whole bitmap in its own format, 32bpp premultiplied ARGB, whose bytes run
            // B, G, R, A in memory as Pbgra32 expects.
            BitmapData bitmapData = this.bitmap!.LockBits(new System.Drawing.Rectangle(0, 0, this.bitmap.Width, this.bitmap.Height), ImageLockMode.ReadWrite, this.bitmap.PixelFormat);

            if (backBuffer is null)
            {
                // initialize the backBuffer using information from the BitmapData
                backBufferStride = bitmapData.Stride;
                // For a 100 × 50 bitmap the stride is 400, giving 20000 bytes; later calls reuse
                // the caller's array.
                backBuffer = new byte[this.bitmap.Height * backBufferStride];
            }

            Marshal.Copy(bitmapData.Scan0, backBuffer, 0, backBuffer.Length);

            this.bitmap.UnlockBits(bitmapData);
        }

        public static IBitmapGraphics Create(GraphicsOptions graphicsOptions, ClientDetails clientDetails)
        {
            GdiDirect2DGraphics gdiDirect2DGraphics = new GdiDirect2DGraphics(graphicsOptions, clientDetails);
            gdiDirect2DGraphics.Init();
            return gdiDirect2DGraphics;
        }

        protected override void OnInitDirect2D(out SharpDX.Direct2D1.Factory d2D1Factory, out SharpDX.Direct2D1.RenderTarget d2D1RenderTarget)
        {
            this.bitmap = new System.Drawing.Bitmap(this.ClientDetails.PixelWidth, this.ClientDetails.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            this.RegisterResourceForDisposal(this.bitmap, nameof(this.bitmap));

            this.graphics = System.Drawing.Graphics.FromImage(this.bitmap);
            this.RegisterResourceForDisposal(this.graphics, nameof(this.graphics));

            d2D1Factory = new SharpDX.Direct2D1.Factory();
            this.RegisterResourceForDisposal(d2D1Factory, nameof(d2D1Factory));

            this.renderTarget = new DeviceContextRenderTarget(d2D1Factory, new RenderTargetProperties(new SharpDX.Direct2D1.PixelFormat(SharpDX.DXGI.Format.B8G8R8A8_UNorm, AlphaMode.Premultiplied)));
            this.RegisterResourceForDisposal(this.renderTarget, nameof(this.renderTarget));

            d2D1RenderTarget = this.renderTarget;
        }

        protected override void OnPostEndDraw()
        {
            // Must be paired with the GetHdc call in OnPreBeginDraw; the Graphics object cannot be
            // used while its HDC is held.
            this.graphics!.ReleaseHdc(this.hDc);
        }

        protected override void OnPreBeginDraw()
        {
            this.hDc = this.graphics!.GetHdc();
            // The binding covers the full client area, so Direct2D output can land anywhere on the
            // bitmap.
            this.renderTarget!.BindDeviceContext(this.hDc, new RawRectangle(0, 0, this.ClientDetails.PixelWidth, this.ClientDetails.PixelHeight));
        }

        #endregion
    }
}
