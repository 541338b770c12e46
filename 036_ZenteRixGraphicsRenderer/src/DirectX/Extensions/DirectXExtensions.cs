namespace ZenteRix.Graphics.Renderer.DirectX.Extensions
{
    using System;
    using System.Runtime.CompilerServices;
    using ZenteRix.Api.Core;
    using ZenteRix.Graphics.Api;
    using ZenteRix.Graphics.Api.Geometry;
    using SharpDX.Direct3D;
    using SharpDX.Mathematics.Interop;

    using static System.Runtime.CompilerServices.MethodImplOptions;

    /// <summary>
    /// Maps graphics primitive and symbol types to Direct3D topologies and vertex counts. Any value
    /// not listed throws NotImplementedException.
    /// </summary>
    internal static class DirectXExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        ///     Get the primitive topology.
        /// </summary>
        /// <param name="primitiveType">The primitive type.</param>
        /// <returns>The primitive topology.</returns>
        [MethodImpl(AggressiveInlining)]
        public static PrimitiveTopology Topology(this PrimitiveType primitiveType)
        {
            switch (primitiveType)
            {
                case PrimitiveType.Point:
                    return PrimitiveTopology.PointList;
                case PrimitiveType.Line:
                    return PrimitiveTopology.LineList;
                case PrimitiveType.Triangle:
                // A quad is drawn as triangles, so its 4 vertices must be expanded into
                // triangle-list indices elsewhere.
                case PrimitiveType.Quad:
                    return PrimitiveTopology.TriangleList;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        ///     Get the primitive topology.
        /// </summary>
        /// <param name="symbolType">Type of the symbol.</param>
        /// <returns>The primitive topology.</returns>
        [MethodImpl(AggressiveInlining)]
        public static PrimitiveTopology Topology(this SymbolType symbolType)
        {
            switch (symbolType)
            {
                case SymbolType.ClosedArrowHead:
                case SymbolType.Square:
                case SymbolType.OpenArrowHead:
                case SymbolType.Circle:
                    // The outlined symbols are drawn as line segments.
                    return PrimitiveTopology.LineList;
                case SymbolType.FilledArrowHead:
                    return PrimitiveTopology.TriangleList;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        ///     Converts to atlascolor to rawcolor4.
        /// </summary>
        /// <param name="colour">The colour.</param>
        /// <returns>The raw colour.</returns>
        [MethodImpl(AggressiveInlining)]
        public static RawColor4 ToRawColor4(this AtlasColor colour)
        {
            // Scales 0–255 byte channels to 0–1 floats. For example, 128 becomes 0.502.
            return new RawColor4(colour.R / 255F, colour.G / 255F, colour.B / 255F, colour.A / 255F);
        }

        /// <summary>
        ///     Converts to vector2.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>The raw vector 2.</returns>
        [MethodImpl(AggressiveInlining)]
        public static RawVector2 ToVector2(this GraphicsPoint point)
        {
            // Narrowing to float loses precision for coordinates beyond about 7 significant
            // digits.
            return new RawVector2(point.X, point.Y);
        }

        /// <summary>
        ///     Gets the vertex count.
        /// </summary>
        /// <param name="primitiveType">The primitive type.</param>
        /// <returns>
        ///     The vertex count.
        /// </returns>
        [MethodImpl(AggressiveInlining)]
        public static int VertexCount(this PrimitiveType primitiveType)
        {
            switch (primitiveType)
            {
                case PrimitiveType.Point:
                    return 1;
                case PrimitiveType.Line:
                    return 2;
                case PrimitiveType.Triangle:
                    return 3;
                case PrimitiveType.Quad:
                    return 4;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        ///     Gets the vertex count.
        /// </summary>
        /// <param name="symbolType">Type of the symbol.</param>
        /// <returns>The number of vertuces.</returns>
        [MethodImpl(AggressiveInlining)]
        public static int VertexCount(this SymbolType symbolType)
        {
            switch (symbolType)
            {
                case SymbolType.Circle:
                    // A circle symbol uses 8 vertices.
                    return 8;
                case SymbolType.ClosedArrowHead:
                case SymbolType.OpenArrowHead:
                case SymbolType.FilledArrowHead:
                case SymbolType.Square:
                    return 4;
                default:
                    throw new NotImplementedException();
            }
        }

        #endregion
    }
}
