/*
 * Records drawing calls as small command objects instead of drawing them, so that Play can later
 * replay them, in call order, onto another IGraphics. Clear discards what has been recorded.
 * BeginDraw and EndDraw do nothing. MeasureText is answered at once through WPF text formatting
 * and ClientDetails, so Init must be called before it. Each command class copies its call's
 * arguments into fields, and its Draw passes them to the matching IGraphics method.
 */
using System.Collections.Generic;
using System.Windows.Media;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;
namespace ZenteRix.Graphics.Renderer.DrawingContext;

internal sealed class DrawingContextRecorderGraphics : DisposableBase, IGraphicsInternal
{
    /// <summary>
    /// Holds the commands in call order. It grows until Clear and is not emptied by Play.
    /// </summary>
    private readonly List<IDrawItem> drawItems = new List<IDrawItem>();

    public ClientDetails ClientDetails { get; private set; } = null!;

    #region IGraphics implementation

    public void Clear(AtlasColor colour)
    {
        // The colour is ignored: clearing means dropping every recorded command, so the next
        // replay starts empty.
        this.drawItems.Clear();
    }

    public void DrawEllipse(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
    {
        // One Ellipse class serves both outline and fill, and the Fill flag picks the method on
        // replay.
        this.drawItems.Add(new Ellipse { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, LineStyle = lineStyle, LineWidth = lineWidth, Colour = colour, Fill = false });
    }

    public void DrawLine(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
    {
        this.drawItems.Add(new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, LineStyle = lineStyle, LineWidth = lineWidth, Colour = colour });
    }

    public void DrawPoint(int x, int y, AtlasColor colour)
    {
        this.drawItems.Add(new Point { X = x, Y = y, Colour = colour });
    }

    public void DrawRectangle(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
    {
        this.drawItems.Add(new Rectangle { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, LineStyle = lineStyle, LineWidth = lineWidth, Colour = colour });
    }

    public void DrawText(string message, int x, int y, double rotationAngle, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour)
    {
        this.drawItems.Add(new Text { Message = message, X = x, Y = y, RotationAngle = rotationAngle, Font = font, ForegroundColour = foregroundColour, BackgroundColour = backgroundColour });
    }

    public void FillEllipse(int x1, int y1, int x2, int y2, AtlasColor colour)
    {
        // LineStyle and LineWidth stay at their defaults here, because FillEllipse does not take
        // them.
        this.drawItems.Add(new Ellipse { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Colour = colour, Fill = true });
    }

    public void FillRectangle(int x1, int y1, int x2, int y2, AtlasColor colour)
    {
        // As with ellipses, the Fill flag makes replay call FillRectangle, which ignores line
        // style and width.
        this.drawItems.Add(new Rectangle { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Colour = colour, Fill = true });
    }
    #endregion

    #region IGraphicsInternal implementation

    public void BeginDraw()
    {
    }

    public void EndDraw()
    {
    }

    public void MeasureText(string message, IGraphicsFont font, out int width, out int height)
    {
        // Measures the same way as DrawingContextGraphics, so recorded text and its measured size
        // agree.
        FormattedText formattedText = font.FormatText(ClientDetails, message, BrushManager.DefaultBrush, DrawingContextGraphics.DefaultTextDecorationPen);
        width = ClientDetails.ToPixelX(formattedText.Width);
        height = ClientDetails.ToPixelY(formattedText.Height);
    }

    /// <summary>
    /// ClientDetails stays null until this runs; the swap chain's back buffer checks that to decide
    /// whether to expose this recorder.
    /// </summary>
    public void Init(ClientDetails clientDetails)
    {
        this.ClientDetails = clientDetails;
    }

    #endregion

    public void Play(IGraphics graphics)
    {
        // Replays in recording order without consuming the list, so the same frame can be played
        // more than once.
        this.drawItems.ForEach(d => d.Draw(graphics));
    }

    protected override void OnDisposeManagedResources()
    {
    }

    /// <summary>
    /// A recorded call that can be replayed onto any IGraphics.
    /// </summary>
    private interface IDrawItem
    {
        void Draw(IGraphics graphics);
    }

    private class Ellipse : IDrawItem
    {
        public AtlasColor Colour;
        public bool Fill;
        public LineStyle LineStyle;
        public int LineWidth;
        public int X1;
        public int X2;
        public int Y1;
        public int Y2;

        public void Draw(IGraphics graphics)
        {
            if (this.Fill)
            {
                graphics.FillEllipse(this.X1, this.Y1, this.X2, this.Y2, this.Colour);
            }
            else
            {
                graphics.DrawEllipse(this.X1, this.Y1, this.X2, this.Y2, this.LineStyle, this.LineWidth, this.Colour);
            }
        }
    }

    private class Line : IDrawItem
    {
        public AtlasColor Colour;
        public LineStyle LineStyle;
        public int LineWidth;
        public int X1;
        public int X2;
        public int Y1;
        public int Y2;

        public void Draw(IGraphics graphics)
        {
            // Lines are replayed with lineStyle.WithRoundLineCaps() rather than the recorded style
            // as it is.
            graphics.DrawLine(this.X1, this.Y1, this.X2, this.Y2, this.LineStyle.WithRoundLineCaps(), this.LineWidth, this.Colour);
        }
    }

    private class Point : IDrawItem
    {
        public AtlasColor Colour;
        public int X;
        public int Y;

        public void Draw(IGraphics graphics)
        {
            graphics.DrawPoint(this.X, this.Y, this.Colour);
        }
    }

    private class Rectangle : IDrawItem
    {
        public AtlasColor Colour;
        public bool Fill;
        public LineStyle LineStyle;
        public int LineWidth;
        public int X1;
        public int X2;
        public int Y1;
        public int Y2;

        public void Draw(IGraphics graphics)
        {
            if (this.Fill)
            {
                graphics.FillRectangle(this.X1, this.Y1, this.X2, this.Y2, this.Colour);
            }
            else
            {
                graphics.DrawRectangle(this.X1, this.Y1, this.X2, this.Y2, this.LineStyle, this.LineWidth, this.Colour);
            }
        }
    }

    private class Text : IDrawItem
    {
        /// <summary>
        /// Null means no background is drawn; DrawingContextGraphics.DrawText only fills a
        /// rectangle when this has a value.
        /// </summary>
        public AtlasColor? BackgroundColour;
        /// <summary>
        /// Font and Message are always set by the initializer in DrawText, which makes the null!
        /// defaults safe to leave.
        /// </summary>
        public IGraphicsFont Font = null!;
        public AtlasColor ForegroundColour;
        public string Message = null!;
        public double RotationAngle;
        public int X;
        public int Y;

        public void Draw(IGraphics graphics)
        {
            graphics.DrawText(this.Message, this.X, this.Y, this.RotationAngle, this.Font, this.ForegroundColour, this.BackgroundColour);
        }
    }
}
