/*
 * Draws a reference cursor: a red vertical line at a stored x position, shading between that line
 * and the live cursor position, and a red text label in the top border. SetCursorPositionAndText
 * stores the position and text and asks for an interactive redraw. OnUpdateBorder reserves a cell
 * one font height tall at top border index 0, and OnUpdate reads that cell's top edge as the text
 * y position. Drawing happens only once text has been set, the display area is valid and the
 * reference cursor is active.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Extensions;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class ReferenceCursor : WaveformGraphicsItemBase, IReferenceCursor
    {
        private readonly ICursorLines cursorLines;
        private int referenceCursorPositionStartX;
        private string referenceCursorText;
        /// <summary>
        /// Stays zero until OnUpdate reads the top border cell, so text drawn before the first
        /// update sits at y 0.
        /// </summary>
        private int referenceCursorTextY;

        public ReferenceCursor(ILogger logger, IWaveformScene scene, IGraphicsContext context, ICursorLines cursorLines)
            : base(logger, scene, context)
        {
            this.cursorLines = cursorLines;
        }

        public void SetCursorPositionAndText(int x, string text)
        {
            this.referenceCursorPositionStartX = x;
            this.referenceCursorText = text;
            // Only the interactive layer is redrawn; the trace graphics are left as they are.
            this.RedrawInteractiveGraphics();
        }

        protected override void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            if (this.referenceCursorText == null || !Context.IsDisplayAreaValid || !Context.IsReferenceCursorActive )
            {
                return;
            }

            IBorderExtents border = Context.Border;
            GraphicsInterval horizontalSide = border.TraceArea.HorizontalSide;
            int start = horizontalSide.Start;
            int end = horizontalSide.End;
            int tracesTop = border.TraceArea.Top;
            int tracesBottom = border.TraceArea.Bottom;
            int tracesHeight = border.TraceArea.Height;

            int cursor = cursorLines.Position.X;
            // Both ends are clamped to the trace area, so shading never leaves it. Example:
            // reference at 50, cursor at 400, trace area 100 to 300 gives shading from 100 to 300;
            // when both lie past the same edge, left equals right and nothing is shaded.
            int left = System.Math.Min(referenceCursorPositionStartX, cursor);
            left = horizontalSide.Clamp( left );
            int right = System.Math.Max(referenceCursorPositionStartX, cursor);
            right = horizontalSide.Clamp( right );
            if (left != right)
            {
                // If referenceCursor point and current point aren't the same shade between them.
                graphics.Fill( new GraphicsRectangle( new GraphicsPoint( left, tracesTop ), new GraphicsSize( right - left, tracesHeight ) ), GraphicsConstants.ShadingColour );
            }

            // The comparisons are strict, so a reference position exactly on either edge draws no
            // line, though the text still appears.
            if (this.referenceCursorPositionStartX > start && this.referenceCursorPositionStartX < end)
            {
                // If the cursor location is within the traces area then draw the cursor line at its horizontal location.
                graphics.Draw( this.referenceCursorPositionStartX, tracesTop, this.referenceCursorPositionStartX, tracesBottom, AtlasColors.Red );
            }

            // Draw the reference cursor value.
            graphics.Draw( this.referenceCursorText, start + graphics.DipToPixels( 330 ), this.referenceCursorTextY, Context.FontBold, AtlasColors.Red );
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            IBorderExtents border = Context.Border;
            // This reads the cell that OnUpdateBorder registered at top border index 0.
            this.referenceCursorTextY = border.GetCell(BorderSide.Top, 0).Extents.Top;
            return RenderType.None;
        }

        protected override void OnUpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border, bool firstPass)
        {
            int fontPixelHeight = Context.Font.PixelHeight;
            // The cell height is the font's pixel height, enough for one line of the cursor text.
            border.RegisterCell(BorderSide.Top, 0, fontPixelHeight);
        }
    }
}
