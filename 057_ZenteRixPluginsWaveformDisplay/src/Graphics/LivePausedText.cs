using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    /// <summary>
    /// Draws the live or paused banner on the interactive layer, so changing state does not redraw
    /// the whole chart.
    /// </summary>
    internal sealed class LivePausedText : WaveformGraphicsItemBase, ILivePausedText
    {
        #region Constructor

        public LivePausedText(ILogger logger, IWaveformScene scene, IGraphicsContext context)
            : base(logger, scene, context)
        {
        }

        #endregion Constructor

        #region Public methods

        public void UpdatePointData(SessionPointData pointData)
        {
            sessionIsLive = pointData.SessionIsLive;
            timebaseIsAutoPanning = pointData.TimebaseIsAutoPanning;
            // The banner only needs to be redrawn on the interactive layer, not the full graphics
            // layer.
            RedrawInteractiveGraphics();
        }

        #endregion Public methods

        #region Protected methods

        protected override void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            // the live text should be drawn on the interactive layer, but not ever 'paused'

            if (!Context.IsDisplayAreaValid || !sessionIsLive)
            {
                return;
            }

            // The banner is offset 330 DIPs from the left, and a further 470 while the reference
            // cursor is shown, so it sits clear of the grid label and the cursor readout. Both
            // offsets are converted to pixels before the pixel trace area left edge is added.
            var traceAreaLeft = 330;
            if (Context.IsReferenceCursorActive)
            {
                traceAreaLeft += 470;
            }
            traceAreaLeft = Context.Border.TraceArea.Left + graphics.DipToPixels(traceAreaLeft);

            if (!timebaseIsAutoPanning)
            {
                graphics.Draw(GraphicsConstants.SessionStatusLivePausedText, traceAreaLeft, livePausedTextY,
                        Context.FontBold, AtlasColors.Red);
            }
            else
            {
                graphics.Draw(GraphicsConstants.SessionStatusLiveText, traceAreaLeft, livePausedTextY,
                        Context.FontBold, AtlasColors.LimeGreen);
            }
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            var border = Context.Border;
            // The Y position is stored during update because the border cells are laid out by
            // then, and the draw call then uses it.
            livePausedTextY = border.GetCell(BorderSide.Top, 0).Extents.Top;

            return RenderType.Interactive;
        }

        protected override void OnUpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border, bool firstPass)
        {
            int textHeight = Context.Font.PixelHeight;
            border.RegisterCell(BorderSide.Top, 0, textHeight);
        }

        #endregion Protected methods

        #region Fields

        private int livePausedTextY;
        private bool sessionIsLive;
        private bool timebaseIsAutoPanning;

        #endregion Fields
    }
}
