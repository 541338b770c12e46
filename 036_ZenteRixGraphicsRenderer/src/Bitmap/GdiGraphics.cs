/*
 * Provides a drawing surface backed by one or two 32-bit top-down DIB sections, selected into a
 * single memory device context. Points, one-pixel lines and rectangle fills are written straight
 * into bitmap memory as packed BGRA ints, with alpha blending for translucent colours. Wide or
 * dashed strokes, ellipses, text and images go through GDI+, using pens, brushes and fonts cached
 * per colour or font. Every direct memory access first flushes pending GDI or GDI+ work, which
 * becomes pending once the device context is handed out. In double-buffered mode, drawing targets
 * one bitmap while the other is shown. EndDraw swaps the two under a lock that CopyGraphics and
 * RenderGraphics also take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Bitmap.Interfaces;

using DrawPixelF = System.Drawing.PointF;
using SystemGraphics = System.Drawing.Graphics;
using GdiBrush = System.Drawing.Brush;
using GdiDashStyle = System.Drawing.Drawing2D.DashStyle;
using GdiPen = System.Drawing.Pen;
using GdiPixelFormat = System.Drawing.Imaging.PixelFormat;
using GdiSolidBrush = System.Drawing.SolidBrush;
using GdiFont = System.Drawing.Font;
using GdiFontStyle = System.Drawing.FontStyle;
using GdiCompositingMode = System.Drawing.Drawing2D.CompositingMode;
using GdiSmoothingMode = System.Drawing.Drawing2D.SmoothingMode;
using GdiColor = System.Drawing.Color;
using GdiGraphicsPoint = System.Drawing.Point;
using GdiGraphicsUnit = System.Drawing.GraphicsUnit;
using GdiLineCap = System.Drawing.Drawing2D.LineCap;
using GdiLineJoin = System.Drawing.Drawing2D.LineJoin;
using System.Windows.Media;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap
{
    internal sealed partial class GdiGraphics : DisposableBase, IBitmapGraphics, IGdiGraphics
    {
        /// <summary>
        /// Memory device context, made compatible with the screen because a zero handle is passed,
        /// into which the current drawing bitmap is selected.
        /// </summary>
        private readonly nint cachedHdc;
        private readonly GraphicsOptions graphicsOptions;
        private readonly bool isDoubleBuffered;
        private readonly int maxHeight;
        private readonly int maxWidth;        
        /// <summary>
        /// Bytes per bitmap row, as returned by CreateBitmap: width times 4. For example, a width
        /// of 800 gives 3200.
        /// </summary>
        private readonly int stride;
        /// <summary>
        /// Start of the pixel memory that drawing writes to. SelectBitmap changes it, and
        /// GetBitmapStartAddress returns it only after a flush.
        /// </summary>
        private nint cachedBitmapStartAddress;
        private SystemGraphics cachedGraphics;
        /// <summary>
        /// Handle and start address of the bitmap that copy and render read from. In
        /// single-buffered mode it is the same bitmap as the drawing one; in double-buffered mode
        /// it is the other one.
        /// </summary>
        private nint displayBitmap;
        private nint displayBitmapStartAddress;
        /// <summary>
        /// Set when the device context has been handed out, so that the next direct memory access
        /// waits for GDI first. FlushGraphics clears it.
        /// </summary>
        private bool isFlushRequired;
        /// <summary>
        /// The bitmap that was selected into cachedHdc before the first SelectBitmap. It is put
        /// back at disposal so the DIB sections can be deleted while not selected.
        /// </summary>
        private nint originalBitmapHandle;
        private readonly ClientDetails clientDetails;

        /// <summary>
        /// Index 0 always holds a bitmap. Index 1 is filled only in double-buffered mode.
        /// </summary>
        private readonly nint[] bitmapsHandle = new nint[2];
        private readonly nint[] bitmapsStartAddress = new nint[2];
        /// <summary>
        /// Guards the swap of draw and display bitmaps against concurrent copy or render of the
        /// display bitmap.
        /// </summary>
        private readonly object bufferSwapLock = new object();
        /// <summary>
        /// One helper shared by every dashed DrawLine and DrawPolyline call and re-initialised on
        /// each call, so dashed drawing is not reentrant.
        /// </summary>
        private readonly LineStyleDrawHelper cachedLineStyleDrawHelper = new LineStyleDrawHelper();
        /// <summary>
        /// Owns every cached pen, brush and font, so they are disposed together with this object.
        /// </summary>
        private readonly Disposer disposer = new Disposer();
        private readonly Dictionary<IGraphicsFont, FontDetails> fonts = new Dictionary<IGraphicsFont, FontDetails>();
        /// <summary>
        /// Pens are keyed by colour only; GetPen rewrites width and dash settings on each call.
        /// </summary>
        private readonly Dictionary<AtlasColor, GdiPen> pens = new Dictionary<AtlasColor, GdiPen>();

        /// <summary>
        /// Four bytes per pixel, used to turn an x coordinate into a byte offset.
        /// </summary>
        private readonly int pixelBytes = Marshal.SizeOf<int>();

        private readonly Dictionary<AtlasColor, GdiBrush> solidBrushes = new Dictionary<AtlasColor, GdiBrush>();

        /// <summary>
        /// Called only through Create and CreateDoubleBuffered, which then call Init.
        /// </summary>
        private GdiGraphics(GraphicsOptions graphicsOptions, ClientDetails clientDetails, bool isDoubleBuffered)
        {
            // clientDetails must be assigned first because the ClientDetails property used below
            // reads this field.
            this.clientDetails = clientDetails;
            this.graphicsOptions = graphicsOptions;
            this.isDoubleBuffered = isDoubleBuffered;

            // Inclusive upper bounds used by the clipping in the direct pixel methods.
            this.maxWidth = ClientDetails.MaxPixelWidth;
            this.maxHeight = ClientDetails.MaxPixelHeight;

            this.cachedHdc = NativeMethods.CreateCompatibleDC(nint.Zero);
            // The returned stride is kept from the first bitmap only; the second has the same
            // size, so its stride is discarded.
            this.stride = CreateBitmap(cachedHdc, ClientDetails.PixelWidth, ClientDetails.PixelHeight, out this.bitmapsHandle[0], out this.bitmapsStartAddress[0]);

            if (this.isDoubleBuffered)
            {
                _ = CreateBitmap(cachedHdc, ClientDetails.PixelWidth, ClientDetails.PixelHeight, out this.bitmapsHandle[1], out this.bitmapsStartAddress[1]);
            }

            // Selecting bitmap 0 sets the drawing address and the display bitmap before any draw
            // or copy can run.
            this.SelectBitmap(0);
        }

        /// <summary>
        /// Reading this flushes pending GDI work, so the address is ready for direct access.
        /// </summary>
        nint IGdiGraphics.BitmapStartAddress { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => GetBitmapStartAddress(); }

        int IGdiGraphics.BitmapStride { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => stride; }

        public ClientDetails ClientDetails { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => clientDetails; }

        SystemGraphics IGdiGraphics.Graphics { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => GetGraphics(); }

        /// <summary>
        /// Handing out the DC disposes the cached Graphics and marks a flush as needed before the
        /// next raw memory access.
        /// </summary>
        nint IGdiGraphics.Hdc { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => GetHdc(); }

        /// <summary>
        /// Draws single-pixel solid lines in one colour. Opaque colours try the direct memory path;
        /// any line it does not handle, and every line when the colour is translucent, goes through
        /// DrawLine.
        /// </summary>
        public unsafe void DrawSimpleLines(IReadOnlyList<GraphicsLine> lines, int count, AtlasColor colour)
        {
            // Only the first count entries are drawn, so count may not exceed the list length.
            if(lines.Count < count)
                throw new ArgumentOutOfRangeException(nameof(count), count, $"Expected 0<count<{lines.Count}");

            // Staying null when the colour is translucent forces every line onto DrawLine, because
            // the direct path writes packed values without blending.
            byte* bitmapStartAddress = null;
            int colourValue = 0;

            if(colour.A == 255)
            {
                byte a = colour.A;
                byte r = colour.R;
                byte g = colour.G;
                byte b = colour.B;

                // Packs ARGB into one int whose little-endian bytes are B, G, R, A, matching
                // FillPixel's layout. For example, A 255, R 0x12, G 0x34, B 0x56 gives 0xFF123456.
                colourValue =
                    a << 24 |
                    r << 16 |
                    g << 8 |
                    b;

                // Fetched once, which also flushes pending GDI work before the loop writes memory.
                bitmapStartAddress = (byte*)GetBitmapStartAddress();
            }

            for(int i = 0; i < count; i++)
            {
                GraphicsLine line = lines[i];
                int x1 = line.Start.X;
                int y1 = line.Start.Y;
                int x2 = line.End.X;
                int y2 = line.End.Y;

                // DrawSimpleLine returns false for diagonal lines, right-to-left horizontals and
                // bottom-to-top verticals, which then fall back to DrawLine.
                if(bitmapStartAddress == null || !DrawSimpleLine(bitmapStartAddress, x1, y1, x2, y2, colourValue))
                    DrawLine(x1, y1, x2, y2, LineStyle.Solid, 1, colour);
            }
        }

        /// <summary>
        /// Same as the single-colour overload, but each line carries its own colour, so the opaque
        /// check and packing run per line.
        /// </summary>
        public unsafe void DrawSimpleLines(IReadOnlyList<ColoredEntity<GraphicsLine>> lines, int count)
        {
            if(lines.Count < count)
                throw new ArgumentOutOfRangeException(nameof(count), count, $"Expected 0<count<{lines.Count}");

            // Fetched once before the loop; the fallback DrawLine calls also flush through
            // GetBitmapStartAddress.
            byte* bitmapStartAddress = (byte*)GetBitmapStartAddress();

            for(int i = 0; i < count; i++)
            {
                GraphicsLine line = lines[i].Entity;
                int x1 = line.Start.X;
                int y1 = line.Start.Y;
                int x2 = line.End.X;
                int y2 = line.End.Y;
                AtlasColor colour = lines[i].Color;

                if(colour.A == 255)
                {
                    byte a = colour.A;
                    byte r = colour.R;
                    byte g = colour.G;
                    byte b = colour.B;

                    int colourValue =
                        a << 24 |
                        r << 16 |
                        g << 8 |
                        b;

                    // A handled line skips the fallback. Translucent colours and unhandled shapes
                    // reach DrawLine below.
                    if(DrawSimpleLine(bitmapStartAddress, x1, y1, x2, y2, colourValue))
                        continue;
                }

                DrawLine(x1, y1, x2, y2, LineStyle.Solid, 1, colour);
            }
        }

        /// <summary>
        /// Draws several strings with one font, each at its own location and foreground colour. An
        /// optional background rectangle is drawn behind all strings, or only those flagged in
        /// drawBackground.
        /// </summary>
        public void DrawText(IReadOnlyList<string> messages,
                             IReadOnlyList<GraphicsPoint> locations,
                             IGraphicsFont font,
                             IReadOnlyList<AtlasColor> foregroundColours,
                             IReadOnlyList<bool> drawBackground,
                             AtlasColor? backgroundColour)
        {
            // locations and foregroundColours must match messages one to one.
            if(locations.Count != messages.Count)
                throw new ArgumentOutOfRangeException(nameof(locations), "locations and messages count do not match.");

            if(foregroundColours.Count != messages.Count)
                throw new ArgumentOutOfRangeException(nameof(foregroundColours), "foregroundColours and messages count do not match.");

            // A null drawBackground means every string gets a background whenever backgroundColour
            // is supplied.
            if(drawBackground != null)
            {
                if(drawBackground.Count != messages.Count)
                    throw new ArgumentOutOfRangeException(nameof(drawBackground), "drawBackground and messages count do not match.");

                if(!backgroundColour.HasValue)
                    throw new ArgumentOutOfRangeException(nameof(backgroundColour), "backgroundColour must be supplied in order to use drawBackground.");
            }

            FontDetails fontDetails = GetFont(font);
            SystemGraphics g = GetGraphics();

            // SourceOver lets antialiased glyph edges blend with existing pixels. The finally
            // block puts SourceCopy back even if drawing throws.
            g.CompositingMode = GdiCompositingMode.SourceOver;
            
            try
            {
                // Starts as Transparent with a matching transparent brush, so a first colour of
                // Transparent needs no lookup and any other first colour fetches its brush.
                AtlasColor lastForeground = AtlasColors.Transparent;    // Intentionally transparent
                GdiBrush foreBrush = System.Drawing.Brushes.Transparent;

                GdiBrush bakBrush = null;

                for(int i = 0; i < messages.Count; i++)
                {
                    if(backgroundColour.HasValue)
                    {
                        // Background rectangles take the string's measured size, truncated toward
                        // zero by the int casts.
                        if(drawBackground is null || drawBackground[i])
                        {
                            // The background brush is looked up only once, on the first string
                            // that needs it.
                            bakBrush ??= this.GetSolidBrush(backgroundColour.Value);

                            System.Drawing.SizeF size = g.MeasureString(messages[i], fontDetails.Font);

                            g.FillRectangle(bakBrush, locations[i].X, locations[i].Y, (int)size.Width, (int)size.Height);
                        }
                    }

                    AtlasColor colour = foregroundColours[i];

                    // The brush is fetched only when the colour differs from the previous string's
                    // colour, so runs of one colour reuse it.
                    if(colour != lastForeground)
                    {
                        foreBrush = GetSolidBrush(colour);
                        lastForeground = colour;
                    }

                    g.DrawString(messages[i], fontDetails.Font, foreBrush, locations[i].X, locations[i].Y);
                }
            }
            finally
            {
                g.CompositingMode = GdiCompositingMode.SourceCopy;
            }
        }

        /// <summary>
        /// sizes must already have at least messages.Count slots. Each measured dimension is
        /// rounded up, so 10.2 becomes 11.
        /// </summary>
        public void MeasureText(IReadOnlyList<string> messages, IGraphicsFont font, IList<GraphicsSize> sizes)
        {
            FontDetails fontDetails = this.GetFont(font);
            SystemGraphics g = this.GetGraphics();

            for(int i = 0; i < messages.Count; i++)
            {
                System.Drawing.SizeF size = g.MeasureString(messages[i], fontDetails.Font);

                sizes[i] = new GraphicsSize((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
            }
        }

        /// <summary>
        /// With a null buffer, allocates height times stride bytes and reports the stride. With an
        /// existing buffer, copies exactly buffer.Length bytes from the drawing bitmap and leaves
        /// backBufferStride unchanged.
        /// </summary>
        public void CopyPixels(ref byte[] backBuffer, ref int backBufferStride)
        {
            if(backBuffer == null)
            {
                backBufferStride = this.stride;
                backBuffer = new byte[this.ClientDetails.PixelHeight * backBufferStride];
            }

            // GetBitmapStartAddress flushes GDI first, so the copied bytes include all drawing
            // issued so far.
            Marshal.Copy(this.GetBitmapStartAddress(), backBuffer, 0, backBuffer.Length);
        }

        public void DrawImage(IGraphicsImage image, int x, int y)
        {
            // A null image or a null underlying Image draws nothing.
            if(image?.Image is null)
                return;

            SystemGraphics g = this.GetGraphics();

            // Draws at the image's own size with its top-left corner at x, y.
            g.DrawImageUnscaled(image.Image, x, y);
        }

        /// <summary>
        /// Wide solid polylines become one GDI+ path. Everything else is drawn pixel by pixel
        /// segment by segment, and dashed lines wider than one pixel are finished by DrawDashes.
        /// </summary>
        public void DrawPolyline(IGraphicsPolyline polyline, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            // This test comes before the empty check, so an empty wide solid polyline still
            // reaches DrawSolidPolyline.
            if(lineWidth > 1 && lineStyle == LineStyle.Solid)
            {
                this.DrawSolidPolyline(polyline, lineWidth, colour);
                return;
            }

            IReadOnlyList<GraphicsLine> lines = polyline.Lines();

            if(lines.Count == 0)
                return;

            LineStyleDrawHelper lsDH = null;
            
            // A solid one-pixel polyline leaves lsDH null, and every pixel is then written.
            if(lineStyle != LineStyle.Solid)
            {
                this.cachedLineStyleDrawHelper.Init(lineStyle, lineWidth);
                lsDH = this.cachedLineStyleDrawHelper;
            }

            GraphicsPoint lastEnd = default;
            // The dash phase starts at the style's offset. A full pattern covers Length times
            // lineWidth pixels; for example, Length 8 and width 2 gives 16.
            int pattern = lineStyle.Offset;
            int totalPattern = lineStyle.Length * lineWidth;
            // The first segment's start x is the reference for measuring travel when the pattern
            // restarts.
            int firstX = lines[0].Start.X;

            for(int i = 0; i < lines.Count; i++)
            {
                GraphicsLine line = lines[i];
                int x1 = line.Start.X;
                int y1 = line.Start.Y;
                int x2 = line.End.X;
                int y2 = line.End.Y;

                if(i > 0 && lsDH != null)
                {
                    // Segments that join end to start keep the helper's running phase. Only a jump
                    // resets it.
                    if(!lastEnd.Equals(line.Start))   // A discontinuity, restart the line pattern
                    {
                        // Calculate horizontal pixel travelled, make sure we aren't stuck in the middle of a dash
                        int xTravelled = (line.Start.X - firstX);
                        // Example: offset 2, pattern 8, width 1, first x 10 and a new segment
                        // starting at x 25 gives (2 + 15) % 8 = 1.
                        lsDH.Reset((pattern + xTravelled) % totalPattern);
                    }
                }

                lastEnd = line.End;

                // Vertical takes priority, so a zero-length segment is drawn as a vertical line of
                // one pixel.
                if(x1 == x2)
                    this.DrawVerticalLine(x1, y1, y2, colour, lsDH);
                else if(y1 == y2)
                    this.DrawHorizontalLine(x1, x2, y1, colour, lsDH);
                else
                    this.DrawDiagonalLine(x1, y1, x2, y2, colour, lsDH);
            }

            // For wide dashed lines the pixel pass runs with a one-pixel stroke, and the helper's
            // dash lines are then stroked at full width.
            if(lsDH is not null && lineWidth > 1)
                this.DrawDashes(lsDH, lineWidth, colour);
        }

        /// <summary>
        /// Copies the display image into another surface. Same-size GdiGraphics targets get a raw
        /// memory copy; any other target gets a BitBlt onto its device context covering the
        /// target's whole size.
        /// </summary>
        void IGdiGraphics.CopyGraphics(IGdiGraphics targetGraphics)
        {
            // Reading targetGraphics.Hdc disposes the target's cached Graphics and marks it for
            // flushing before the blit.
            if(targetGraphics is not GdiGraphics translatedTarget ||
               this.ClientDetails.PixelWidth != targetGraphics.ClientDetails.PixelWidth ||
               this.ClientDetails.PixelHeight != targetGraphics.ClientDetails.PixelHeight)
            {
                ((IGdiGraphics)this).RenderGraphics(targetGraphics.Hdc, new GraphicsRectangle(0, 0, targetGraphics.ClientDetails.PixelWidth, targetGraphics.ClientDetails.PixelHeight));
                return;
            }

            // Double-buffered display memory is not being drawn into, so only the swap lock is
            // needed to keep it from changing mid-copy.
            if(this.isDoubleBuffered)
            {
                lock(this.bufferSwapLock)
                {
                    translatedTarget.CopyGraphicsFrom(this.displayBitmapStartAddress);
                }
            }
            else
            {
                // Single-buffered display memory is the drawing bitmap, so pending GDI work must
                // be flushed before its bytes are read.
                this.FlushGraphics();
                translatedTarget.CopyGraphicsFrom(this.displayBitmapStartAddress);
            }
        }

        /// <summary>
        /// Blits the clip rectangle of the display bitmap to the same rectangle on targetHdc.
        /// </summary>
        void IGdiGraphics.RenderGraphics(nint targetHdc, GraphicsRectangle clipRectangle)
        {
            if(this.isDoubleBuffered)
            {
                lock(this.bufferSwapLock)
                {
                    // The display bitmap is not selected into cachedHdc in double-buffered mode,
                    // so a temporary DC is made to hold it during the blit.
                    nint tempHdc = NativeMethods.CreateCompatibleDC(targetHdc);
                    nint old = NativeMethods.SelectObject(tempHdc, this.displayBitmap);

                    _ = NativeMethods.BitBlt(targetHdc, clipRectangle.Left, clipRectangle.Top, clipRectangle.Width, clipRectangle.Height, tempHdc, clipRectangle.Left, clipRectangle.Top, NativeMethods.TernaryRasterOperations.SRCCOPY);

                    // The temporary DC's original object is put back before the DC is deleted.
                    _ = NativeMethods.SelectObject(tempHdc, old);
                    _ = NativeMethods.DeleteDC(tempHdc);
                }
            }
            else
            {
                // Single-buffered, the drawing bitmap is the display one and is already selected
                // into cachedHdc. GetHdc first disposes the cached Graphics so GDI+ output is in
                // the bitmap.
                nint hdc = GetHdc();
                _ = NativeMethods.BitBlt(targetHdc, clipRectangle.Left, clipRectangle.Top, clipRectangle.Width, clipRectangle.Height, hdc, clipRectangle.Left, clipRectangle.Top, NativeMethods.TernaryRasterOperations.SRCCOPY);
            }
        }

        /// <summary>
        /// Fills the whole surface through GDI+, which uses the current compositing mode.
        /// </summary>
        public void Clear(AtlasColor colour) => this.GetGraphics().Clear(colour.ToDrawingColor());

        /// <summary>
        /// Draws an ellipse outline inside the box spanned by two corners given in any order.
        /// Example: (10,40) and (30,20) give x 10, y 20, width 20, height 20.
        /// </summary>
        public void DrawEllipse(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            int x;
            int width;

            if(x1 < x2)
            {
                x = x1;
                width = x2 - x1;
            }
            else
            {
                x = x2;
                width = x1 - x2;
            }

            int y;
            int height;

            if(y1 < y2)
            {
                y = y1;
                height = y2 - y1;
            }
            else
            {
                y = y2;
                height = y1 - y2;
            }

            // The pen is the cached one for this colour, with width and dash settings rewritten
            // for this call.
            GdiPen pen = GetPen(lineStyle, lineWidth, colour);

            this.GetGraphics().DrawEllipse(pen, x, y, width, height);
        }

        /// <summary>
        /// Wide solid lines go to GDI+. Other lines are drawn by the direct pixel methods, and wide
        /// dashed lines are stroked afterwards by DrawDashes.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawLine(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            if(lineWidth > 1 && lineStyle == LineStyle.Solid)
            {
                this.DrawSolidLine(x1, y1, x2, y2, lineWidth, colour);
                return;
            }

            LineStyleDrawHelper lsDH = null;

            // Dashed styles re-initialise the shared helper, so pattern phase never carries over
            // between DrawLine calls.
            if(lineStyle != LineStyle.Solid)
            {
                this.cachedLineStyleDrawHelper.Init(lineStyle, lineWidth);
                lsDH = this.cachedLineStyleDrawHelper;
            }

            // Vertical is tested first, so a single point (x1 == x2, y1 == y2) is drawn as a
            // one-pixel vertical line.
            if(x1 == x2)
                this.DrawVerticalLine(x1, y1, y2, colour, lsDH);
            else if(y1 == y2)
                this.DrawHorizontalLine(x1, x2, y1, colour, lsDH);
            else
                this.DrawDiagonalLine(x1, y1, x2, y2, colour, lsDH);
            
            if(lsDH is not null && lineWidth > 1)
                this.DrawDashes(lsDH, lineWidth, colour);
        }

        /// <summary>
        /// Writes one pixel, blending when translucent. Coordinates outside 0 to maxWidth or 0 to
        /// maxHeight, inclusive, are ignored.
        /// </summary>
        public unsafe void DrawPoint(int x, int y, AtlasColor colour)
        {
            if(x < 0 || x > this.maxWidth)
            {
                return;
            }

            if(y < 0 || y > this.maxHeight)
            {
                return;
            }

            // Byte offset is y * stride + x * 4. For x 3, y 2 and stride 3200 that is 6412.
            byte* address = (byte*)GetBitmapStartAddress() + y * stride + x * pixelBytes;

            this.FillPixel(address, colour.A, colour.R, colour.G, colour.B);
        }

        /// <summary>
        /// Draws the outline as four DrawLine calls, so each side uses the same solid, dashed or
        /// wide handling. Each corner pixel is covered by two sides.
        /// </summary>
        public void DrawRectangle(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            // Top Left to Bottom Left
            this.DrawLine(x1, y1, x1, y2, lineStyle, lineWidth, colour);

            // Bottom Left to Bottom Right
            this.DrawLine(x1, y2, x2, y2, lineStyle, lineWidth, colour);

            // Bottom Right to Top Right
            this.DrawLine(x2, y2, x2, y1, lineStyle, lineWidth, colour);

            // Top Right to Top Left
            this.DrawLine(x2, y1, x1, y1, lineStyle, lineWidth, colour);
        }

        /// <summary>
        /// Draws one string rotated by rotationAngle degrees about its anchor (x, y), optionally
        /// over a background rectangle.
        /// </summary>
        public void DrawText(string message, int x, int y, double rotationAngle, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour)
        {
            FontDetails fontDetails = GetFont(font);
            SystemGraphics g = GetGraphics();

            try
            {
                g.CompositingMode = GdiCompositingMode.SourceOver;

                // Translating before rotating makes (x, y) the pivot, so the background and the
                // text are both placed at the local origin.
                g.TranslateTransform(x, y);
                g.RotateTransform((float)rotationAngle);

                if(backgroundColour.HasValue)
                {
                    GdiBrush bakBrush = GetSolidBrush(backgroundColour.Value);

                    System.Drawing.SizeF size = g.MeasureString(message, fontDetails.Font);

                    // The background is drawn in the rotated frame, so it turns with the text.
                    g.FillRectangle(bakBrush, 0, 0, (int)size.Width, (int)size.Height);
                }

                GdiBrush foreBrush = GetSolidBrush(foregroundColour);

                g.DrawString(message, fontDetails.Font, foreBrush, 0, 0);
            }
            finally
            {
                // Compositing and transform are both reset even on exceptions, so later GDI+
                // drawing is not rotated or blended.
                g.CompositingMode = GdiCompositingMode.SourceCopy;

                g.ResetTransform();
            }
        }

        /// <summary>
        /// Fills an ellipse through GDI+, with the two corners normalised the same way as in
        /// DrawEllipse.
        /// </summary>
        public void FillEllipse(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
            int x;
            int width;

            if(x1 < x2)
            {
                x = x1;
                width = x2 - x1;
            }
            else
            {
                x = x2;
                width = x1 - x2;
            }

            int y;
            int height;

            if(y1 < y2)
            {
                y = y1;
                height = y2 - y1;
            }
            else
            {
                y = y2;
                height = y1 - y2;
            }

            GdiBrush brush = GetSolidBrush(colour);

            this.GetGraphics().FillEllipse(brush, x, y, width, height);
        }

        /// <summary>
        /// Fills a rectangle directly in bitmap memory. Both corners are inclusive, so (0,0) to
        /// (9,9) fills 10 by 10 pixels. Opaque colours overwrite pixels; translucent ones blend
        /// with what is there.
        /// </summary>
        public unsafe void FillRectangle(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
            int x;
            int x22;

            if(x1 < x2)
            {
                x = x1;
                x22 = x2;
            }
            else
            {
                x = x2;
                x22 = x1;
            }

            // The rectangle is dropped if it lies wholly outside the horizontal range, and clamped
            // to it otherwise.
            if(x22 < 0 || x > this.maxWidth)
                return;

            if(x < 0)
                x = 0;

            if(x22 > this.maxWidth)
                x22 = this.maxWidth;

            int y;
            int y22;

            if(y1 < y2)
            {
                y = y1;
                y22 = y2;
            }
            else
            {
                y = y2;
                y22 = y1;
            }

            if(y22 < 0 || y > this.maxHeight)
                return;

            if(y < 0)
                y = 0;

            if(y22 > this.maxHeight)
                y22 = this.maxHeight;

            // The colour is split once, and packed only when opaque, since only the opaque branch
            // writes a whole int.
            byte a = colour.A;
            byte r = colour.R;
            byte g = colour.G;
            byte b = colour.B;
            int solidColourValue = 0;

            if(a == 255)
            {
                solidColourValue =
                    a << 24 |
                    r << 16 |
                    g << 8 |
                    b;
            }

            // Starts at the first clipped row. Each row pointer then moves by stride so row
            // padding is skipped.
            byte* address = (byte*)GetBitmapStartAddress() + y * stride;

            // Inclusive bounds on both loops match the inclusive corner convention.
            for(int j = y; j <= y22; j++)
            {
                int* pixel = (int*)address + x;

                for(int i = x; i <= x22; i++)
                {
                    // The alpha test is repeated per pixel; translucent pixels are blended by
                    // FillPixel.
                    if(a == 255)
                        *pixel = solidColourValue;
                    else
                        this.FillPixel((byte*)pixel, a, r, g, b);

                    pixel++;
                }

                address = address + stride;
            }
        }

        /// <summary>
        /// No setup is needed before drawing; surfaces are ready after construction.
        /// </summary>
        public void BeginDraw()
        {
        }

        /// <summary>
        /// Ends a frame: clears FirstDraw and, when double-buffered, makes the finished bitmap the
        /// display one.
        /// </summary>
        public void EndDraw()
        {
            this.FirstDraw = false;

            if(isDoubleBuffered)
            {
                // SwapBitmap flushes pending drawing before the finished bitmap becomes visible to
                // copies and renders.
                this.SwapBitmap();
            }
        }

        /// <summary>
        /// Measures with the cached font and rounds each dimension up to whole pixels.
        /// </summary>
        public void MeasureText(string message, IGraphicsFont font, out int width, out int height)
        {
            FontDetails fontDetails = GetFont(font);

            System.Drawing.SizeF size = GetGraphics().MeasureString(message, fontDetails.Font);

            width = (int)Math.Ceiling(size.Width);
            height = (int)Math.Ceiling(size.Height);
        }

        /// <summary>
        /// True until the first EndDraw.
        /// </summary>
        public bool FirstDraw { get; private set; } = true;

        /// <summary>
        /// Like FillRectangle, except that translucent colours are laid over opaque black instead
        /// of the existing pixels, so the result does not depend on what was there before.
        /// </summary>
        public unsafe void Clear(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
            int x;
            int x22;

            if(x1 < x2)
            {
                x = x1;
                x22 = x2;
            }
            else
            {
                x = x2;
                x22 = x1;
            }

            if(x22 < 0 || x > this.maxWidth)
                return;

            if(x < 0)
                x = 0;

            if(x22 > this.maxWidth)
                x22 = this.maxWidth;

            int y;
            int y22;

            if(y1 < y2)
            {
                y = y1;
                y22 = y2;
            }
            else
            {
                y = y2;
                y22 = y1;
            }

            if(y22 < 0 || y > this.maxHeight)
                return;

            if(y < 0)
                y = 0;

            if(y22 > this.maxHeight)
                y22 = this.maxHeight;

            byte a = colour.A;
            byte r = colour.R;
            byte g = colour.G;
            byte b = colour.B;
            int solidColourValue = 0;

            if(a == 255)
            {
                solidColourValue =
                    a << 24 |
                    r << 16 |
                    g << 8 |
                    b;
            }

            byte* address = (byte*)GetBitmapStartAddress() + y * stride;

            for(int j = y; j <= y22; j++)
            {
                int* pixel = (int*)address + x;

                for(int i = x; i <= x22; i++)
                {
                    // For a translucent colour the pixel is first set to opaque black, and
                    // FillPixel then gives colour times a/255. Example: a 128, R 200 gives 200 *
                    // 0.502 = 100.4, stored as 100, with alpha byte 128.
                    if(a == 255)
                        *pixel = solidColourValue;
                    else
                    {
                        *pixel = unchecked((int)0xFF000000);
                        this.FillPixel((byte*)pixel, a, r, g, b);
                    }

                    pixel++;
                }

                address = address + stride;
            }
        }

        /// <summary>
        /// Shifts every row sideways by dx pixels within the drawing bitmap. Each row moves (width
        /// - |dx|) * 4 bytes, and the remaining |dx| pixels of the row are not written here.
        /// </summary>
        public unsafe void ScrollX(int dx)
        {
            int leftOffset;
            int rightOffset;
            int count;

            // Example: width 100 and dx -3 give offsets 0 and 12 with a count of 388 bytes (97
            // pixels).
            if (dx < 0)
            {
                leftOffset = 0;
                rightOffset = -dx * pixelBytes;
                count = (ClientDetails.PixelWidth + dx) * pixelBytes;
            }
            else
            {
                // Example: width 100 and dx 3 give offsets 12 and 0 with a count of 388 bytes. The
                // pointer order is reversed from the negative case.
                leftOffset = dx * pixelBytes;
                rightOffset = 0;
                count = (ClientDetails.PixelWidth - dx) * pixelBytes;
            }

            // Fetching the address flushes pending GDI work before rows are moved.
            byte* pBits = (byte*)GetBitmapStartAddress();
            for (int i = 0; i < ClientDetails.PixelHeight; i++)
            {
                byte* left = pBits + leftOffset;
                byte* right = pBits + rightOffset;

                // The two pointers are passed in the same order as CopyGraphicsFrom passes target
                // and then source.
                NativeMethods.MemoryCopy(left, right, count);

                // we have to update to the next row
                pBits += stride;
            }
        }

        /// <summary>
        /// Builds a single-buffered surface in which drawing and display share bitmap 0.
        /// </summary>
        public static IBitmapGraphics Create(GraphicsOptions graphicsOptions, ClientDetails clientDetails)
        {
            GdiGraphics graphics = new GdiGraphics(graphicsOptions, clientDetails, false);

            graphics.Init();

            return graphics;
        }

        /// <summary>
        /// Builds a surface with two bitmaps. Drawing targets one while the other is shown, and
        /// they trade places on each EndDraw.
        /// </summary>
        public static IBitmapGraphics CreateDoubleBuffered(GraphicsOptions graphicsOptions, ClientDetails clientDetails)
        {
            GdiGraphics graphics = new GdiGraphics(graphicsOptions, clientDetails, true);

            graphics.Init();

            return graphics;
        }

        /// <summary>
        /// GDI+ measures dash offsets in multiples of pen width, so offsets are divided by width.
        /// Offset 6 at width 3 gives 2.0; at width 1 the offset is unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static float CalculateDashOffset(int lineStyleOffset, int width) => width > 1 ? (float)lineStyleOffset / width : lineStyleOffset;

        /// <summary>
        /// Overwrites this surface's drawing bitmap with height * stride bytes from another
        /// surface. Callers use it only when both surfaces share a size.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private unsafe void CopyGraphicsFrom(nint sourceBitmapAddress)
        {
            int size = ClientDetails.PixelHeight * stride;

            // Fetching the address flushes this surface's pending GDI work, so the copy is not
            // overwritten by it afterwards.
            NativeMethods.MemoryCopy(GetBitmapStartAddress().ToPointer(), sourceBitmapAddress.ToPointer(), size);
        }

        /// <summary>
        /// Creates a 32-bit DIB section and returns its row stride. Handle and pixel address come
        /// back through the out parameters.
        /// </summary>
        private static int CreateBitmap(nint hdc, int width, int height, out nint handle, out nint address)
        {
            NativeMethods.BitmapInfo bitmapInfo = new NativeMethods.BitmapInfo();

            bitmapInfo.Init();

            bitmapInfo.biWidth = width;
            // A negative height makes the DIB top-down, so row 0 is at the start address and y *
            // stride gives a row's offset.
            bitmapInfo.biHeight = -height;
            bitmapInfo.biBitCount = (ushort)System.Drawing.Image.GetPixelFormatSize(GdiPixelFormat.Format32bppArgb);
            bitmapInfo.biPlanes = 1;
            bitmapInfo.biCompression = NativeMethods.BitmapCompressionMode.BI_RGB;

            handle = NativeMethods.CreateDIBSection(hdc, ref bitmapInfo, 0, out address, nint.Zero, 0);

            // Stride is width * 32 bits / 8. At 32 bits every row is already DWORD aligned, so no
            // padding is added.
            return bitmapInfo.biWidth * bitmapInfo.biBitCount >> 3;
        }

        /// <summary>
        /// Disposing the GDI+ Graphics flushes its drawing into the bitmap before the HDC or raw
        /// memory is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void DisposeGraphics()
        {
            if(this.cachedGraphics is null)
                return;

            this.cachedGraphics.Flush();
            this.cachedGraphics.Dispose();
            // Cleared so FlushGraphics sees no Graphics afterwards and calls GdiFlush instead.
            this.cachedGraphics = null;
        }

        /// <summary>
        /// Strokes each dash line that the line-style helper gathered, at full width with round
        /// caps. Does nothing when there are none.
        /// </summary>
        private void DrawDashes(LineStyleDrawHelper lineStyleDrawer, int lineWidth, AtlasColor colour)
        {
            IReadOnlyList<GraphicsLine> dashes = lineStyleDrawer.Dashes.Lines();

            if(dashes.Count == 0)
                return;

            // GetPen sets flat caps for a solid style. They are switched to round here, and the
            // next GetPen call resets them.
            GdiPen linePen = GetPen(LineStyle.Solid, lineWidth, colour);
            linePen.StartCap = GdiLineCap.Round;
            linePen.EndCap = GdiLineCap.Round;

            SystemGraphics graphics = GetGraphics();

            foreach(GraphicsLine dash in dashes)
            {
                graphics.DrawLine(linePen, dash.Start.X, dash.Start.Y, dash.End.X, dash.End.Y);
            }
        }

        /// <summary>
        /// Steps a line one pixel at a time along its longer axis, using an integer error term to
        /// decide when to also step along the shorter axis. Each pixel is clipped to the bounds on
        /// its own, so lines partly off the surface still draw their visible part.
        /// </summary>
        private unsafe void DrawDiagonalLine(int x1, int y1, int x2, int y2, AtlasColor colour, LineStyleDrawHelper lineStyleDrawer)
        {
            int dx = x2 - x1;
            int dy = y2 - y1;
            int dxabs = 0;
            int xsign = 0;

            if(dx < 0)
            {
                dxabs = -dx;
                xsign = -1;
            }
            else if(dx > 0)
            {
                dxabs = dx;
                xsign = 1;
            }

            int dyabs = 0;
            int ysign = 0;

            if(dy < 0)
            {
                dyabs = -dy;
                ysign = -1;
            }
            else if(dy > 0)
            {
                dyabs = dy;
                ysign = 1;
            }

            int x;
            int y;
            int ax;
            int ay;

            // x and y hold the straight step along the major axis; ax and ay hold the diagonal
            // step used when the error term goes negative.
            if(dxabs > dyabs)
            {
                x = xsign;
                ax = xsign;

                y = 0;
                ay = ysign;

                // In x-major mode dxabs and dyabs stay the major and minor lengths.
                dxabs = dx < 0 ? -dx : dx;
                dyabs = dy < 0 ? -dy : dy;
            }
            else
            {
                x = 0;
                ax = xsign;

                y = ysign;
                ay = ysign;

                // In y-major mode the lengths are swapped, so dxabs always means the major length
                // and dyabs the minor.
                dxabs = dy < 0 ? -dy : dy;
                dyabs = dx < 0 ? -dx : dx;
            }

            int w = maxWidth;
            int h = maxHeight;

            int px = x1;
            int py = y1;
            // The error term starts at half the major length, which centres where the minor steps
            // fall. Example (0,0) to (5,2): m 2 gives pixels (0,0),(1,0),(2,1),(3,1),(4,2),(5,2).
            int m = dxabs >> 1;

            byte a = colour.A;
            byte r = colour.R;
            byte g = colour.G;
            byte b = colour.B;
            int solidColourValue = 0;

            if(a == 255)
            {
                solidColourValue =
                    a << 24 |
                    r << 16 |
                    g << 8 |
                    b;
            }

            nint address = GetBitmapStartAddress();

            // The start pixel is drawn before the loop, so a line covers its major length plus one
            // pixels.
            if(py <= h &&
               py >= 0 &&
               px <= w &&
               px >= 0)
            {
                if(lineStyleDrawer == null || lineStyleDrawer.IsPixelVisible(px, py))
                {
                    int* pixel = (int*)((byte*)address + py * stride) + px;

                    if(a == 255)
                        *pixel = solidColourValue;
                    else
                        this.FillPixel((byte*)pixel, a, r, g, b);
                }
            }

            // One iteration per major step; the last one reaches (x2, y2).
            for(int i = 0; i < dxabs; i++)
            {
                m -= dyabs;

                // When subtracting the minor length takes the error below zero, the major length
                // is added back and the step is diagonal.
                if(m < 0)
                {
                    m += dxabs;
                    px += ax;
                    py += ay;
                }
                else
                {
                    px += x;
                    py += y;
                }

                if(py <= h &&
                   py >= 0 &&
                   px <= w &&
                   px >= 0)
                {
                    if(lineStyleDrawer == null || lineStyleDrawer.IsPixelVisible(px, py))
                    {
                        int* pixel = (int*)((byte*)address + py * stride) + px;

                        if(a == 255)
                            *pixel = solidColourValue;
                        else
                            this.FillPixel((byte*)pixel, a, r, g, b);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a horizontal run between x1 and x2 inclusive, in either direction, keeping the
        /// original direction so dash patterns advance the same way the line runs.
        /// </summary>
        private unsafe void DrawHorizontalLine(int x1, int x2, int y, AtlasColor colour, LineStyleDrawHelper lineStyleDrawer)
        {
            // A row outside 0 to maxHeight draws nothing.
            if(y < 0 || y > this.maxHeight)
                return;

            int xS = x1;
            int xF = x2;

            bool isLtr;
            int count;

            // Only the end that can go out of range for this direction is clamped. A run wholly
            // off one side gives a negative count and draws nothing; for example x1 -7, x2 -2
            // gives count -2.
            if(x1 < x2)
            {
                if(xS < 0)
                    xS = 0;
                if(xF > this.maxWidth)
                    xF = this.maxWidth;
                isLtr = true;
                // count is the number of pixels minus one, because the loop bound is inclusive. x1
                // -5, x2 10 gives xS 0 and count 10, drawing 11 pixels.
                count = xF - xS;
            }
            else
            {
                if(xF < 0)
                    xF = 0;
                if(xS > this.maxWidth)
                    xS = this.maxWidth;
                isLtr = false;
                count = xS - xF;
            }

            byte a = colour.A;
            byte r = colour.R;
            byte g = colour.G;
            byte b = colour.B;
            int solidColourValue = 0;

            if(a == 255)
            {
                solidColourValue =
                    a << 24 |
                    r << 16 |
                    g << 8 |
                    b;
            }

            // The pointer starts at the clamped start column and moves with xS, so the helper is
            // asked about the actual pixel drawn.
            int* pixel = (int*)((byte*)GetBitmapStartAddress() + y * stride) + xS;

            for(int i = 0; i <= count; i++)
            {
                if(lineStyleDrawer == null || lineStyleDrawer.IsPixelVisible(xS, y))
                {
                    if(a == 255)
                        *pixel = solidColourValue;
                    else
                        this.FillPixel((byte*)pixel, a, r, g, b);
                }

                // Right-to-left runs walk both the coordinate and the pointer backwards.
                if(isLtr)
                {
                    ++xS;
                    ++pixel;
                }
                else
                {
                    --xS;
                    --pixel;
                }
            }
        }

        /// <summary>
        /// Fast opaque writes for top-down vertical and left-to-right horizontal lines. Returns
        /// true when the shape is handled, even if clipping drew nothing, and false so the caller
        /// uses the general path.
        /// </summary>
        private unsafe bool DrawSimpleLine(byte* bitmapStartAddress, int x1, int y1, int x2, int y2, int colourValue)
        {
            // Only y1 < y2 qualifies here. Equal points fall through to the horizontal case, which
            // writes one pixel.
            if(x1 == x2 && y1 < y2)
            {
                if(x1 >= 0 && x1 <= this.maxWidth)
                {
                    // The start row is clamped to 0 and the end row to maxHeight. If y2 is
                    // negative the end pointer lies before the start and the loop writes nothing.
                    byte* pixel1 = bitmapStartAddress + (y1 < 0 ? 0 : y1) * stride;
                    // The row pointers step by stride, and the int index x1 picks the column
                    // within each row.
                    byte* pixel2 = bitmapStartAddress + (y2 >= this.maxHeight ? this.maxHeight : y2) * stride;

                    while(pixel1 <= pixel2)
                    {
                        ((int*)pixel1)[x1] = colourValue;

                        pixel1 += stride;
                    }
                }

                return true;
            }

            // Both ends are inclusive, and x1 == x2 writes a single pixel.
            if(y1 == y2 && x1 <= x2)
            {
                if(y1 >= 0 && y1 <= this.maxHeight)
                {
                    int* row = (int*)(bitmapStartAddress + this.stride * y1);
                    // A negative x1 starts at the row's first pixel; x2 is capped at maxWidth.
                    int* pixel1 = x1 < 0 ? row : row + x1;
                    int* pixel2 = row + (x2 >= this.maxWidth ? this.maxWidth : x2);

                    while(pixel1 <= pixel2)
                    {
                        *pixel1++ = colourValue;
                    }
                }

                return true;
            }

            // Diagonals, bottom-to-top verticals and right-to-left horizontals are left to the
            // caller.
            return false;
        }

        /// <summary>
        /// Strokes one wide solid line through GDI+ with the colour's cached pen, using flat caps
        /// and a miter join.
        /// </summary>
        private void DrawSolidLine(int x1, int y1, int x2, int y2, int lineWidth, AtlasColor colour)
        {
            GdiPen linePen = GetPen(LineStyle.Solid, lineWidth, colour);

            SystemGraphics g = GetGraphics();

            g.DrawLine(linePen, x1, y1, x2, y2);
        }

        /// <summary>
        /// Builds one GDI+ path so connected segments join with the pen's miter join instead of
        /// overlapping as separate lines.
        /// </summary>
        private void DrawSolidPolyline(IGraphicsPolyline polyline, int lineWidth, AtlasColor colour)
        {
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            GraphicsPoint lastEnd = new GraphicsPoint();
            IReadOnlyList<GraphicsLine> lines = polyline.Lines();

            for(int i = 0; i < lines.Count; i++)
            {
                GraphicsLine line = lines[i];

                // A gap between segments starts a new figure so no connecting line is drawn across
                // it.
                if(i > 0 && !lastEnd.Equals(line.Start))   // A discontinuity
                {
                    gp.StartFigure();   // Don't draw a line from the previous point to this one
                }

                lastEnd = line.End;

                // Segments that join end to start are added to the same figure.
                gp.AddLine(line.Start.X, line.Start.Y, line.End.X, line.End.Y);
            }

            GdiPen linePen = GetPen(LineStyle.Solid, lineWidth, colour);

            SystemGraphics g = GetGraphics();

            g.DrawPath(linePen, gp);
        }

        /// <summary>
        /// Vertical counterpart of DrawHorizontalLine: clips x, clamps the end that can go out of
        /// range for the direction, and walks rows up or down so dash phase follows the line's
        /// direction.
        /// </summary>
        private unsafe void DrawVerticalLine(int x, int y1, int y2, AtlasColor colour, LineStyleDrawHelper lineStyleDrawer)
        {
            if(x < 0 || x > this.maxWidth)
                return;

            int yS = y1;
            int yF = y2;

            bool isTtb;
            int count;

            // As in the horizontal case, a run wholly above or below the bounds gives a negative
            // count and draws nothing.
            if(y1 < y2)
            {
                if(yS < 0)
                    yS = 0;
                if(yF > this.maxHeight)
                    yF = this.maxHeight;
                isTtb = true;
                count = yF - yS;
            }
            else
            {
                if(yF < 0)
                    yF = 0;
                if(yS > this.maxHeight)
                    yS = this.maxHeight;
                isTtb = false;
                count = yS - yF;
            }

            byte a = colour.A;
            byte r = colour.R;
            byte g = colour.G;
            byte b = colour.B;
            int solidColourValue = 0;

            if(a == 255)
            {
                solidColourValue =
                    a << 24 |
                    r << 16 |
                    g << 8 |
                    b;
            }

            byte* address = (byte*)GetBitmapStartAddress() + yS * stride;

            // count + 1 rows are visited, covering both endpoints.
            for(int i = 0; i <= count; i++)
            {
                if(lineStyleDrawer == null || lineStyleDrawer.IsPixelVisible(x, yS))
                {
                    int* pixel = (int*)address + x;

                    if(a == 255)
                        *pixel = solidColourValue;
                    else
                        this.FillPixel((byte*)pixel, a, r, g, b);
                }

                if(isTtb)
                {
                    yS++;
                    address += stride;
                }
                else
                {
                    yS--;
                    address -= stride;
                }
            }
        }

        /// <summary>
        /// Writes one BGRA pixel. Translucent colours are blended per channel as new * a/255 + old
        /// * (1 - a/255), and the stored alpha is the new alpha, whatever the old alpha was.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private unsafe void FillPixel(byte* pixel, byte a, byte r, byte g, byte b)
        {
            if(a != 255)
            {
                // The byte order B, G, R matches the packed int layout on little-endian memory.
                byte existingB = *(pixel + 0);
                byte existingG = *(pixel + 1);
                byte existingR = *(pixel + 2);

                // Example: a 64 gives weight 0.251. R 255 over an existing 0 gives 64.0, stored as
                // 64. Fractions are dropped by the byte casts.
                double weight = (double)a / 255;
                double invweight = 1 - weight;

                double resultR = r * weight + existingR * invweight;
                double resultG = g * weight + existingG * invweight;
                double resultB = b * weight + existingB * invweight;

                *(pixel + 0) = (byte)resultB;
                *(pixel + 1) = (byte)resultG;
                *(pixel + 2) = (byte)resultR;
                *(pixel + 3) = a;
            }
            else
            {
                *(pixel + 0) = b;
                *(pixel + 1) = g;
                *(pixel + 2) = r;
                *(pixel + 3) = a;
            }
        }

        /// <summary>
        /// Makes pending GDI and GDI+ output visible in bitmap memory. It does anything only after
        /// the HDC has been handed out.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void FlushGraphics()
        {
            if(!this.isFlushRequired)
                return;

            // Disposing a cached Graphics flushes GDI+ work. Without one, GdiFlush completes
            // batched GDI calls before the DIB memory is touched directly.
            if(this.cachedGraphics is not null)
                this.DisposeGraphics();
            else
                NativeMethods.GdiFlush();

            this.isFlushRequired = false;
        }

        /// <summary>
        /// Every direct pixel write reaches memory through this method, so it is where pending GDI
        /// work is flushed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private nint GetBitmapStartAddress()
        {
            this.FlushGraphics();

            return this.cachedBitmapStartAddress;
        }

        /// <summary>
        /// Returns the cached GDI+ font for a font object, creating it on first use and handing it
        /// to the disposer.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private FontDetails GetFont(IGraphicsFont font)
        {
            if(!this.fonts.TryGetValue(font, out FontDetails fontDetails))
            {
                fontDetails = new FontDetails(this.ClientDetails, font);
                this.fonts.Add(font, fontDetails);
                _ = this.disposer.Add(fontDetails);
            }

            return fontDetails;
        }

        /// <summary>
        /// Hands out the memory DC for raw GDI use. The cached Graphics is disposed first so its
        /// output is flushed into the bitmap, and a GDI flush is requested before the next memory
        /// access.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private nint GetHdc()
        {
            this.DisposeGraphics();
            this.isFlushRequired = true;

            return this.cachedHdc;
        }

        /// <summary>
        /// Returns the single cached pen for a colour after setting its width, dash style, caps,
        /// join and offset for this call. A pen from an earlier call changes when GetPen runs again
        /// for the same colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private GdiPen GetPen(LineStyle lineStyle, int width, AtlasColor colour)
        {
            if(!this.pens.TryGetValue(colour, out GdiPen pen))
            {
                pen = new GdiPen(colour.ToDrawingColor());
                pens.Add(colour, pen);
                _ = disposer.Add(pen);
            }

            // Settings are applied on every call because each colour has only one pen.
            pen.Width = width;
            pen.DashStyle = ToDashStyle(lineStyle);

            if(pen.DashStyle == System.Drawing.Drawing2D.DashStyle.Solid)
            {
                // Solid strokes use miter joins, flat caps and no dash offset.
                pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
                pen.StartCap = GdiLineCap.Flat;
                pen.EndCap = GdiLineCap.Flat;
                pen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
                pen.DashOffset = 0;
            }
            else
            {
                // Dashed strokes round their joins, caps and dash ends.
                pen.LineJoin = GdiLineJoin.Round;
                pen.StartCap = GdiLineCap.Round;
                pen.EndCap = GdiLineCap.Round;
                pen.DashCap = System.Drawing.Drawing2D.DashCap.Round;

                // ToDashStyle gives Custom for every non-solid style, so the pattern comes from
                // the line style's own values.
                if(pen.DashStyle == GdiDashStyle.Custom)
                    pen.DashPattern = lineStyle.Pattern.Select(i => (float)i).ToArray();

                // The offset is scaled by width because GDI+ dash lengths and offsets are in
                // multiples of pen width.
                pen.DashOffset = CalculateDashOffset(lineStyle.Offset, width);
            }

            return pen;
        }

        /// <summary>
        /// Returns a cached solid brush per colour, created on first use and owned by the disposer.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private GdiBrush GetSolidBrush(AtlasColor colour)
        {
            if (!this.solidBrushes.TryGetValue(colour, out GdiBrush brush))
            {
                brush = new GdiSolidBrush(colour.ToDrawingColor());
                this.solidBrushes.Add(colour, brush);
                _ = this.disposer.Add(brush);
            }

            return brush;
        }

        private void Init()
        {
        }

        /// <summary>
        /// Makes bitmapIndex the drawing target by selecting it into cachedHdc. In double-buffered
        /// mode the other bitmap becomes the display; otherwise the display is bitmap 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void SelectBitmap(int bitmapIndex)
        {
            nint old = NativeMethods.SelectObject(this.cachedHdc, this.bitmapsHandle[bitmapIndex]);

            // Only the first selection returns the DC's original bitmap, which is kept for
            // disposal.
            if(this.originalBitmapHandle == nint.Zero) 
                this.originalBitmapHandle = old;

            this.cachedBitmapStartAddress = this.bitmapsStartAddress[bitmapIndex];

            int displayBitmapIndex = 0;

            // With one buffer the display and drawing bitmaps stay the same, so copies read what
            // was drawn.
            if(this.isDoubleBuffered)
                displayBitmapIndex = bitmapIndex == 0 ? 1 : 0;

            this.displayBitmap = this.bitmapsHandle[displayBitmapIndex];
            this.displayBitmapStartAddress = this.bitmapsStartAddress[displayBitmapIndex];
        }

        /// <summary>
        /// Flushes, then swaps drawing and display bitmaps while holding the lock that copies and
        /// renders take.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void SwapBitmap()
        {
            // Flushing first ensures the bitmap about to be shown holds all drawing issued so far.
            this.FlushGraphics();

            lock(this.bufferSwapLock)
            {
                // The current index is found by comparing the drawing address with bitmap 0's
                // address.
                this.SelectBitmap(this.cachedBitmapStartAddress == this.bitmapsStartAddress[0] ? 1 : 0);
            }
        }

        /// <summary>
        /// Every style other than Solid maps to Custom, whose pattern GetPen takes from the line
        /// style.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static GdiDashStyle ToDashStyle(LineStyle lineStyle) => lineStyle == LineStyle.Solid ? System.Drawing.Drawing2D.DashStyle.Solid : GdiDashStyle.Custom;

        /// <summary>
        /// Disposal with false from the finalizer.
        /// </summary>
        ~GdiGraphics() // the finalizer
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes the cached Graphics and everything registered with the disposer: pens, brushes
        /// and fonts.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.cachedGraphics?.Dispose();
            this.disposer.Dispose();
        }

        /// <summary>
        /// The original bitmap is selected back into the DC first so neither DIB section is still
        /// selected when it is deleted.
        /// </summary>
        protected override void OnDisposeUnmanagedResources()
        {
            // Clean up used resources (if any)
            _ = NativeMethods.SelectObject(this.cachedHdc, this.originalBitmapHandle);

            // Bitmap 1 exists only in double-buffered mode, so only then is it deleted.
            NativeMethods.DeleteObject(this.bitmapsHandle[0]);
            if (isDoubleBuffered)
            {
                _ = NativeMethods.DeleteObject(this.bitmapsHandle[1]);
            }

            // clean up GDI handle resources
            // An application must call the DeleteDC function when it no longer needs the device context.
            // An application must not call DeleteDC for a device context created by the GetDC function.
            _ = NativeMethods.DeleteDC(this.cachedHdc);
        }

        /// <summary>
        /// Wraps a GDI+ font built from a font description, sized in pixels.
        /// </summary>
        private sealed class FontDetails : DisposableBase
        {
            public FontDetails(ClientDetails clientDetails, IGraphicsFont font)
            {
                // Converts WPF size to pixels by dividing by WPF units per pixel. Example: 12 /
                // 0.75 gives 16 pixels.
                float size = (float)(font.WpfSize / clientDetails.WpfYPerPixel);

                GdiFontStyle fontStyle = GdiFontStyle.Regular;

                // Only exact Italic and Bold matches set those flags; any other style or weight
                // gives a regular font.
                if(font.Style == System.Windows.FontStyles.Italic)
                    fontStyle |= GdiFontStyle.Italic;

                if(font.Weight == System.Windows.FontWeights.Bold)
                    fontStyle |= GdiFontStyle.Bold;

                switch(font.TextDecoration)
                {
                    // Underline and strikethrough add their flag, then jump to the None case,
                    // which builds the font. Any other decoration throws.
                    case GraphicsFontTextDecoration.Underline:
                        fontStyle |= GdiFontStyle.Underline;
                        goto case GraphicsFontTextDecoration.None;

                    case GraphicsFontTextDecoration.Strikethrough:
                        fontStyle |= GdiFontStyle.Strikeout;
                        goto case GraphicsFontTextDecoration.None;

                    case GraphicsFontTextDecoration.None:
                        // The family name comes from the font family's Source, and the size is in
                        // pixel units to match the conversion above.
                        Font = new GdiFont(font.Family.Source, size, fontStyle, GdiGraphicsUnit.Pixel);
                        break;

                    default:
                        throw new InvalidOperationException($"Unsupported {nameof(font.TextDecoration)}: {font.TextDecoration}");
                }
            }

            public GdiFont Font { get; }

            protected override void OnDisposeManagedResources() => this.Font.Dispose();
        }
    }
}
