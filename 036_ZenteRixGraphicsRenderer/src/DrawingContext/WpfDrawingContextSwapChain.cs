/*
 * Connects a recording back buffer to a front buffer for WPF DrawingContext rendering. Drawing
 * into the back buffer records commands, and DrawGraphics on the front buffer replays them onto
 * the IGraphics it is given. Refreshing the front buffer only raises Invalidated, leaving whoever
 * handles that event to call DrawGraphics. Both buffers share one recorder, so a replay shows
 * whatever is recorded at that moment.
 */
using System;
using System.Windows.Media;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;
namespace ZenteRix.Graphics.Renderer.DrawingContext;

internal sealed class WpfDrawingContextSwapChain : SwapChainBase
{
    private readonly DrawingContextFrontBuffer frontBuffer;

    public WpfDrawingContextSwapChain(ILogger logger, GraphicsOptions graphicsOptions, IGraphicsRenderer renderer) : base(graphicsOptions, renderer)
    {
        var backBuffer = new DrawingContextBackBuffer(logger, graphicsOptions);
        BackBuffer = backBuffer;
        // The front buffer keeps the same back buffer instance, which is how a replay reaches the
        // recorder.
        this.frontBuffer = new DrawingContextFrontBuffer(backBuffer);
        FrontBuffer = frontBuffer;
    }

    protected override void OnRefreshFrontBuffer()
    {
        this.frontBuffer.FireInvalidated();
    }

    private sealed class DrawingContextFrontBuffer : FrontBufferBase, IGraphicsFrontBufferDrawingContext
    {
        private readonly DrawingContextBackBuffer backBuffer;

        public DrawingContextFrontBuffer(DrawingContextBackBuffer backBuffer)
        {
            this.backBuffer = backBuffer;
        }

        public event EventHandler? Invalidated;

        #region Implementation

        public void DrawGraphics(IGraphics graphics)
        {
            this.backBuffer.Render(graphics);
        }

        #endregion

        #region Internal members

        public void FireInvalidated()
        {
            // With no subscribers, this does nothing.
            this.Invalidated?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }

    private sealed class DrawingContextBackBuffer : BackBufferBase
    {
        /// <summary>
        /// Owned by this back buffer; it is cleared on OnClearGraphics and initialised on
        /// OnInitGraphics.
        /// </summary>
        private readonly DrawingContextRecorderGraphics graphics = new DrawingContextRecorderGraphics();

        public DrawingContextBackBuffer(ILogger logger, GraphicsOptions graphicsOptions) : base(logger, graphicsOptions)
        {
        }

        /// <summary>
        /// Stays null until OnInitGraphics has given the recorder its ClientDetails, so no drawing
        /// can be recorded before then.
        /// </summary>
        public override IGraphicsInternal? Graphics => this.graphics.ClientDetails != null ? this.graphics : null;

        public void Render(IGraphics frontBufferGraphics)
        {
            // Replays the recorder's current commands, so an empty recording draws nothing.
            this.graphics.Play(frontBufferGraphics);
        }

        protected override void OnClearGraphics()
        {
            this.graphics.Clear(AtlasColor.Default);
        }

        protected override void OnInitGraphics()
        {
            this.graphics.Init(ClientDetails);
        }
    }
}
