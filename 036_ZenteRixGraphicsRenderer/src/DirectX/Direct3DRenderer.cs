/*
 * Collects 2D drawing calls into a one-megabyte CPU byte array and uploads them to one dynamic
 * Direct3D 11 vertex buffer with a single copy per flush. Each Add method asks an allocator for a
 * byte range and writes its vertices there through a pinned pointer. It then either extends the
 * last renderable list or appends a new one that records the primitive kind, its batch settings,
 * the sub-renderer and the starting offset. When a request would not fit, or when Flush is called,
 * the used bytes are copied into the mapped buffer and each list draws in the order it was added;
 * then the lists and the byte count are reset. Instances come from Create, which runs Init to
 * build the sub-renderers, the vertex buffer and the shared screen-to-clip constants.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation;
using ZenteRix.Graphics.Api;
using LineStyle = ZenteRix.Graphics.Api.LineStyle;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Renderer.DirectX.Extensions;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
using BindFlags = SharpDX.Direct3D11.BindFlags;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ZenteRix.Graphics.Renderer.DirectX
{
    /// <summary>
    /// Owns the vertex cache, its batching lists and four sub-renderers; everything OnInit
    /// registers is disposed through the base class when this object is disposed.
    /// </summary>
    internal sealed class Direct3DRenderer : DirectXBase
    {
        #region Private Constants

        /// <summary>
        /// Byte size of both the CPU cache array and the GPU vertex buffer, 1,048,576; since both
        /// match, Flush can copy any used prefix of the array straight into the mapped buffer.
        /// </summary>
        private const int VerticesCacheByteSize = 1024 * 1024;

        #endregion

        #region Constructors

        /// <summary>
        /// Private so that instances come only from Create, which runs Init before returning.
        /// </summary>
        private Direct3DRenderer(IDirect3D direct3D)
        {
            this.direct3D = direct3D;
        }

        #endregion

        #region Public API

        /// <summary>
        /// Chooses one of three paths: solid lines of width 0 or 1 go into a coloured Line batch,
        /// wider solid lines become a two-point wide line, and every other style is a dashed line,
        /// for which lineWidth is not used.
        /// </summary>
        public void AddLine(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
            if (lineStyle == LineStyle.Solid)
            {
                if (lineWidth <= 1)
                {
                    AddSolidLine(x1, y1, x2, y2, colour);
                }

                else
                {
                    // A two-point polyline; AddWideLine adds the reflected end points itself.
                    var points = new[] { new GraphicsPoint(x1, y1), new GraphicsPoint(x2, y2) };
                    AddWideLine(points, lineWidth, colour);
                }
            }

            else
            {
                AddDashedLine(x1, y1, x2, y2, lineStyle, colour);
            }
        }

        /// <summary>
        /// Writes one coloured vertex at the offset the allocator returns; consecutive points can
        /// extend the same Point batch when TryExtend accepts them.
        /// </summary>
        public unsafe void AddPoint(int x, int y, AtlasColor colour)
        {
            int byteOffset = AllocateFromVertexBufferCacheForColouredPrimitive(PrimitiveType.Point);
            // fixed pins the array so the raw pointer stays valid while the vertex is written; the
            // offset is in bytes, so it is added before the cast to the vertex type.
            fixed (byte* pVerticesCache = vertexBufferCache)
            {
                ColouredVertex* pVertex = (ColouredVertex*)(pVerticesCache + byteOffset);
                *pVertex = new ColouredVertex
                {
                    Position = new RawVector2(x, y),
                    Color = colour.ColorValue
                };
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AddQuad(int x1, int y1, int x2, int y2, double rotationAngle, int rX, int rY,
            AtlasColor colour)
        {
            // Orders and rotates the axis-aligned rectangle, then emits its four corners as an
            // arbitrary quad.
            RotateXYAlignedQuad(x1, y1, x2, y2, rotationAngle, rX, rY,
                out GraphicsPoint pt1, out GraphicsPoint pt2, out GraphicsPoint pt3, out GraphicsPoint pt4);

            AddQuad(pt1.X, pt1.Y, pt2.X, pt2.Y, pt3.X, pt3.Y, pt4.X, pt4.Y, colour);
        }

        /// <summary>
        /// Writes four vertices in the order given, all with one colour value read once.
        /// </summary>
        public unsafe void AddQuad(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, AtlasColor colour)
        {
            int byteOffset = AllocateFromVertexBufferCacheForColouredPrimitive(PrimitiveType.Quad);

            fixed (byte* pVerticesCache = vertexBufferCache)
            {
                ColouredVertex* pVertex = (ColouredVertex*)(pVerticesCache + byteOffset);

                uint colourValue = colour.ColorValue;
                *pVertex++ = new ColouredVertex { Position = new RawVector2(x1, y1), Color = colourValue };
                *pVertex++ = new ColouredVertex { Position = new RawVector2(x2, y2), Color = colourValue };
                *pVertex++ = new ColouredVertex { Position = new RawVector2(x3, y3), Color = colourValue };
                *pVertex   = new ColouredVertex { Position = new RawVector2(x4, y4), Color = colourValue };
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AddQuad(int x1, int y1, int x2, int y2, ShaderResourceView texture, bool disableBlending = false)
        {
            // Maps the full texture, 0 to 1 on both axes, onto the rectangle.
            AddQuad(x1, y1, x2, y2, 0, 0, 1, 1, texture, disableBlending);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AddQuad(int x1, int y1, int x2, int y2, float tX1, float tY1, float tX2, float tY2,
            ShaderResourceView texture, bool disableBlending = false)
        {
            // After these swaps x1 <= x2 and y1 <= y2; only positions are reordered, so (tX1, tY1)
            // lands on the (min x, min y) corner and (tX2, tY2) on (max x, max y).
            ValidateCoordinates(ref x1, ref x2);
            ValidateCoordinates(ref y1, ref y2);

            // Corners go in the same order RotateXYAlignedQuad produces, each paired with its
            // matching texture corner.
            AddQuad(  x2, y1, x1, y1, x1, y2, x2, y2,
                    tX2, tY1, tX1, tY1, tX1, tY2, tX2, tY2, texture, disableBlending);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AddQuad(int x1, int y1, int x2, int y2, double rotationAngle, int rX, int rY,
            ShaderResourceView texture, bool disableBlending = false)
        {
            // Rotated quad showing the whole texture.
            AddQuad(x1, y1, x2, y2, 0.0f, 0.0f, 1.0f, 1.0f, rotationAngle, rX, rY, texture,  disableBlending);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AddQuad(int x1, int y1, int x2, int y2, float tX1, float tY1, float tX2, float tY2, double rotationAngle, int rX, int rY,
            ShaderResourceView texture, bool disableBlending = false)
        {
            RotateXYAlignedQuad(x1, y1, x2, y2, rotationAngle, rX, rY,
                out GraphicsPoint pt1, out GraphicsPoint pt2, out GraphicsPoint pt3, out GraphicsPoint pt4);

            // pt1 to pt4 are the rotated (max x, min y), (min x, min y), (min x, max y) and (max
            // x, max y) corners, so texture corners follow the same pattern as the unrotated
            // overload.
            AddQuad(pt1.X, pt1.Y, pt2.X, pt2.Y, pt3.X, pt3.Y, pt4.X, pt4.Y,
                    tX2, tY1, tX1, tY1, tX1, tY2, tX2, tY2, texture, disableBlending);
        }

        public unsafe void AddQuad(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4,
            float tX1, float tY1, float tX2, float tY2, float tX3, float tY3, float tX4, float tY4,
            ShaderResourceView texture, bool disableBlending = false)
        {
            const PrimitiveType primitiveType = PrimitiveType.Quad;
            // TryExtend is given the primitive type, texture and blending flag, so these decide
            // whether the last textured list can take this quad.
            int byteOffset = AllocateFromVertexBufferCacheForTexturedPrimitive(primitiveType, texture, disableBlending);

            fixed (byte* pVerticesCache = vertexBufferCache)
            {
                TexturedVertex* pVertex = (TexturedVertex*)(pVerticesCache + byteOffset);
                *pVertex++ = new TexturedVertex
                {
                    Position = new RawVector2(x1, y1),
                    TextureCoordinates = new RawVector2(tX1, tY1)
                };
                *pVertex++ = new TexturedVertex
                {
                    Position = new RawVector2(x2, y2),
                    TextureCoordinates = new RawVector2(tX2, tY2)
                };
                *pVertex++ = new TexturedVertex
                {
                    Position = new RawVector2(x3, y3),
                    TextureCoordinates = new RawVector2(tX3, tY3)
                };
                *pVertex = new TexturedVertex
                {
                    Position = new RawVector2(x4, y4),
                    TextureCoordinates = new RawVector2(tX4, tY4)
                };
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AddRectangle(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
            ValidateCoordinates(ref x1, ref x2);
            ValidateCoordinates(ref y1, ref y2);

            // Two triangles sharing the diagonal from (x1, y2) to (x2, y1). With (0,0) and (10,5)
            // they are (10,0),(0,0),(0,5) and (0,5),(10,5),(10,0); both cross products come to
            // -50, so they have the same winding.
            AddTriangle(x2, y1, x1, y1, x1, y2, colour);
            AddTriangle(x1, y2, x2, y2, x2, y1, colour);
        }

        /// <summary>
        /// Each symbol is stored as one record of position and colour; symbolType only selects
        /// which list receives the record.
        /// </summary>
        public unsafe void AddSymbol(SymbolType symbolType, int x, int y, AtlasColor colour)
        {
            int byteOffset = AllocateFromVertexBufferCacheForSymbol(symbolType);

            fixed (byte* pVerticesCache = vertexBufferCache)
            {
                SymbolInstance* pVertex = (SymbolInstance*)(pVerticesCache + byteOffset);
                *pVertex = new SymbolInstance
                {
                    Position = new RawVector2(x, y),
                    Color = colour.ColorValue
                };
            }
        }

        /// <summary>
        /// Three coloured vertices sharing one colour; used directly and by AddRectangle.
        /// </summary>
        public unsafe void AddTriangle(int x1, int y1, int x2, int y2, int x3, int y3, AtlasColor colour)
        {
            int byteOffset = AllocateFromVertexBufferCacheForColouredPrimitive(PrimitiveType.Triangle);

            fixed (byte* pVerticesCache = vertexBufferCache)
            {
                ColouredVertex* pVertex = (ColouredVertex*)(pVerticesCache + byteOffset);

                uint colourValue = colour.ColorValue;
                *pVertex++ = new ColouredVertex { Position = new RawVector2(x1, y1), Color = colourValue };
                *pVertex++ = new ColouredVertex { Position = new RawVector2(x2, y2), Color = colourValue };
                *pVertex   = new ColouredVertex { Position = new RawVector2(x3, y3), Color = colourValue };
            }
        }

        /// <summary>
        /// Draws a polyline of any length as one WideLineList of its own.
        /// </summary>
        public unsafe void AddWideLine(IReadOnlyList<GraphicsPoint> points, int lineWidth, AtlasColor colour)
        {
            // Anything less than two vertices is not a valid line segment
            if (points.Count < 2)
            {
                // Zero or one point gives nothing to draw, and the code below reads points[1] and
                // points[Count - 2].
                return;
            }

            // Reserve two additional points for the chased vertices at each end
            int byteOffset = AllocateFromVertexBufferCacheForWideLine(points.Count, lineWidth, colour);
            // Writes points.Count + 2 vertices in total, so the byte size requested for pointCount
            // has to cover both extra ends.
            fixed (byte* pVerticesCache = vertexBufferCache)
            {
                WideLineVertex* pVertex = (WideLineVertex*)(pVerticesCache + byteOffset);

                // Assign a virtual point at the start so the caps shader has an adjacent element to access.
                GraphicsPoint startPoint = points[0];
                GraphicsPoint nextPoint = points[1];
                // Reflects the second point through the first: start (10,10) with next (20,10)
                // gives (0,10), continuing the first segment backwards.
                var preFirstPoint = new RawVector2(2.0f * startPoint.X - nextPoint.X, 2.0f * startPoint.Y - nextPoint.Y);
                *pVertex++ = new WideLineVertex { Position = preFirstPoint };

                // Assign the whole line
                for (int ptIdx = 0; ptIdx < points.Count; ptIdx++)
                {
                    *pVertex++ = new WideLineVertex { Position = points[ptIdx].ToVector2() };
                }

                // Assign a virtual chased point at the end
                GraphicsPoint lastPoint = points[points.Count - 1];
                GraphicsPoint prevPoint = points[points.Count - 2];
                // Same reflection at the far end: last (50,20) with previous (40,20) gives
                // (60,20).
                var postLastPoint = new RawVector2(2.0f * lastPoint.X - prevPoint.X, 2.0f * lastPoint.Y - prevPoint.Y);
                *pVertex = new WideLineVertex { Position = postLastPoint };
            }
        }

        /// <summary>
        /// If OnInit throws, Init disposes what was registered so far and rethrows, so Create never
        /// returns a half-built renderer.
        /// </summary>
        public static Direct3DRenderer Create(IDirect3D direct3D)
        {
            var renderer = new Direct3DRenderer(direct3D);
            renderer.Init();
            return renderer;
        }

        /// <summary>
        /// Discard the cached buffer contents without rendering
        /// </summary>
        public void Discard()
        {
            // The cache array itself is not cleared; later writes start again at offset 0 and
            // overwrite it, and only the used prefix is ever uploaded.
            renderableLists.Clear();
            vertexBufferCacheUsedByteSize = 0;
        }

        public unsafe void Flush()
        {
            // Nothing was added since the last flush or discard, so the buffer is not mapped and
            // no list draws.
            if (vertexBufferCacheUsedByteSize == 0)
            {
                return;
            }

            DeviceContext context = direct3D.Context;
            try
            {
                // WriteDiscard drops the buffer's previous contents, so every list drawn below
                // must read from this copy, whose offsets start at 0 just as the allocator hands
                // them out.
                SharpDX.DataBox destination = context.MapSubresource(vertexBuffer, 0,
                    MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
                fixed (void* vertices = vertexBufferCache)
                {
                    // Copies only the used bytes; the destination size passed is the full size the
                    // buffer was created with.
                    System.Buffer.MemoryCopy(vertices, destination.DataPointer.ToPointer(), VerticesCacheByteSize,
                        vertexBufferCacheUsedByteSize);
                }
            }
            finally
            {
                // Unmapped in finally so a failed copy does not leave the buffer mapped; the draws
                // below run only after the unmap.
                context.UnmapSubresource(vertexBuffer, 0);
            }

            // Lists draw in the order they were appended, which keeps the overlap order of the Add
            // calls.
            for (int i = 0; i < renderableLists.Count; ++i)
            {
                renderableLists[i].Draw(context, vertexBuffer);
            }

            // Resets the lists and the byte count so the next Add starts a new set of batches at
            // offset 0.
            Discard();
        }

        #endregion

        #region DirectXBase

        /// <summary>
        /// Runs once from Init. Each resource is registered with the base disposer right after it
        /// is made, so a throw later in this method still releases the earlier ones.
        /// </summary>
        protected override void OnInit()
        {
            dashedLineRenderer = DashedLineRenderer.Create(direct3D);
            RegisterResourceForDisposal<Direct3DRenderer>(dashedLineRenderer, "dashedLineRenderer");

            primitivesRenderer = PrimitivesRenderer.Create(direct3D);
            RegisterResourceForDisposal<Direct3DRenderer>(primitivesRenderer, "primitivesRenderer");

            symbolRenderer = SymbolRenderer.Create(direct3D);
            RegisterResourceForDisposal<Direct3DRenderer>(symbolRenderer, "symbolRenderer");

            wideLineRenderer = WideLineRenderer.Create(direct3D);
            RegisterResourceForDisposal<Direct3DRenderer>(wideLineRenderer, "wideLineRenderer");

            // Dynamic usage with CPU write access is what lets Flush map it with WriteDiscard; its
            // size matches the cache array.
            vertexBuffer = new Buffer(direct3D.Device, VerticesCacheByteSize, ResourceUsage.Dynamic,
                BindFlags.VertexBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
            RegisterResourceForDisposal<Direct3DRenderer>(vertexBuffer, "vertexBuffer");

            // The client size is read once here, and the constants below are built from it.
            float width = direct3D.ClientDetails.PixelWidth;
            float height = direct3D.ClientDetails.PixelHeight;
            // Applied as x * X0 + X1, pixel x 0 maps to -1 and x equal to width maps to +1; the
            // negative Y scale with offset 1 maps row 0 to +1 and row height to -1. With width
            // 800, x 400 becomes 0.
            var perSceneConstants = new CommonShaderConstants
            {
                ScreenToClipX0 = 2f / width,
                ScreenToClipX1 = -1,
                ScreenToClipY0 = -2f / height,
                ScreenToClipY1 = 1,
            };

            // Created from the struct's initial value and not written again in this class.
            perSceneConstantsBuffer = Buffer.Create(direct3D.Device, BindFlags.ConstantBuffer, ref perSceneConstants);
            RegisterResourceForDisposal<Direct3DRenderer>(perSceneConstantsBuffer, "perSceneConstantsBuffer");

            // Bound at slot 0 of the vertex, pixel and geometry stages, so every shader bound at
            // those stages sees the same constants there.
            direct3D.Context.VertexShader.SetConstantBuffer(0, perSceneConstantsBuffer);
            direct3D.Context.PixelShader.SetConstantBuffer(0, perSceneConstantsBuffer);
            direct3D.Context.GeometryShader.SetConstantBuffer(0, perSceneConstantsBuffer);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Emits a two-vertex dashed segment whose vertices carry their distance along the line.
        /// </summary>
        private unsafe void AddDashedLine(int x1, int y1, int x2, int y2, LineStyle lineStyle, AtlasColor colour)
        {
            int byteOffset = AllocateFromVertexBufferCacheForDashedLine(lineStyle);

            uint colourValue = colour.ColorValue;

            int deltaX = x2 - x1;
            int deltaY = y2 - y1;
            // Length rounded up: (0,0) to (3,4) gives 5, while (0,0) to (1,1) gives 1.414, which
            // rounds up to 2.
            float lineLength = (float)Math.Ceiling(Math.Sqrt(deltaX * deltaX + deltaY * deltaY));

            fixed (byte* pVerticesCache = vertexBufferCache)
            {
                // The start vertex carries 0 and the end vertex the full length, so each end
                // records its distance from the start.
                DashedLineVertex* pVertex = (DashedLineVertex*)(pVerticesCache + byteOffset);
                *pVertex++ = new DashedLineVertex
                {
                    Position = new RawVector2(x1, y1),
                    Color = colourValue,
                    Length = 0
                };
                *pVertex   = new DashedLineVertex
                {
                    Position = new RawVector2(x2, y2),
                    Color = colourValue,
                    Length = lineLength
                };
            }
        }

        /// <summary>
        /// Thin solid line as two coloured vertices in a Line batch.
        /// </summary>
        private unsafe void AddSolidLine(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
            int byteOffset = AllocateFromVertexBufferCacheForColouredPrimitive(PrimitiveType.Line);

            fixed (byte* pVerticesCache = vertexBufferCache)
            {
                ColouredVertex* pVertex = (ColouredVertex*)(pVerticesCache + byteOffset);
                uint colourValue = colour.ColorValue;
                *pVertex++ = new ColouredVertex { Position = new RawVector2(x1, y1), Color = colourValue };
                *pVertex   = new ColouredVertex { Position = new RawVector2(x2, y2), Color = colourValue };
            }
        }

        /// <summary>
        /// Bump allocator over the cache: returns the used size as the offset, then advances it.
        /// With 1,048,500 bytes used and 96 requested, 1,048,596 exceeds 1,048,576, so it flushes,
        /// returns 0 and leaves 96 used.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private int AllocateFromVertexBufferCache(int requiredVertexBufferByteSize)
        {
            // Flush if there is not enough room left in cache
            if (vertexBufferCacheUsedByteSize + requiredVertexBufferByteSize > VerticesCacheByteSize)
            {
                // Flush draws and clears the current lists, so callers look up the current list
                // only after this returns.
                Flush();
            }

            // The value of vertexBufferCacheUsedByteSize is used as offset by the caller
            int byteOffset = vertexBufferCacheUsedByteSize;

            // Increase the size of allocated bytes
            vertexBufferCacheUsedByteSize += requiredVertexBufferByteSize;
            return byteOffset;
        }

        /// <summary>
        /// Order matters in each of these helpers: allocation comes first because it may flush and
        /// empty renderableLists; only then is the last list checked, and a new list gets the
        /// returned offset as its start.
        /// </summary>
        private int AllocateFromVertexBufferCacheForColouredPrimitive(PrimitiveType primitiveType)
        {
            int requiredVertexBufferByteSize = ColouredPrimitivesList.GetRequiredVertexBufferByteSize(primitiveType);
            int byteOffset = AllocateFromVertexBufferCache(requiredVertexBufferByteSize);
            ColouredPrimitivesList renderableList = GetCurrentRenderableList<ColouredPrimitivesList>();
            // A null result means there are no lists or the last one is another list type; a false
            // TryExtend means the last list cannot take this primitive type.
            if (renderableList == null || !renderableList.TryExtend(primitiveType))
            {
                // If no matching renderable list was found, create a new one
                renderableLists.Add(new ColouredPrimitivesList(primitiveType, primitivesRenderer, byteOffset));
            }

            return byteOffset;
        }

        /// <summary>
        /// Dashed lines are matched against the last list by line style.
        /// </summary>
        private int AllocateFromVertexBufferCacheForDashedLine(LineStyle lineStyle)
        {
            int requiredVertexBufferByteSize = DashedLineList.GetRequiredVertexBufferByteSize(lineStyle);
            int byteOffset = AllocateFromVertexBufferCache(requiredVertexBufferByteSize);
            DashedLineList renderableList = GetCurrentRenderableList<DashedLineList>();
            if (renderableList == null || !renderableList.TryExtend(lineStyle))
            {
                // If no matching renderable list was found, create a new one
                renderableLists.Add(new DashedLineList(lineStyle, dashedLineRenderer, byteOffset));
            }

            return byteOffset;
        }

        /// <summary>
        /// Symbols are matched against the last list by symbol type.
        /// </summary>
        private int AllocateFromVertexBufferCacheForSymbol(SymbolType symbolType)
        {
            int requiredVertexBufferByteSize = SymbolInstancesList.GetRequiredVertexBufferByteSize(symbolType);
            int byteOffset = AllocateFromVertexBufferCache(requiredVertexBufferByteSize);
            SymbolInstancesList renderableList = GetCurrentRenderableList<SymbolInstancesList>();
            if (renderableList == null || !renderableList.TryExtend(symbolType))
            {
                // If no matching renderable list was found, create a new one
                renderableLists.Add(new SymbolInstancesList(symbolType, symbolRenderer, byteOffset));
            }

            return byteOffset;
        }

        /// <summary>
        /// Same pattern as the coloured helper, with texture and blending flag added to the match.
        /// </summary>
        private int AllocateFromVertexBufferCacheForTexturedPrimitive(PrimitiveType primitiveType, ShaderResourceView texture, bool disableBlending)
        {
            int requiredVertexBufferByteSize = TexturedPrimitivesList.GetRequiredVertexBufferByteSize(primitiveType);
            
            int byteOffset = AllocateFromVertexBufferCache(requiredVertexBufferByteSize);
            TexturedPrimitivesList renderableList = GetCurrentRenderableList<TexturedPrimitivesList>();
            if (renderableList == null || !renderableList.TryExtend(primitiveType, texture, disableBlending))
            {
                // If no matching renderable list was found, create a new one
                renderableLists.Add(new TexturedPrimitivesList(primitiveType, texture, disableBlending, primitivesRenderer, byteOffset));
            }

            return byteOffset;
        }

        /// <summary>
        /// Always appends a new list holding this line's point count, width and colour; wide lines
        /// never extend an earlier list.
        /// </summary>
        private int AllocateFromVertexBufferCacheForWideLine(int pointCount, int lineWidth, AtlasColor lineColour)
        {
            int requiredVertexBufferByteSize = WideLineList.GetRequiredVertexBufferByteSize(pointCount);
            int byteOffset = AllocateFromVertexBufferCache(requiredVertexBufferByteSize);

            renderableLists.Add(new WideLineList(pointCount, lineWidth, lineColour, wideLineRenderer, byteOffset));

            return byteOffset;
        }

        /// <summary>
        /// The current renderable list to extend with new data or create a new list if it's not appendable
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private TList GetCurrentRenderableList<TList>() where TList : RenderableListBase
        {
            // Only the last list is ever a candidate; the as cast gives null for any other list
            // type, so switching kinds of primitive starts a new list and keeps draw order.
            return renderableLists.Count == 0 ? null : renderableLists[^1] as TList; // [^1] is the last item
        }

        /// <summary>
        /// Orders the rectangle's bounds, then rotates each corner about (rX, rY) by rotationAngle
        /// with GraphicsPoint.Rotate.
        /// </summary>
        private static void RotateXYAlignedQuad(int x1, int y1, int x2, int y2, double rotationAngle, int rX, int rY,
            out GraphicsPoint pt1,
            out GraphicsPoint pt2,
            out GraphicsPoint pt3,
            out GraphicsPoint pt4)
        {
            ValidateCoordinates(ref x1, ref x2);
            ValidateCoordinates(ref y1, ref y2);

            var rotationAbout = new GraphicsPoint(rX, rY);
            pt1 = GraphicsPoint.Rotate(new GraphicsPoint(x2, y1), rotationAngle, rotationAbout);
            pt2 = GraphicsPoint.Rotate(new GraphicsPoint(x1, y1), rotationAngle, rotationAbout);
            pt3 = GraphicsPoint.Rotate(new GraphicsPoint(x1, y2), rotationAngle, rotationAbout);
            pt4 = GraphicsPoint.Rotate(new GraphicsPoint(x2, y2), rotationAngle, rotationAbout);
        }

        /// <summary>
        /// Swaps the pair so value1 &lt;= value2: (7, 3) becomes (3, 7), and equal values stay as
        /// they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void ValidateCoordinates(ref int value1, ref int value2)
        {
            if (value1 > value2)
            {
                int temp = value1;
                value1 = value2;
                value2 = temp;
            }
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Supplies the device, the device context and the client size used throughout.
        /// </summary>
        private readonly IDirect3D direct3D;
        private DashedLineRenderer dashedLineRenderer;
        /// <summary>
        /// Holds the screen-to-clip constants set in OnInit.
        /// </summary>
        private Buffer perSceneConstantsBuffer;
        private PrimitivesRenderer primitivesRenderer;
        private SymbolRenderer symbolRenderer;
        private Buffer vertexBuffer;
        /// <summary>
        /// Bytes written into the cache since the last flush or discard; it is both the next free
        /// offset and the number of bytes Flush uploads.
        /// </summary>
        private int vertexBufferCacheUsedByteSize;
        private WideLineRenderer wideLineRenderer;
        /// <summary>
        /// Batches in draw order; each is built with the byte offset where its vertices start in
        /// the cache.
        /// </summary>
        private readonly List<RenderableListBase> renderableLists = new List<RenderableListBase>();
        /// <summary>
        /// CPU copy of the vertex data, filled by the Add methods and copied to vertexBuffer on
        /// Flush.
        /// </summary>
        private readonly byte[] vertexBufferCache = new byte[VerticesCacheByteSize];

        #endregion
    }
}
