/*
 * Immutable integer point with equality, hashing, Euclidean distance, and static helpers to
 * translate or rotate a point. GraphicsLine and the polyline types use it as their coordinate
 * value.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZenteRix.Graphics.Api.Geometry
{
    public struct GraphicsPoint : IEquatable<GraphicsPoint>
    {
        public static readonly GraphicsPoint Origin = new GraphicsPoint(0, 0);

        public GraphicsPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }

        public int Y { get; }

        public double DistanceTo(GraphicsPoint other)
        {
            var dx = other.X - X;
            var dy = other.Y - Y;
            // Plain Euclidean distance, so the result is symmetric in the two points.
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public bool Equals(GraphicsPoint other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object other)
        {
            return other is GraphicsPoint point && Equals(point);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked, so X*397 wraps on overflow instead of throwing.
                return (X * 397) ^ Y;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static GraphicsPoint Offset(GraphicsPoint point, int x, int y)
        {
            return new GraphicsPoint(point.X + x, point.Y + y);
        }

        /// <summary>
        /// Translates so that around is the origin, applies the standard rotation with the angle in
        /// radians (as Math.Cos and Math.Sin take it), then translates back. Coordinates are
        /// rounded with Math.Round's default midpoint-to-even rule. Example: (10,0) rotated by π/2
        /// around (0,0) gives (0,10).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static GraphicsPoint Rotate(GraphicsPoint point, double rotationAngle, GraphicsPoint around)
        {
            var translatedX = point.X - around.X;
            var translatedY = point.Y - around.Y;

            var cos = Math.Cos(rotationAngle);
            var sin = Math.Sin(rotationAngle);

            var rotatedX = (translatedX * cos) - (translatedY * sin);
            var rotatedY = (translatedX * sin) + (translatedY * cos);

            return new GraphicsPoint((int)Math.Round(rotatedX + around.X), (int)Math.Round(rotatedY + around.Y));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(GraphicsPoint left, GraphicsPoint right)
        {
            return left.Equals(right);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(GraphicsPoint left, GraphicsPoint right)
        {
            return !left.Equals(right);
        }
    }
}
