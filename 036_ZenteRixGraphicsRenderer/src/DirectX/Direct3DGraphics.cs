/*
 * Routes drawing calls between two back-ends that write the same render target. A batching
 * Direct3D renderer handles quads, solid lines, points, symbols, filled rectangles and text, and a
 * Direct2D path handles ellipses and styled lines. activeRenderer records which back-end is
 * mid-draw. Switching first flushes the Direct3D batch or ends the Direct2D draw, so output keeps
 * call order. Both back-ends and the per-font objects are created lazily on first use and
 * registered for disposal. EndDraw closes whichever back-end is active, resets the state to None,
 * then forwards to the IDirect3D.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;
using SharpDX.Direct3D11;

namespace ZenteRix.Graphics.Renderer.DirectX
{
    internal sealed class Direct3DGraphics : DirectXBase, IDirect3DGraphics
    {
        #region Fields

        /// <summary>
        /// Supplies the device, target, client size and options shared by both back-ends and the
        /// fonts.
        /// </summary>
        private readonly IDirect3D direct3D;

        /// <summary>
        /// Entries are added on first use and never removed; each lives until this object is
        /// disposed.
        /// </summary>
        private readonly Dictionary<IGraphicsFont, Direct3DGraphicsFont> fonts = new Dictionary<IGraphicsFont, Direct3DGraphicsFont>();
        /// <summary>
        /// Starts as None, the default, so the first draw call of a frame always performs a switch.
        /// </summary>
        private DirectXRenderer activeRenderer;
        private Direct2DGraphics direct2DGraphics;

        /// <summary>
        /// Private so that instances come only from Create, which runs Init.
        /// </summary>
        private Direct3DGraphics(IDirect3D direct3D)
        {
            this.direct3D = direct3D;
        }

        /// <summary>
        /// Null until the first switch to Direct3D creates it.
        /// </summary>
        private Direct3DRenderer direct3DRenderer;

        #endregion

        #region Public Properties

        public ClientDetails ClientDetails
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return direct3D.ClientDetails; }
        }

        public GraphicsOptions GraphicsOptions => direct3D.GraphicsOptions;

        #endregion

        #region IDrawQuads Implementation

        #region Alpha-blending textures, no transforms, with color tint

        /// <summary>
        /// Each DrawQuad overload switches to Direct3D, which may end pending Direct2D work, then
        /// queues the quad. Nothing reaches the target until the batch is flushed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawQuad(int x1, int y1, int x2, int y2, double rotationAngle, int rX, int rY, AtlasColor colour)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.AddQuad(x1, y1, x2, y2, rotationAngle, rX, rY, colour);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawQuad(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, AtlasColor colour)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.AddQuad(x1, y1, x2, y2, x3, y3, x4, y4, colour);
        }

        #endregion

        #region Alpha-blending textures, no transforms

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawQuad(int x1, int y1, int x2, int y2, ShaderResourceView texture, bool disableBlending = false)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.AddQuad(x1, y1, x2, y2, texture, disableBlending);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawQuad(int x1, int y1, int x2, int y2, float tX1, float tY1, float tX2, float tY2, ShaderResourceView texture, bool disableBlending = false)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.AddQuad(x1, y1, x2, y2, tX1, tY1, tX2, tY2, texture, disableBlending);
        }

        #endregion

        #region Alpha-blending textures with position/rotation transforms

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawQuad(int x1, int y1, int x2, int y2, double rotationAngle, int rX, int rY, ShaderResourceView texture, bool disableBlending = false)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.AddQuad(x1, y1, x2, y2, rotationAngle, rX, rY, texture, disableBlending);
        }

        public void DrawQuad(int x1, int y1, int x2, int y2,
            float tX1, float tY1, float tX2, float tY2,
            double rotationAngle, int rX, int rY,
            ShaderResourceView texture,
            bool disableBlending = false)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.AddQuad(
                x1, y1, x2, y2,
                tX1, tY1, tX2, tY2,
                rotationAngle, rX, rY,
                texture, disableBlending);
        }

        #endregion

        #region Alpha-blending textures, no transforms, only to be used in conjunction with DrawMesh

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawQuad(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4,
            float tX1, float tY1, float tX2, float tY2, float tX3, float tY3, float tX4, float tY4,
            ShaderResourceView texture,
            bool disableBlending = false)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.AddQuad(
                x1, y1, x2, y2, x3, y3, x4, y4,
                tX1, tY1, tX2, tY2, tX3, tY3, tX4, tY4,
                texture, disableBlending);
        }

        #endregion

        #endregion

        #region IDrawPolylines Implementation

        /// <summary>
        /// Fewer than two points draws nothing. Any non-solid style goes to Direct2D. A solid line
        /// of width 1 or less is drawn segment by segment, and a wider solid line is split into
        /// runs.
        /// </summary>
        public void DrawPolyline(IGraphicsPolyline polyline, LineStyle lineStyle, int lineWidth, AtlasColor color)
        {
            if (polyline.Count < 2) return;

            if (lineStyle != LineStyle.Solid)
            {
                SwitchToDirect2DRendering();
                (direct2DGraphics as IDrawPolylines)?.DrawPolyline(polyline, lineStyle, lineWidth, color);
            }
            else
            {
                SwitchToDirect3DRendering();

                if (lineWidth <= 1)
                {
                    var lines = polyline.Lines();
                    for (var x = 0; x < lines.Count; x++)
                    {
                        var line = lines[x];
                        // lineStyle is always Solid on this branch.
                        direct3DRenderer.AddLine(line.Start.X, line.Start.Y, line.End.X, line.End.Y, lineStyle, lineWidth, color);
                    }
                }
                else
                {
                    var list = new List<GraphicsPoint>(polyline.Count);

                    for (var x = 0; x < polyline.Count; x++)
                    {
                        // A point marked IsOpen ends the current run and starts a new one with
                        // itself. For A, B, C(open), D, E, the runs are [A,B] and [C,D,E]. A run
                        // of a single point is dropped.
                        if (polyline[x].IsOpen)
                        {
                            if (list.Count >= 2)
                                direct3DRenderer.AddWideLine(list, lineWidth, color);
                            list.Clear();
                        }

                        list.Add(polyline[x].Point);
                    }

                    // Draws the last run, which the loop never closes itself.
                    if (list.Count >= 2)
                        direct3DRenderer.AddWideLine(list, lineWidth, color);
                }
            }
        }

        #endregion

        #region IDrawSymbols Implementation

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawSymbol(SymbolType symbol, int x, int y, AtlasColor colour)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.AddSymbol(symbol, x, y, colour);
        }

        #endregion

        #region IGraphics Implementation

        /// <summary>
        /// Discard drops any queued geometry, so it cannot be drawn over the fresh clear later. The
        /// clear itself goes straight to the context, not through the batch.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Clear(AtlasColor colour)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.Discard();
            direct3D.Clear(colour);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawEllipse(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            SwitchToDirect2DRendering();
            direct2DGraphics.DrawEllipse(x1, y1, x2, y2, lineStyle, lineWidth, colour);
        }

        /// <summary>
        /// Only a line that is both wider than 1 and non-solid goes to Direct2D. A 1-pixel dashed
        /// line stays on the Direct3D renderer with its style, unlike in DrawPolyline.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawLine(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            if (lineWidth > 1 && lineStyle != LineStyle.Solid)
            {
                SwitchToDirect2DRendering();
                direct2DGraphics.DrawLine(x1, y1, x2, y2, lineStyle, lineWidth, colour);
            }
            else
            {
                SwitchToDirect3DRendering();
                direct3DRenderer.AddLine(x1, y1, x2, y2, lineStyle, lineWidth, colour);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawPoint(int x, int y, AtlasColor colour)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.AddPoint(x, y, colour);
        }

        /// <summary>
        /// Edges are drawn in the order (x1,y1)→(x1,y2)→(x2,y2)→(x2,y1)→(x1,y1). All four share the
        /// arguments, so all take the same route in DrawLine.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawRectangle(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            DrawLine(x1, y1, x1, y2, lineStyle, lineWidth, colour);
            DrawLine(x1, y2, x2, y2, lineStyle, lineWidth, colour);
            DrawLine(x2, y2, x2, y1, lineStyle, lineWidth, colour);
            DrawLine(x2, y1, x1, y1, lineStyle, lineWidth, colour);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawText(string message, int x, int y, double rotationAngle, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour)
        {
            SwitchToDirect3DRendering();
            // The font object draws through direct3DRenderer, so text is batched in order with
            // other Direct3D geometry.
            GetFont(font)
                .DrawText(direct3D, direct3DRenderer, message, x, y, rotationAngle, foregroundColour, backgroundColour);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void FillEllipse(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
            SwitchToDirect2DRendering();
            direct2DGraphics.FillEllipse(x1, y1, x2, y2, colour);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void FillRectangle(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
            SwitchToDirect3DRendering();
            direct3DRenderer.AddRectangle(x1, y1, x2, y2, colour);
        }

        /// <summary>
        /// Starts neither back-end; they begin lazily on the first draw call.
        /// </summary>
        public void BeginDraw()
        {
            direct3D.BeginDraw();
        }

        /// <summary>
        /// The batch is flushed, or the Direct2D draw ended, before the underlying EndDraw, so
        /// queued work is not lost.
        /// </summary>
        public void EndDraw()
        {
            //End whatever was going on
            switch (activeRenderer)
            {
                case DirectXRenderer.Direct2D:
                    direct2DGraphics.EndDraw();
                    break;

                case DirectXRenderer.Direct3D:
                    direct3DRenderer.Flush();
                    break;
            }

            // Reset so the next frame's first call switches afresh and a Direct2D BeginDraw is
            // paired again.
            activeRenderer = DirectXRenderer.None;

            direct3D.EndDraw();
        }

        /// <summary>
        /// Needs no renderer switch, but it still creates and caches the font object on first use.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void MeasureText(string message, IGraphicsFont font, out int width, out int height)
        {
            var gfont = GetFont(font);
            var sz = gfont.MeasureText(message);
            width = sz.Width;
            height = sz.Height;
        }

        #endregion

        #region Public Methods

        #region Creation

        /// <summary>
        /// Init is called before the object is returned, so callers never see it uninitialised.
        /// </summary>
        public static IDirect3DGraphics Create(IDirect3D direct3D)
        {
            var result = new Direct3DGraphics(direct3D);
            result.Init();
            return result;
        }

        #endregion

        #endregion

        #region Protected Methods

        protected override void OnInit()
        {
        }

        #endregion

        #region Private Methods

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private Direct3DGraphicsFont GetFont(IGraphicsFont font)
        {
            // Lookup uses IGraphicsFont's equality. Repeated calls with the same font return one
            // cached object, registered for disposal only once.
            if (!fonts.TryGetValue(font, out var r))
            {
                r = new Direct3DGraphicsFont(ClientDetails, font);
                RegisterResourceForDisposal(r, "direct3DFont");
                fonts.Add(font, r);
            }

            return r;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void SwitchToDirect2DRendering()
        {
            // A no-op while Direct2D is already active, so consecutive Direct2D calls share one
            // BeginDraw/EndDraw pair.
            if (activeRenderer != DirectXRenderer.Direct2D)
            {
                //End the line renderer if we were previously doing that.
                if (activeRenderer == DirectXRenderer.Direct3D) direct3DRenderer.Flush();

                activeRenderer = DirectXRenderer.Direct2D;
                if (direct2DGraphics == null)
                {
                    direct2DGraphics = Direct2DGraphics.Create(direct3D);
                    RegisterResourceForDisposal(direct2DGraphics, "direct2DGraphics");
                }

                // Every switch into Direct2D begins a draw. It is matched by EndDraw when
                // switching to Direct3D or in this class's EndDraw.
                direct2DGraphics.BeginDraw();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void SwitchToDirect3DRendering()
        {
            // Begins nothing itself: the Direct3D renderer just queues geometry until Flush or
            // Discard.
            if (activeRenderer != DirectXRenderer.Direct3D)
            {
                //End the basic shape rendering if we were using it, since we can't intermingle uses of the render target.
                if (activeRenderer == DirectXRenderer.Direct2D) direct2DGraphics.EndDraw();
                activeRenderer = DirectXRenderer.Direct3D;
                if (direct3DRenderer == null)
                {
                    direct3DRenderer = Direct3DRenderer.Create(direct3D);
                    RegisterResourceForDisposal(direct3DRenderer, "direct3DRenderer");
                }
            }
        }

        #endregion

        #region Nested type: DirectXRenderer

        /// <summary>
        /// None means no back-end is mid-draw, as at the start and after EndDraw.
        /// </summary>
        private enum DirectXRenderer
        {
            None,
            Direct2D,
            Direct3D
        }

        #endregion
    }
}
