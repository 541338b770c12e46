/*
 * Shows the current cursor value as one line of text in the first top border cell, placed just
 * inside the trace area's left edge. OnUpdateBorder reserves that cell at the font's pixel height,
 * and OnUpdate copies the cell's top into cursorTextY. SetCursorText stores the text and requests
 * an interactive redraw. Until OnUpdate has run, the text is drawn at y 0.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ILogger = ZenteRix.Api.Core.Diagnostics.ILogger;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class CursorText : WaveformGraphicsItemBase, ICursorText
    {
        private int cursorTextY;
        private string displayedCursorValue;

        public CursorText(ILogger logger, IWaveformScene scene, IGraphicsContext context) : base(logger, scene, context)
        {
        }

        public short CursorMinimumPrecision { get; set; }

        /// <summary>
        /// This is the x-axis decimal place count, raised to CursorMinimumPrecision when smaller.
        /// For example, 2 places with a minimum of 3 give 3.
        /// </summary>
        public short CursorPrecision
        {
            get
            {
                short cursorPrecision = Context.XAxisTextNumberOfDecimalPlaces;
                if (cursorPrecision < CursorMinimumPrecision)
                {
                    cursorPrecision = CursorMinimumPrecision;
                }

                return cursorPrecision;
            }
        }

        public void SetCursorText(string text)
        {
            displayedCursorValue = text;
            RedrawInteractiveGraphics();
        }

        protected override void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            // Null or empty text draws nothing, so SetCursorText with an empty string hides the
            // value.
            if (!Context.IsDisplayAreaValid || string.IsNullOrEmpty(displayedCursorValue))
            {
                return;
            }

            int traceLeft = Context.Border.TraceArea.Left;

            // Print output omits the GraphicsConstants.CursorTextCursor prefix and shows the bare
            // value.
            string cursorText = (Context.IsInPrintMode ? string.Empty : GraphicsConstants.CursorTextCursor) + displayedCursorValue;

            // The text starts one pixel right of the trace area's left edge.
            graphics.Draw(cursorText, traceLeft + 1, cursorTextY, Context.Font, Context.ForegroundColor, null);
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            var extents = Context.Border;

            var cursorTextCell = extents.GetCell(BorderSide.Top, 0);

            cursorTextY = cursorTextCell.Extents.Top;

            return RenderType.None;
        }

        protected override void OnUpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border, bool firstPass)
        {
            int cursorTextHeight = Context.Font.PixelHeight;
            // Top position 0 is the cell OnUpdate reads back, so both methods must use the same
            // side and position.
            border.RegisterCell(BorderSide.Top, 0, cursorTextHeight);
        }
    }
}
