/*
 * Draws shapes, lines, polylines and text through Direct2D and DirectWrite, and measures text.
 * Integer pixel coordinates are turned into render target calls. Brushes, text formats and stroke
 * styles are made on first use and kept in dictionaries keyed by colour, font, and line style plus
 * dash offset. A derived class supplies the Direct2D factory and render target through
 * OnInitDirect2D, which OnInit calls before making the DirectWrite factory. Drawing calls belong
 * between BeginDraw and EndDraw, which wrap the render target's own calls in overridable hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.DirectX.Extensions;
using ZenteRix.Graphics.Renderer.Interfaces;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Mathematics.Interop;
using Brush = SharpDX.Direct2D1.Brush;

namespace ZenteRix.Graphics.Renderer.DirectX
{
    /// <summary>
    /// Abstract base: subclasses create the render target and may hook in before and after
    /// BeginDraw and EndDraw.
    /// </summary>
    internal abstract class Direct2DGraphicsBase : DirectXBase, IGraphicsInternal
    {
        private readonly GraphicsOptions graphicsOptions;
        private readonly ClientDetails clientDetails;
        /// <summary>
        /// One TextFormat per font, made by GetFont and registered for disposal when first added.
        /// </summary>
        private readonly Dictionary<IGraphicsFont, TextFormat> fonts = new Dictionary<IGraphicsFont, TextFormat>();
        /// <summary>
        /// One brush per colour, created on the current render target.
        /// </summary>
        private readonly Dictionary<AtlasColor, Brush> solidBrushes = new Dictionary<AtlasColor, Brush>();
        /// <summary>
        /// Keyed by line style and dash offset together, so each distinct dash phase gets its own
        /// stroke style.
        /// </summary>
        private readonly Dictionary<StrokeDetails, StrokeStyle> strokeStyles = new Dictionary<StrokeDetails, StrokeStyle>();
        /// <summary>
        /// These three are unset until OnInit runs, and every drawing method uses them.
        /// </summary>
        private SharpDX.Direct2D1.Factory d2D1Factory;
        private SharpDX.DirectWrite.Factory dwFactory;
        private RenderTarget renderTarget;

        protected Direct2DGraphicsBase(GraphicsOptions graphicsOptions, ClientDetails clientDetails)
        {
            this.graphicsOptions = graphicsOptions;
            this.clientDetails = clientDetails;
        }

        public ClientDetails ClientDetails
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => clientDetails;
        }

        /// <summary>
        /// Implementations must assign both outputs: the factory builds path geometries and stroke
        /// styles, and the render target does all drawing and owns the brushes.
        /// </summary>
        protected abstract void OnInitDirect2D(out SharpDX.Direct2D1.Factory d2D1Factory, out RenderTarget d2D1RenderTarget);

        /// <summary>
        /// The derived class makes the Direct2D factory and render target; the DirectWrite factory
        /// for text is made here.
        /// </summary>
        protected override void OnInit()
        {
            // The render target must exist before any brush is requested, so this runs first.
            OnInitDirect2D(out d2D1Factory, out renderTarget);

            dwFactory = new SharpDX.DirectWrite.Factory();
            RegisterResourceForDisposal(dwFactory, nameof(dwFactory));
        }

        /// <summary>
        /// Solid styles go to a single path geometry. Dashed styles draw each segment separately,
        /// with a dash phase taken from its start's horizontal distance to the first start.
        /// Example: offset 0, Length 4, width 2 gives length 8; a segment starting 10 px right
        /// gives (0+10)%8=2, then 2/2=1. A zero Length or width makes the modulo divide by zero,
        /// and segments left of the first start give negative remainders.
        /// </summary>
        public void DrawPolyline(IGraphicsPolyline polyline, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            if (lineStyle == LineStyle.Solid)
            {
                DrawSolidPolyline(polyline, lineWidth, colour);
                return;
            }

            var points = polyline.Lines();

            if (points.Count == 0)
            {
                return;
            }

            // Fetched once, because every segment shares the same colour.
            var solidBrush = GetSolidBrush(colour);
            var offset = lineStyle.Offset;
            var length = lineStyle.Length * lineWidth;
            var initialX = points[0].Start.X;

            for (var i = 0; i < points.Count; i++)
            {
                var linePoint = points[i];
                var x = linePoint.Start.X;
                var y = linePoint.Start.Y;
                var x2 = linePoint.End.X;
                var y2 = linePoint.End.Y;
                var deltaX = x - initialX;
                var deltaOffset = CalculateDashOffset((offset + deltaX) % length, lineWidth);

                var strokeStyle = GetStrokeStyle(lineStyle, deltaOffset);

                DrawLine(x, y, x2, y2, strokeStyle, lineWidth, solidBrush);
            }
        }

        public void Clear(AtlasColor colour)
        {
            renderTarget.Clear(colour.ToRawColor4());
        }

        /// <summary>
        /// Only the bounding box and colour shape this outline; the render target call uses its
        /// default stroke width.
        /// </summary>
        public void DrawEllipse(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            renderTarget.DrawEllipse(GenerateEllipse(x1, y1, x2, y2), GetSolidBrush(colour));
        }

        /// <summary>
        /// The phase comes from lineStyle.Offset alone; no distance is accumulated as in
        /// DrawPolyline.
        /// </summary>
        public void DrawLine(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            var dashOffset = CalculateDashOffset(lineStyle.Offset, lineWidth);
            var strokeStyle = GetStrokeStyle(lineStyle, dashOffset);
            var solidBrush = GetSolidBrush(colour);
            DrawLine(x1, y1, x2, y2, strokeStyle, lineWidth, solidBrush);
        }

        /// <summary>
        /// A point is a line one unit long to the right, drawn with the default stroke width.
        /// </summary>
        public void DrawPoint(int x, int y, AtlasColor colour)
        {
            renderTarget.DrawLine(new RawVector2(x, y), new RawVector2(x + 1, y), GetSolidBrush(colour));
        }

        /// <summary>
        /// As with DrawEllipse, only the box and colour are used.
        /// </summary>
        public void DrawRectangle(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            renderTarget.DrawRectangle(GenerateRectangle(x1, y1, x2, y2), GetSolidBrush(colour));
        }

        /// <summary>
        /// Rotates about (x, y) by setting the render target transform, and afterwards sets it to
        /// identity rather than restoring any earlier transform. An unknown text decoration throws
        /// InvalidOperationException.
        /// </summary>
        public void DrawText(string message, int x, int y, double rotationAngle, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour)
        {
            var textFormat = GetFont(font);

            // double.Epsilon is the smallest positive double, so any nonzero angle counts as a
            // rotation.
            var hasRotation = Math.Abs(rotationAngle) > double.Epsilon;

            if (hasRotation)
            {
                var angle = GraphicsAngle.DegreesToRadians((float) rotationAngle);
                renderTarget.Transform = Matrix3x2.Rotation(angle, new RawVector2(x, y));
            }

            // The maximum layout size means DirectWrite never wraps to a width; only the message's
            // own line breaks split it.
            using (var textLayout = new TextLayout(dwFactory, message, textFormat, float.MaxValue, float.MaxValue))
            {
                if (backgroundColour != null)
                {
                    // The metrics are truncated to whole pixels, and the box is filled before the
                    // text so the text lands on top.
                    var width = (int) textLayout.Metrics.Width;
                    var height = (int) textLayout.Metrics.Height;

                    renderTarget.FillRectangle(new RawRectangleF(x, y, x + width, y + height), GetSolidBrush(backgroundColour.Value));
                }

                switch (font.TextDecoration)
                {
                    case GraphicsFontTextDecoration.Strikethrough:
                    {
                        // The decoration covers the whole message, from index 0 through its full
                        // length.
                        textLayout.SetStrikethrough(true, new TextRange(0, message.Length));
                        break;
                    }
                    case GraphicsFontTextDecoration.Underline:
                    {
                        textLayout.SetUnderline(true, new TextRange(0, message.Length));
                        break;
                    }
                    case GraphicsFontTextDecoration.None:
                    {
                        break;
                    }
                    default: throw new InvalidOperationException($"Unsupported {nameof(font.TextDecoration)}: {font.TextDecoration}");
                }

                renderTarget.DrawTextLayout(new RawVector2(x, y), textLayout, GetSolidBrush(foregroundColour));
            }

            if (hasRotation)
            {
                renderTarget.Transform = Matrix3x2.Identity;
            }
        }

        public void FillEllipse(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
            renderTarget.FillEllipse(GenerateEllipse(x1, y1, x2, y2), GetSolidBrush(colour));
        }

        public void FillRectangle(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
            renderTarget.FillRectangle(GenerateRectangle(x1, y1, x2, y2), GetSolidBrush(colour));
        }

        /// <summary>
        /// Order is hook, render target, hook; EndDraw below mirrors it.
        /// </summary>
        public void BeginDraw()
        {
            OnPreBeginDraw();
            renderTarget.BeginDraw();
            OnPostBeginDraw();
        }

        public void EndDraw()
        {
            OnPreEndDraw();
            renderTarget.EndDraw();
            OnPostEndDraw();
        }

        /// <summary>
        /// Builds the same unbounded layout as DrawText, so the result matches DrawText's
        /// background box; rotation and decoration play no part.
        /// </summary>
        public void MeasureText(string message, IGraphicsFont font, out int width, out int height)
        {
            var textFormat = GetFont(font);

            using (var textLayout = new TextLayout(dwFactory, message, textFormat, float.MaxValue, float.MaxValue))
            {
                width = (int) textLayout.Metrics.Width;
                height = (int) textLayout.Metrics.Height;
            }
        }

        protected virtual void OnPostBeginDraw()
        {
        }

        protected virtual void OnPostEndDraw()
        {
        }

        protected virtual void OnPreBeginDraw()
        {
        }

        protected virtual void OnPreEndDraw()
        {
        }

        /// <summary>
        /// Direct2D dash offsets are in multiples of stroke width, so a pixel offset is divided by
        /// the width. Example: offset 6 at width 3 gives 2. Widths of 1 or less return the offset
        /// unchanged, which avoids dividing by zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static float CalculateDashOffset(int lineStyleOffset, int width)
        {
            if (width > 1)
            {
                return lineStyleOffset / (float) width;
            }

            return lineStyleOffset;
        }

        /// <summary>
        /// Horizontal and vertical lines have their ends sorted, then each end is pushed half a
        /// unit outward. Example: x 2 to 5 becomes 1.5 to 5.5, a length of 4 rather than 3.
        /// Diagonal lines pass through unchanged.
        /// </summary>
        private void DrawLine(int x1, int y1, int x2, int y2, StrokeStyle strokeStyle, int lineWidth, Brush brush)
        {
            if (x1 == x2)
            {
                if (y1 > y2)
                {
                    (y1, y2) = (y2, y1);
                }

                renderTarget.DrawLine(new RawVector2(x1, y1 - 0.5f), new RawVector2(x1, y2 + 0.5f), brush, lineWidth, strokeStyle);
            }
            else if (y1 == y2)
            {
                if (x1 > x2)
                {
                    (x1, x2) = (x2, x1);
                }

                renderTarget.DrawLine(new RawVector2(x1 - 0.5f, y1), new RawVector2(x2 + 0.5f, y2), brush, lineWidth, strokeStyle);
            }
            else
            {
                renderTarget.DrawLine(new RawVector2(x1, y1), new RawVector2(x2, y2), brush, lineWidth, strokeStyle);
            }
        }

        /// <summary>
        /// Builds one path in which a segment flagged IsOpen ends the current figure and starts a
        /// new one at its point. Example: A, B, C(IsOpen), D gives figures A–B and C–D. Figures are
        /// left open, and the geometry is only stroked, with the default stroke style.
        /// </summary>
        private void DrawSolidPolyline(IGraphicsPolyline polyline, int lineWidth, AtlasColor colour)
        {
            if (polyline.Count == 0)
            {
                return;
            }

            using (var geometry = new PathGeometry(d2D1Factory))
            {
                using (var sink = geometry.Open())
                {
                    var figureHasBegun = false;

                    foreach (var lineSegment in polyline)
                    {
                        if (lineSegment.IsOpen)
                        {
                            if (figureHasBegun)
                            {
                                sink.EndFigure(FigureEnd.Open);
                                figureHasBegun = false;
                            }
                        }

                        var rawVector = new RawVector2(lineSegment.Point.X, lineSegment.Point.Y);
                        if (!figureHasBegun)
                        {
                            sink.BeginFigure(rawVector, FigureBegin.Filled);
                            figureHasBegun = true;
                        }
                        else
                        {
                            sink.AddLine(rawVector);
                        }
                    }

                    if (figureHasBegun)
                    {
                        sink.EndFigure(FigureEnd.Open);
                    }

                    // The sink must be closed before the geometry can be drawn.
                    sink.Close();

                    var solidBrush = GetSolidBrush(colour);

                    renderTarget.DrawGeometry(geometry, solidBrush, lineWidth);
                }
            }
        }

        /// <summary>
        /// The ellipse fills the expanded rectangle. Example: (0,0)-(9,4) gives the box
        /// -0.5,-0.5,9.5,4.5, so the centre is (4.5,2) with radii 5 and 2.5.
        /// </summary>
        private static Ellipse GenerateEllipse(int x1, int y1, int x2, int y2)
        {
            var r = GenerateRectangle(x1, y1, x2, y2);

            var c = new RawVector2((r.Left + r.Right) / 2.0f, (r.Top + r.Bottom) / 2.0f);
            var a = (r.Right - r.Left) / 2.0f;
            var b = (r.Bottom - r.Top) / 2.0f;
            return new Ellipse(c, a, b);
        }

        /// <summary>
        /// Corners may come in either order; they are sorted, then widened by half a unit so both
        /// end coordinates are covered. Example: (2,3)-(0,1) gives (-0.5,0.5,2.5,3.5).
        /// </summary>
        private static RawRectangleF GenerateRectangle(int x1, int y1, int x2, int y2)
        {
            if (x1 > x2)
            {
                (x1, x2) = (x2, x1);
            }

            if (y1 > y2)
            {
                (y1, y2) = (y2, y1);
            }

            return new RawRectangleF(x1 - 0.5f, y1 - 0.5f, x2 + 0.5f, y2 + 0.5f);
        }

        /// <summary>
        /// Looks up the cache by the font's own equality. Only Bold maps to bold, and only Italic
        /// to italic; every other weight or style becomes Normal.
        /// </summary>
        private TextFormat GetFont(IGraphicsFont font)
        {
            if (!fonts.TryGetValue(font, out var textFormat))
            {
                var fontWeight = SharpDX.DirectWrite.FontWeight.Normal;
                if (font.Weight == FontWeights.Bold)
                {
                    fontWeight = SharpDX.DirectWrite.FontWeight.Bold;
                }

                var fontStyle = SharpDX.DirectWrite.FontStyle.Normal;
                if (font.Style == FontStyles.Italic)
                {
                    fontStyle = SharpDX.DirectWrite.FontStyle.Italic;
                }

                // Example: a WpfSize of 12 at 1.25 PixelsPerDip gives 15.
                var size = (float) (font.WpfSize * ClientDetails.PixelsPerDip);

                textFormat = new TextFormat((dwFactory), font.Family.Source, fontWeight, fontStyle, size);

                fonts.Add(font, textFormat);
                this.RegisterResourceForDisposal(textFormat, "textFormat");
            }

            return textFormat;
        }

        private Brush GetSolidBrush(AtlasColor colour)
        {
            if (!solidBrushes.TryGetValue(colour, out var brush))
            {
                // The brush is bound to this render target, so the cached brushes only work with
                // it.
                brush = new SolidColorBrush(renderTarget, colour.ToRawColor4());

                solidBrushes.Add(colour, brush);
                this.RegisterResourceForDisposal(brush, "brush");
            }

            return brush;
        }

        /// <summary>
        /// Solid strokes use flat caps and a miter join with a zero offset, even though the key
        /// still carries the passed offset. Dashed strokes use round caps and joins and a custom
        /// pattern of floats, in stroke-width units.
        /// </summary>
        private StrokeStyle GetStrokeStyle(LineStyle lineStyle, float dashOffset)
        {
            var key = new StrokeDetails(lineStyle, dashOffset);
            if (!strokeStyles.TryGetValue(key, out var strokeStyle))
            {
                if (lineStyle == LineStyle.Solid)
                {
                    strokeStyle = new StrokeStyle(d2D1Factory, new StrokeStyleProperties
                    {
                        StartCap = CapStyle.Flat,
                        EndCap = CapStyle.Flat,
                        DashCap = CapStyle.Flat,
                        LineJoin = LineJoin.Miter,
                        DashStyle = DashStyle.Solid,
                        DashOffset = default
                    });
                }
                else
                {
                    strokeStyle = new StrokeStyle(d2D1Factory, new StrokeStyleProperties
                    {
                        StartCap = CapStyle.Round,
                        EndCap = CapStyle.Round,
                        DashCap = CapStyle.Round,
                        LineJoin = LineJoin.Round,
                        DashStyle = DashStyle.Custom,
                        DashOffset = dashOffset
                    }, lineStyle.Pattern.Select(v => (float) v).ToArray());
                }

                strokeStyles.Add(key, strokeStyle);
            }

            return strokeStyle;
        }

        /// <summary>
        /// Dictionary key that pairs a line style with a dash offset.
        /// </summary>
        private readonly struct StrokeDetails : IEquatable<StrokeDetails>
        {
            private readonly float dashOffset;
            private readonly LineStyle lineStyle;

            public StrokeDetails(LineStyle lineStyle, float dashOffset)
            {
                this.lineStyle = lineStyle;
                this.dashOffset = dashOffset;
            }

            public bool Equals(StrokeDetails other)
            {
                // A difference below float.Epsilon can only be zero, so offsets must match
                // exactly, which keeps this consistent with the hash.
                return lineStyle.Equals(other.lineStyle) && Math.Abs(dashOffset - other.dashOffset) < float.Epsilon;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is StrokeDetails))
                {
                    return false;
                }

                return Equals((StrokeDetails) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Combines the two hashes with the usual multiply-by-397 and xor; unchecked
                    // lets the product wrap instead of throwing.
                    return (lineStyle.GetHashCode() * 397) ^ dashOffset.GetHashCode();
                }
            }
        }
    }
}
