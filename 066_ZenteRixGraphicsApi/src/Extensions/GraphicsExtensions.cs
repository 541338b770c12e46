using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;


namespace ZenteRix.Graphics.Api.Extensions
{
    /// <summary>
    /// Extension methods that turn geometry and coloured entities into calls on IGraphics. Where
    /// the surface also implements a capability interface (batch, images, polylines, symbols), that
    /// path is used and the per-item fallback is skipped.
    /// </summary>
    public static class GraphicsExtensions
    {
        /// <summary>
        /// Draws a point in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, GraphicsPoint point, AtlasColor colour)
        {
            // Unpacks the point so the surface only sees plain coordinates.
            graphics.DrawPoint(point.X, point.Y, colour);
        }

        /// <summary>
        /// Draws a point in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, ColoredEntity<GraphicsPoint> point)
        {
            graphics.DrawPoint(point.Entity.X, point.Entity.Y, point.Color);
        }

        /// <summary>
        /// Draws a line with native endpoint parameters in a colour with width 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, int x1, int y1, int x2, int y2, AtlasColor colour)
        {
            // Native-coordinate form used by the symbol fallback; style is always solid and width
            // always 1.
            graphics.DrawLine(x1, y1, x2, y2, LineStyle.Solid, 1, colour);
        }

        /// <summary>
        /// Draws a line with with width 1 in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, GraphicsLine line, AtlasColor colour)
        {
            graphics.DrawLine(line.Start.X, line.Start.Y, line.End.X, line.End.Y, LineStyle.Solid, 1, colour);
        }

        /// <summary>
        /// Draws a line with defined line style and width in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, GraphicsLine line, LineStyle lineStyle, int width, AtlasColor colour)
        {
            graphics.DrawLine(line.Start.X, line.Start.Y, line.End.X, line.End.Y, lineStyle, width, colour);
        }

        /// <summary>
        /// Draws a line with width 1 in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, ColoredEntity<GraphicsLine> line)
        {
            graphics.DrawLine(line.Entity.Start.X, line.Entity.Start.Y, line.Entity.End.X, line.Entity.End.Y, LineStyle.Solid, 1, line.Color);
        }

        /// <summary>
        /// Draws a line with defined line style and width in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, LineStyle lineStyle, int width, ColoredEntity<GraphicsLine> line)
        {
            graphics.DrawLine(line.Entity.Start.X, line.Entity.Start.Y, line.Entity.End.X, line.Entity.End.Y, lineStyle, width, line.Color);
        }

        /// <summary>
        /// Draws a rectangle with width 1 in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, GraphicsRectangle rectangle, AtlasColor colour)
        {
            // Passes the edges as left, top, right, bottom, not as a position plus a size.
            graphics.DrawRectangle(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom, LineStyle.Solid, 1, colour);
        }

        /// <summary>
        /// Draws a rectangle with width 1 in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, ColoredEntity<GraphicsRectangle> rectangle)
        {
            graphics.DrawRectangle(rectangle.Entity.Left, rectangle.Entity.Top, rectangle.Entity.Right, rectangle.Entity.Bottom, LineStyle.Solid, 1, rectangle.Color);
        }

        /// <summary>
        /// Draw an image at the traget location if the graphics context supports IDrawImages
        /// </summary>
        /// <param name="graphics">graphics context</param>
        /// <param name="image">Image to draw</param>
        /// <param name="x">x coordinate for location to draw upper left of image</param>
        /// <param name="y">y coordinate for location to draw upper left of image</param>
        /// <returns>True if the context supports image drawing, else false.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Draw(this IGraphics graphics, IGraphicsImage image, int x, int y)
        {
            // Surfaces without IDrawImages draw nothing; callers must check the result to know
            // whether the image appeared.
            if (!(graphics is IDrawImages images))
            {
                return false;
            }

            images.DrawImage(image, x, y);

            return true;
        }

        /// <summary>
        /// Draw an image at the traget location if the graphics context supports IDrawImages
        /// </summary>
        /// <param name="graphics">graphics context</param>
        /// <param name="image">Image to draw</param>
        /// <param name="location">location to draw upper left</param>
        /// <returns>True if the context supports IDrawImages</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Draw(this IGraphics graphics, IGraphicsImage image, GraphicsPoint location)
        {
            return graphics.Draw(image, location.X, location.Y);
        }

        /// <summary>
        /// Draws a point at multiple locations in a colour.
        /// </summary>
        /// <param name="points">The locations of the points.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, AtlasColor colour, params GraphicsPoint[] points)
        {
            for (var i = 0; i < points.Length; i++)
            {
                graphics.Draw(points[i], colour);
            }
        }

        /// <summary>
        /// Draws a point at multiple locations with varying colours.
        /// </summary>
        /// <param name="points">The locations and colours of the points.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, params ColoredEntity<GraphicsPoint>[] points)
        {
            for (var i = 0; i < points.Length; i++)
            {
                graphics.Draw(points[i]);
            }
        }

        /// <summary>
        /// Draws multiple line segments in a colour.
        /// </summary>
        /// <param name="lines">The lines.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, AtlasColor colour, params GraphicsLine[] lines)
        {
            // Draws the whole array; the count equals the length, so the range check below can
            // never fail from here.
            graphics.Draw(colour, lines, lines.Length);
        }

        /// <summary>
        /// Draws multiple line segments in a colour.
        /// </summary>
        /// <param name="lines">The lines.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, AtlasColor colour,
                                IReadOnlyList<GraphicsLine> lines)
        {
            graphics.Draw(colour, lines, lines.Count);
        }

        /// <summary>
        /// Draws multiple line segments in a colour.
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <param name="count">Draw only the first "count" lines.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, AtlasColor colour,
                                IReadOnlyList<GraphicsLine> lines, int count)
        {
            // On the batch path the count is passed through unchecked, so range handling is up to
            // the batch implementation.
            if (graphics is IBatchGraphics batchGraphics)
            {
                batchGraphics.DrawSimpleLines(lines, count, colour);
            }
            else
            {
                // Only an overlong count is rejected. A negative count is not rejected and simply
                // draws nothing. Zero draws nothing.
                if (lines.Count < count) throw new ArgumentOutOfRangeException(nameof(count), count, $"Expected 0<count<{lines.Count}");
                for (var i = 0; i < count; i++)
                {
                    graphics.Draw(lines[i], colour);
                }
            }
        }

        /// <summary>
        /// Draws multiple line segments with varying colours.
        /// </summary>
        /// <param name="lines">The lines and colours.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, params ColoredEntity<GraphicsLine>[] lines)
        {
            graphics.Draw(lines, lines.Length);
        }

        /// <summary>
        /// Draws multiple line segments with varying colours.
        /// </summary>
        /// <param name="lines">The lines and colours.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, IReadOnlyList<ColoredEntity<GraphicsLine>> lines)
        {
            graphics.Draw(lines, lines.Count);
        }

        /// <summary>
        /// Draws multiple line segments with varying colours.
        /// </summary>
        /// <param name="lines">The lines and colours.</param>
        /// <param name="count">Draw only the first "count" lines.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, IReadOnlyList<ColoredEntity<GraphicsLine>> lines, int count)
        {
            // Same split as the single-colour overload: the batch path gets the raw count, and
            // only the fallback validates it.
            if (graphics is IBatchGraphics batchGraphics)
            {
                batchGraphics.DrawSimpleLines(lines, count);
            }
            else
            {
                if (lines.Count < count) throw new ArgumentOutOfRangeException(nameof(count), count, $"Expected 0<count<{lines.Count}");
                for (var i = 0; i < count; i++)
                {
                    graphics.Draw(lines[i]);
                }
            }
        }

        /// <summary>
        /// Draws the outline of multiple rectangles in a colour.
        /// </summary>
        /// <param name="rectangles">The rectangles.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, AtlasColor colour, params GraphicsRectangle[] rectangles)
        {
            for (var i = 0; i < rectangles.Length; i++)
            {
                graphics.Draw(rectangles[i], colour);
            }
        }

        /// <summary>
        /// Draws the outline of multiple rectangles with varying colours.
        /// </summary>
        /// <param name="rectangles">The rectangles and colours.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, params ColoredEntity<GraphicsRectangle>[] rectangles)
        {
            for (var i = 0; i < rectangles.Length; i++)
            {
                graphics.Draw(rectangles[i]);
            }
        }

        /// <summary>
        /// Draws a single piece of text on the graphics surface.
        /// </summary>
        /// <param name="message">The message to be drawn.</param>
        /// <param name="location">The location of the top left corner of the text.</param>
        /// <param name="font">The font to use for drawing the text.</param>
        /// <param name="foregroundColour">The colour of the text.</param>
        /// <param name="backgroundColour">The background colour behind the text.
        ///       The background of the whole of the text bounding box is drawn.
        ///       If not supplied the text background is transparent.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, string message, int x, int y, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour = null)
        {
            // A rotation of 0 keeps the text unrotated with its top-left corner at x, y.
            graphics.DrawText(message, x, y, 0, font, foregroundColour, backgroundColour);
        }

        /// <summary>
        /// Draws a single piece of text on the graphics surface.
        /// </summary>
        /// <param name="message">The message to be drawn.</param>
        /// <param name="location">The location of the top left corner of the text.</param>
        /// <param name="font">The font to use for drawing the text.</param>
        /// <param name="foregroundColour">The colour of the text.</param>
        /// <param name="backgroundColour">The background colour behind the text.
        ///       The background of the whole of the text bounding box is drawn.
        ///       If not supplied the text background is transparent.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, string message, GraphicsPoint location, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour = null)
        {
            graphics.DrawText(message, location.X, location.Y, 0f, font, foregroundColour, backgroundColour);
        }

        /// <summary>
        /// Draws a single, rotated piece of text on the graphics surface.
        /// </summary>
        /// <param name="message">The message to be drawn.</param>
        /// <param name="rotationAngle">The angle, in degrees, clockwise from the east (i.e. 0) to rotate the text.</param>
        /// <param name="location">The location of the rotation point. This will be centred within the drawn text.</param>
        /// <param name="font">The font to use for drawing the text.</param>
        /// <param name="foregroundColour">The colour of the text.</param>
        /// <param name="backgroundColour">The background colour behind the text.
        ///       The background of the whole of the text bounding box is drawn.
        ///       If not supplied the text background is transparent.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, string message, int x, int y, double rotationAngle, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour = null)
        {
            graphics.DrawText(message, x, y, rotationAngle, font, foregroundColour, backgroundColour);
        }

        /// <summary>
        /// Draws a single, rotated piece of text on the graphics surface.
        /// </summary>
        /// <param name="message">The message to be drawn.</param>
        /// <param name="rotationAngle">The angle, in degrees, clockwise from the east (i.e. 0) to rotate the text.</param>
        /// <param name="location">The location of the rotation point. This will be centred within the drawn text.</param>
        /// <param name="font">The font to use for drawing the text.</param>
        /// <param name="foregroundColour">The colour of the text.</param>
        /// <param name="backgroundColour">The background colour behind the text.
        ///       The background of the whole of the text bounding box is drawn.
        ///       If not supplied the text background is transparent.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, string message, GraphicsPoint location, double rotationAngle, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour = null)
        {
            graphics.DrawText(message, location.X, location.Y, rotationAngle, font, foregroundColour, backgroundColour);
        }

        /// <summary>
        /// draws multipe simple text segments in a single color
        /// </summary>
        /// <param name="messages">messages</param>
        /// <param name="locations">locations</param>
        /// <param name="font">typeface to use</param>
        /// <param name="foregroundColour">the color to use for the text</param>
        /// <param name="backgroundColour">The background colour behind the text.
        ///       The background of the whole of the text bounding box is drawn.
        ///       If not supplied the text background is transparent.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, string[] messages, GraphicsPoint[] locations, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour = null)
        {
            // Spreads the single colour into one entry per message, because both text paths take a
            // colour per message.
            var textColours = new AtlasColor[messages.Length];
            for (var i = 0; i < messages.Length; i++)
            {
                textColours[i] = foregroundColour;
            }

            if (graphics is IBatchGraphics batchGraphics)
            {
                // Passing null for drawBackground means every message gets the background colour,
                // if one is supplied.
                batchGraphics.DrawText(messages, locations, font, textColours, null, backgroundColour);
            }
            else
            {
                graphics.DrawText(messages, locations, font, textColours, null, backgroundColour);
            }
        }

        /// <summary>
        /// Draws several messages with a colour for each. drawBackground, when given, picks per
        /// message whether the background is drawn, and then needs a backgroundColour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, string[] messages, GraphicsPoint[] locations, IGraphicsFont font, AtlasColor[] foregroundColours, bool[] drawBackground = null, AtlasColor? backgroundColour = null)
        {
            if (graphics is IBatchGraphics batchGraphics)
            {
                batchGraphics.DrawText(messages, locations, font, foregroundColours, drawBackground, backgroundColour);
            }
            else
            {
                graphics.DrawText(messages, locations, font, foregroundColours, drawBackground, backgroundColour);
            }
        }

        #region Vector Drawing

        /// <summary>
        /// Draws a Polyline
        /// </summary>
        /// <param name="polyline"></param>
        /// <param name="lineStyle"></param>
        /// <param name="lineWidth"></param>
        /// <param name="colour"></param>
        public static void Draw(this IGraphics graphics, IGraphicsPolyline polyline, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            if (graphics is IDrawPolylines drawPolyline)
            {
                drawPolyline.DrawPolyline(polyline, lineStyle, lineWidth, colour);
            }
            else
            {
                // Fallback breaks the polyline into its segments and draws each one with the same
                // style and width.
                var lines = polyline.Lines();
                for (var i = 0; i < lines.Count; i++)
                {
                    var line = lines[i];
                    graphics.Draw(line, lineStyle, lineWidth, colour);
                }
            }
        }

        #endregion Vector Drawing

        #region Icon Drawing

        /// <summary>
        /// Draws a symbol with width 1 in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, SymbolType symbol, int x, int y,
                                AtlasColor colour)
        {
            if (graphics is IDrawSymbols drawSymbols)
            {
                drawSymbols.DrawSymbol(symbol, x, y, colour);
            }
            else
            {
                // The size is worked out before the switch, so an unsupported symbol throws in
                // HalfSize before anything is drawn.
                var halfSize = HalfSize(symbol, graphics.ClientDetails);
                switch (symbol)
                {
                    case SymbolType.Box:
                        graphics.DrawRectangle(x - halfSize, y - halfSize, x + halfSize, y + halfSize, LineStyle.Solid, 1, colour);
                        break;
                    case SymbolType.Cross:
                        // The two diagonals through the centre form an X. With a half size of 2, a
                        // symbol at (10,10) spans 8 to 12 on both axes.
                        graphics.Draw(x - halfSize, y - halfSize, x + halfSize, y + halfSize, colour);
                        graphics.Draw(x - halfSize, y + halfSize, x + halfSize, y - halfSize, colour);
                        break;
                    // SmallPlus, Plus and Point all draw as a plus shape and differ only in their
                    // half size.
                    case SymbolType.SmallPlus:
                    case SymbolType.Plus:
                    case SymbolType.Point:
                        graphics.Draw(x - halfSize, y, x + halfSize, y, colour);
                        graphics.Draw(x, y - halfSize, x, y + halfSize, colour);
                        break;
                    case SymbolType.LargePoint:
                        // A point drawn as a filled square, larger than the plus of Point.
                        graphics.FillRectangle(x - halfSize, y - halfSize, x + halfSize, y + halfSize, colour);
                        break;
                    default:
                        // Reached only by SymbolType values that are not listed here.
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Draws a symbol with width 1 in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, SymbolType symbol,
                                ColoredEntity<GraphicsPoint> location)
        {
            graphics.Draw(symbol, location.Entity.X, location.Entity.Y, location.Color);
        }

        /// <summary>
        /// Draws a symbol with width 1 in a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Draw(this IGraphics graphics, SymbolType symbol,
                                GraphicsPoint location, AtlasColor colour)
        {
            graphics.Draw(symbol, location.X, location.Y, colour);
        }

        #endregion Icon Drawing

        #region Filled drawing

        /// <summary>
        /// Fills a rectangle with a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Fill(this IGraphics graphics, GraphicsRectangle rectangle, AtlasColor colour)
        {
            graphics.FillRectangle(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom, colour);
        }

        /// <summary>
        /// Fills a rectangle with a colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Fill(this IGraphics graphics, ColoredEntity<GraphicsRectangle> rectangle)
        {
            graphics.FillRectangle(rectangle.Entity.Left, rectangle.Entity.Top, rectangle.Entity.Right, rectangle.Entity.Bottom, rectangle.Color);
        }

        /// <summary>
        /// Fills multiple rectangles in a colour.
        /// </summary>
        /// <param name="rectangles">The rectangles.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Fill(this IGraphics graphics, AtlasColor colour, params GraphicsRectangle[] rectangles)
        {
            for (var i = 0; i < rectangles.Length; i++)
            {
                graphics.Fill(rectangles[i], colour);
            }
        }

        /// <summary>
        /// Fills multiple rectangles with varying colours.
        /// </summary>
        /// <param name="rectangles">The rectangles and colours.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Fill(this IGraphics graphics, params ColoredEntity<GraphicsRectangle>[] rectangles)
        {
            for (var i = 0; i < rectangles.Length; i++)
            {
                graphics.Fill(rectangles[i]);
            }
        }

        #endregion Filled drawing

        #region GraphicsSymbol

        /// <summary>
        /// Calculate half the size of a the symbol
        /// </summary>
        /// <param name="symbolType"></param>
        /// <param name="clientDetails"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int HalfSize(this SymbolType symbolType, ClientDetails clientDetails)
        {
            // The base half size is in logical units and is scaled for DPI below. Only the width
            // of the scaled size is used, for both axes.
            int sizeHalf = 0;
            switch (symbolType)
            {
                case SymbolType.Box:               sizeHalf = 2; break;
                case SymbolType.Cross:             sizeHalf = 2; break;
                case SymbolType.SmallPlus:
                // Point shares the smallest half size with SmallPlus.
                case SymbolType.Point:             sizeHalf = 1; break;
                case SymbolType.Plus:              sizeHalf = 2; break;
                case SymbolType.LargePoint:        sizeHalf = 2; break;
                default: throw new NotImplementedException();
            }
            // If the DPI scaling rounds a small half size down to 0, the symbol collapses to a
            // single point.
            return clientDetails.ToPixelSizesAdjustedForDpi(sizeHalf).Width;
        }
        #endregion GraphicsSymbol
        #region IGraphicsMeasurement

        /// <summary>
        /// Wraps the out-parameter width and height into a GraphicsSize.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Measure(this IGraphicsMeasurement measurement, string message, IGraphicsFont font, out GraphicsSize size)
        {
            measurement.MeasureText(message, font, out var width, out var height);
            size = new GraphicsSize(width, height);
        }

        /// <summary>
        /// The caller allocates sizes, which must match messages in length; it is filled in place
        /// with one size per message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Measure(this IGraphicsMeasurement measurement, string[] messages, IGraphicsFont font, GraphicsSize[] sizes)
        {
            // Checked before dispatch, so both paths get arrays of equal length.
            if (sizes.Length != messages.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(sizes), "sizes and messages count do not match.");
            }

            if (measurement is IBatchGraphics batchGraphics)
            {
                batchGraphics.MeasureText(messages, font, sizes);
            }
            else
            {
                measurement.MeasureText(messages, font, sizes);
            }
        }

        #endregion

        /// <summary>
        /// The product is truncated toward zero, not rounded. For example, 1.5 pixels per dip times
        /// 3 gives 4.
        /// </summary>
        public static int DipToPixels(this IGraphics graphics, int dip)
        {
            return (int)(graphics.ClientDetails.PixelsPerDip * dip);
        }

        /// <summary>
        /// Per-message fallback for batched text. Every array must match messages in length.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void DrawText(this IGraphics graphics, string[] messages, GraphicsPoint[] locations, IGraphicsFont font, AtlasColor[] foregroundColours, bool[] drawBackground, AtlasColor? backgroundColour)
        {
            if (locations.Length != messages.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(locations), "locations and messages count do not match.");
            }

            if (foregroundColours.Length != messages.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(foregroundColours), "foregroundColours and messages count do not match.");
            }

            if (drawBackground != null)
            {
                if (drawBackground.Length != messages.Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(drawBackground), "drawBackground and messages count do not match.");
                }

                // A per-message background flag means nothing without a colour, so this
                // combination is rejected before any drawing starts.
                if (!(backgroundColour is { } _))
                {
                    throw new ArgumentOutOfRangeException(nameof(backgroundColour), "backgroundColour must be supplied in order to use drawBackground.");
                }
            }

            for (var i = 0; i < messages.Length; i++)
            {
                // With no flag array, every message uses backgroundColour, which may be null and
                // so transparent. With flags, a false entry forces a transparent background.
                graphics.DrawText(messages[i], locations[i].X, locations[i].Y, 0, font, foregroundColours[i], drawBackground == null || drawBackground[i] ? backgroundColour : null);
            }
        }

        /// <summary>
        /// Per-message fallback for batched measurement. The length check is repeated so that the
        /// method is safe to call directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void MeasureText(this IGraphicsMeasurement measurement, 
            string[] messages, IGraphicsFont font, 
            GraphicsSize[] sizes)
        {
            if (sizes.Length != messages.Length)
            {
                throw new ArgumentOutOfRangeException("sizes", "sizes and messages count do not match.");
            }

            for (var i = 0; i < messages.Length; i++)
            {
                measurement.Measure(messages[i], font, out sizes[i]);
            }
        }
    }
}
