/*
 * Back buffer that draws with Direct2D onto a Direct3D surface for a WPF D3DImage. OnInitGraphics
 * creates the Direct3D wrapper first and builds the Direct2D graphics on it. Each draw is
 * bracketed by that wrapper's BeginDraw and EndDraw, and Present hands the result to the D3DImage
 * under BackBufferLock.
 */
using System.Windows.Interop;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Renderer.Interfaces;
using ZenteRix.Graphics.Renderer.DirectX.Experimental.Interfaces;
using ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct3D;

namespace ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct2D
{
    internal sealed class D3DImageDirect2DBackBuffer :
        BackBufferBase,
        ID3DImageBackBuffer
    {
        #region fields

        private ID3DImageDirect3D? direct3D;
        private IGraphicsInternal? graphics;

        #endregion

        #region constructor/destructor

        public D3DImageDirect2DBackBuffer(ILogger logger, GraphicsOptions graphicsOptions) : base(logger, graphicsOptions)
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

        public void Present(D3DImage imageSource)
        {
            lock (this.BackBufferLock)
            {
                if (this.IsResetBackBufferPending)
                {
                    return;
                }

                // The null-forgiving access relies on OnInitGraphics having run.
                this.direct3D!.Present(imageSource);
            }
        }

        protected override void OnClearGraphics()
        {
            // Graphics are disposed before direct3D because they were created on top of it.
            this.graphics?.Dispose();
            this.graphics = null;

            this.direct3D?.Dispose();
            this.direct3D = null;
        }

        protected override void OnInitGraphics()
        {
            this.direct3D = D3DImageDirect3D.Create(this.Logger, this.GraphicsOptions, this.ClientDetails);
            // Direct2DGraphics is built from the Direct3D wrapper, so direct3D must be created
            // first.
            this.graphics = Direct2DGraphics.Create(this.direct3D);
        }

        protected override void OnPostEndDraw()
        {
            this.direct3D!.EndDraw();
        }

        protected override void OnPreBeginDraw()
        {
            this.direct3D!.BeginDraw();
        }

        #endregion
    }
}
