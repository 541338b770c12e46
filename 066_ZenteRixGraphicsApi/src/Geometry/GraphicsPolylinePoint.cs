/*
 * Immutable pair of a point and an IsOpen flag, the element type of polyline point lists. An open
 * point tells GraphicsPolylineBase.Lines() not to join it to the previous point, which starts a
 * new run. Equality and hashing cover both the coordinates and the flag.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZenteRix.Graphics.Api.Geometry
{
    public struct GraphicsPolylinePoint : IEquatable<GraphicsPolylinePoint>
    {
        public GraphicsPolylinePoint(int x, int y, bool isOpen = false)
        {
            Point = new GraphicsPoint(x, y);
            IsOpen = isOpen;
        }

        public GraphicsPolylinePoint(GraphicsPoint point, bool isOpen = false)
        {
            Point = point;
            IsOpen = isOpen;
        }

        public GraphicsPoint Point { get; }

        public bool IsOpen { get; }

        public bool Equals(GraphicsPolylinePoint other)
        {
            // Points at the same place but with different open flags are unequal, which also
            // separates polylines whose runs split differently.
            return Point.Equals(other.Point) && IsOpen == other.IsOpen;
        }

        public override bool Equals(object other)
        {
            return other is GraphicsPolylinePoint polyline && Equals(polyline);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked, so the multiply wraps on overflow. The flag's hash keeps open and
                // closed points at the same place apart.
                return (Point.GetHashCode() * 397) ^ IsOpen.GetHashCode();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(GraphicsPolylinePoint left, GraphicsPolylinePoint right)
        {
            return left.Equals(right);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(GraphicsPolylinePoint left, GraphicsPolylinePoint right)
        {
            return !left.Equals(right);
        }
    }
}
