/*
 * Implements drawing by issuing WPF DrawingContext calls, converting pixel coordinates and widths
 * to WPF units through ClientDetails. Init must run before any drawing, since both the context and
 * ClientDetails start null. Rectangle and text drawing use cached frozen pens keyed by colour and
 * width, while lines build a new pen on each call. Clear, DrawEllipse, DrawPoint and FillEllipse
 * do nothing here.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
namespace ZenteRix.Graphics.Renderer.DrawingContext;

internal sealed class DrawingContextGraphics : IGraphics, IGraphicsMeasurement
{
    /// <summary>
    /// Frozen pens keyed by colour and width; PenData defines what counts as the same key.
    /// </summary>
    private static readonly ConcurrentDictionary<PenData, Pen> Pens = new ConcurrentDictionary<PenData, Pen>();
    /// <summary>
    /// A thin pen in the default brush, used when text is formatted only to measure it; the
    /// recorder also uses it.
    /// </summary>
    internal static readonly Pen DefaultTextDecorationPen;

    private System.Windows.Media.DrawingContext drawingContext = null!;

    static DrawingContextGraphics()
    {
        DefaultTextDecorationPen = new Pen(BrushManager.DefaultBrush, 0.1);
        DefaultTextDecorationPen.Freeze();
    }

    public ClientDetails ClientDetails { get; private set; } = null!;

    public void Clear(AtlasColor colour)
    {
    }

    public void DrawEllipse(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
    {
    }

    public void DrawLine(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
    {
        // This pen is built fresh and not cached, because its caps and dash style come from
        // lineStyle, which the cache key doesn't include.
        var pen = new Pen(BrushManager.GetBrush(colour), ClientDetails.ToWpfX(lineWidth))
        {
            StartLineCap = lineStyle.LineCap,
            EndLineCap = lineStyle.LineCap,
        };
        // Solid lines keep the pen's default undashed style; other styles convert their pattern
        // and offset.
        if (lineStyle != LineStyle.Solid)
        {
            pen.DashStyle = lineStyle.ToPenDashStyle();
        }
        drawingContext.DrawLine(pen, ClientDetails.ToWpfPoint(x1, y1), ClientDetails.ToWpfPoint(x2, y2));
    }

    public void DrawPoint(int x, int y, AtlasColor colour)
    {
    }

    public void DrawRectangle(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
    {
        Brush brush = BrushManager.GetBrush(AtlasColors.Transparent);
        Pen pen = GetPen(colour, ClientDetails.ToWpfX(lineWidth));
        // The outline takes the plain coordinate difference, while FillRectangle adds one. For
        // example, x1=2 and x2=5 give an outline width of 3 and a fill width of 4.
        drawingContext.DrawRectangle(brush, pen, ClientDetails.ToWpfRectangle(x1, y1, Math.Abs(x2 - x1), Math.Abs(y2 - y1)));
    }

    public void DrawText(string message, int x, int y, double rotationAngle, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour)
    {
        var point = ClientDetails.ToWpfPoint(x, y);
        // The transform is pushed only for a non-zero angle, so the Pop below must stay behind the
        // same test.
        var hasRotation = Math.Abs(rotationAngle) > double.Epsilon;
        if (hasRotation)
        {
            // The text rotates around its own top-left point, in WPF units.
            var rotateTransform = new RotateTransform(rotationAngle, point.X, point.Y);
            drawingContext.PushTransform(rotateTransform);
        }
        // The background is sized by measuring the text in pixels and converting its far corner
        // back to WPF units. It is drawn inside the rotation, so it turns with the text.
        if (backgroundColour != null)
        {
            Brush fillBrush = BrushManager.GetBrush(backgroundColour.Value);
            // A transparent zero-width pen, so only the fill shows.
            Pen fillPen = GetPen(AtlasColors.Transparent, 0);
            MeasureText(message, font, out int width, out int height);
            Point end = ClientDetails.ToWpfPoint(x + width, y + height);
            drawingContext.DrawRectangle(fillBrush, fillPen, new Rect(point, end));
        }
        Brush brush = BrushManager.GetBrush(foregroundColour);
        Pen pen = GetPen(foregroundColour, 0.1);
        FormattedText formattedText = font.FormatText(ClientDetails, message, brush, pen);
        drawingContext.DrawText(formattedText, point);
        if (hasRotation)
        {
            drawingContext.Pop();
        }
    }

    public void FillEllipse(int x1, int y1, int x2, int y2, AtlasColor colour)
    {
    }

    public void FillRectangle(int x1, int y1, int x2, int y2, AtlasColor colour)
    {
        Brush brush = BrushManager.GetBrush(colour);
        Pen pen = GetPen(AtlasColors.Transparent, 0);
        // The +1 makes the fill cover both end pixels, so that x1 to x2 is inclusive.
        drawingContext.DrawRectangle(brush, pen, ClientDetails.ToWpfRectangle(x1, y1, Math.Abs(x2 - x1) + 1, Math.Abs(y2 - y1) + 1));
    }

    public void MeasureText(string message, IGraphicsFont font, out int width, out int height)
    {
        // Measuring uses the default brush and pen, since only Width and Height are read.
        FormattedText formattedText = font.FormatText(ClientDetails, message, BrushManager.DefaultBrush, DefaultTextDecorationPen);
        width = ClientDetails.ToPixelX(formattedText.Width);
        height = ClientDetails.ToPixelY(formattedText.Height);
    }

    /// <summary>
    /// Must be called before drawing; both values are read by every drawing method that does work.
    /// </summary>
    public void Init(ClientDetails clientDetails, System.Windows.Media.DrawingContext drawingContext)
    {
        this.ClientDetails = clientDetails;
        this.drawingContext = drawingContext;
    }

    #region Helpers

    private static Pen GetPen(AtlasColor colour, double width)
    {
        var penData = new PenData(colour, width);
        if (!Pens.TryGetValue(penData, out Pen? pen))
        {
            pen = new Pen(BrushManager.GetBrush(colour), width);
            pen.Freeze();
            Pens.TryAdd(penData, pen);
        }
        return pen;
    }

    #endregion

    /// <summary>
    /// The cache key for Pens. Equals compares widths with the Is extension rather than ==.
    /// </summary>
    private readonly struct PenData : IEquatable<PenData>
    {
        private readonly AtlasColor colour;
        private readonly double width;

        public PenData(AtlasColor colour, double width)
        {
            this.colour = colour;
            this.width = width;
        }

        public bool Equals(PenData other)
        {
            return this.colour.Equals(other.colour) && this.width.Is(other.width);
        }

        public override bool Equals(object? obj)
        {
            return obj is PenData && Equals((PenData)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The colour hash times 397 is XORed with the width hash; unchecked lets the
                // multiply wrap on overflow instead of throwing.
                return (this.colour.GetHashCode() * 397) ^ this.width.GetHashCode();
            }
        }
    }
}
