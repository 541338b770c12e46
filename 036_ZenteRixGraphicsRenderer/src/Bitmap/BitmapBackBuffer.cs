/*
 * Keeps a CPU-side copy of the rendered frame for the WPF bitmap path. OnInitGraphics picks an
 * IBitmapGraphics implementation from GraphicsOptions.SubSystem. OnPostEndDraw pulls that
 * implementation's pixels into backBuffer after drawing, and Render writes those bytes into a
 * WriteableBitmap. The drawing side and Render share backBuffer and stride, so both touch them
 * only under BackBufferLock. OnClearGraphics drops the array, so the next copy allocates it again
 * at the current size.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Renderer.Bitmap.Experimental;
using ZenteRix.Graphics.Renderer.Bitmap.Interfaces;
using ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct2D;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap
{
    internal sealed class BitmapBackBuffer :
        BackBufferBase,
        IBitmapBackBuffer
    {
        #region fields

        /// <summary>
        /// Pixel bytes of the last finished frame, row by row; null until the first OnPostEndDraw
        /// copy and again after OnClearGraphics.
        /// </summary>
        private byte[]? backBuffer;
        private IBitmapGraphics? graphics;
        /// <summary>
        /// Bytes per row of backBuffer as reported by the graphics implementation, which can be
        /// more than width × 4 when rows are padded.
        /// </summary>
        private int stride;

        #endregion

        #region constructor/destructor

        public BitmapBackBuffer(ILogger logger, GraphicsOptions graphicsOptions) : base(logger, graphicsOptions)
        {
        }

        #endregion

        #region properties

        public override IGraphicsInternal? Graphics
        {
            get
            {
                return this.graphics;
            }
        }

        #endregion

        #region methods

        public void Render(WriteableBitmap imageSource)
        {
            lock (this.BackBufferLock)
            {
                // Nothing is written while a reset is pending or before any frame has been copied
                // into backBuffer.
                if (this.IsResetBackBufferPending || this.backBuffer is null)
                {
                    return;
                }

                try
                {
                    imageSource.Lock();

                    // Copies the whole client area, stepping through backBuffer by stride: a 100 ×
                    // 50 frame with stride 400 reads 20000 bytes.
                    imageSource.WritePixels(new Int32Rect(0, 0, this.ClientDetails.PixelWidth, this.ClientDetails.PixelHeight), this.backBuffer, this.stride, 0);
                }
                finally
                {
                    imageSource.Unlock();
                }
            }
        }

        protected override void OnClearGraphics()
        {
            this.backBuffer = null;
            this.stride = 0;

            this.graphics?.Dispose();
            this.graphics = null;
        }

        protected override void OnInitGraphics()
        {
            try
            {
                switch (this.GraphicsOptions.SubSystem)
                {
                    case GraphicsSubSystem.BitmapDirect2D:
                        this.graphics = BitmapDirect2DGraphics.Create(this.GraphicsOptions, this.ClientDetails);
                        break;
                    case GraphicsSubSystem.GdiDirect2D:
                        this.graphics = GdiDirect2DGraphics.Create(this.GraphicsOptions, this.ClientDetails);
                        break;
                    case GraphicsSubSystem.Null:
                        this.graphics = NullGraphics.Create(this.GraphicsOptions, this.ClientDetails);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                this.Logger.Error("Bitmap graphics sub system creation failed.", e);
            }

            // Falls back to GdiGraphics whenever graphics is still null after the switch. That
            // covers an unlisted sub-system, or a creation failure that was logged while the field
            // was already null.
            if (this.graphics is null)
            {
                this.graphics = GdiGraphics.Create(this.GraphicsOptions, this.ClientDetails);
            }
        }

        protected override void OnPostEndDraw()
        {
            lock (this.BackBufferLock)
            {
                if (this.IsResetBackBufferPending)
                {
                    return;
                }

                // Passed by ref so the implementation can allocate backBuffer and set stride on
                // the first call, then refill the same array on later calls.
                this.graphics!.CopyPixels(ref this.backBuffer, ref this.stride);
            }
        }

        #endregion
    }
}
