using System;
using System.Runtime.CompilerServices;
using ZenteRix.Api;

namespace ZenteRix.Graphics.Api.Geometry
{
    /// <summary>
    /// Represents a point in the graphics double space.
    /// </summary>
    public struct GraphicsDoublePoint : IEquatable<GraphicsDoublePoint>
    {
        public static readonly GraphicsDoublePoint Origin = new GraphicsDoublePoint(0.0, 0.0);

        public GraphicsDoublePoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        /// <summary>
        /// Gets Y value of the point.
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// Gets distance between two points.
        /// </summary>
        /// <param name="other">Other point.</param>
        public double DistanceTo(GraphicsDoublePoint other)
        {
            var dx = other.X - X;
            var dy = other.Y - Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Determines whether this graphics double point equals another point.
        /// </summary>
        public bool Equals(GraphicsDoublePoint other)
        {
            // Uses ExtendedMath's comparison rather than ==, so the equality used by lines and
            // intervals follows the same rule.
            return ExtendedMath.Is(X, other.X) && ExtendedMath.Is(Y, other.Y);
        }

        /// <summary>
        /// Determines whether this graphics double point equals another object.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object other)
        {
            if (!(other is GraphicsDoublePoint))
            {
                return false;
            }

            return Equals((GraphicsDoublePoint)other);
        }

        /// <summary>
        /// Gets hash code.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the raw doubles, so points that Equals considers equal but differ
                // slightly can land in different hash buckets.
                return (X.GetHashCode() * 397) ^ Y.GetHashCode();
            }
        }

        #region Public Methods and Operators

        /// <summary>
        /// Offset the specified source point to a distance along the horizontal and vertical axes.
        /// </summary>
        /// <param name="point">The source point.</param>
        /// <param name="x">The distance along the X axis to move the point.</param>
        /// <param name="y">The distance along the Y axis to move the point.</param>
        /// <returns>The resulting point.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static GraphicsDoublePoint Offset(GraphicsDoublePoint point, double x, double y)
        {
            return new GraphicsDoublePoint(point.X + x, point.Y + y);
        }

        /// <summary>
        /// Rotate point.
        /// </summary>
        /// <param name="point">Point to rotate.</param>
        /// <param name="rotationAngle">Rotation angle in radians.</param>
        /// <param name="around">Rotation center point.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static GraphicsDoublePoint Rotate(GraphicsDoublePoint point, double rotationAngle, GraphicsDoublePoint around)
        {
            var x = point.X - around.X;
            var y = point.Y - around.Y;

            var cos = Math.Cos(rotationAngle);
            var sin = Math.Sin(rotationAngle);
            // Standard 2D rotation about the origin after translating to around. With y pointing
            // down, as in WPF, a positive angle turns clockwise on screen. Example: (1,0) by PI/2
            // around the origin gives about (0,1).
            var xnew = x * cos - y * sin;
            var ynew = x * sin + y * cos;
            return new GraphicsDoublePoint(xnew + around.X, ynew + around.Y);
        }

        /// <summary>
        /// Point equality operator.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(GraphicsDoublePoint left, GraphicsDoublePoint right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Point inequality operator.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(GraphicsDoublePoint left, GraphicsDoublePoint right)
        {
            return !left.Equals(right);
        }

        #endregion
    }
}
