/*
 * Directed segment between two integer points. Start and End are kept as given, so (a,b) and (b,a)
 * are not equal. It computes length, distance to a point, intersection with another segment, an
 * exact on-segment test, and a point at a fractional position. A segment with equal ends is
 * treated as a point: it is neither horizontal nor vertical.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZenteRix.Graphics.Api.Geometry
{
    public struct GraphicsLine : IEquatable<GraphicsLine>
    {
        public static readonly GraphicsLine Zero = new GraphicsLine(0, 0, 0, 0);

        public GraphicsLine(int startX, int startY, int endX, int endY) : this(new GraphicsPoint(startX, startY),
            new GraphicsPoint(endX, endY))
        {
        }

        public GraphicsLine(GraphicsPoint start, GraphicsPoint end)
        {
            Start = start;
            End = end;
        }

        public GraphicsPoint End { get; }

        public bool IsPoint => Start == End;

        public bool IsHorizontal => Start.Y == End.Y && Start.X != End.X;

        public bool IsVertical => Start.X == End.X && Start.Y != End.Y;

        public GraphicsPoint Start { get; }

        public double Length
        {
            get
            {
                var dx = (End.X - Start.X);
                var dy = (End.Y - Start.Y);
                return Math.Sqrt((dx * dx) + (dy * dy));
            }
        }

        /// <summary>
        /// Projects pt onto the segment's line and takes t as the fraction along Start→End. For
        /// t&lt;0 the nearest point is Start, for t&gt;1 it is End, otherwise it is the foot of the
        /// projection. Example: (0,0)-(10,0) with pt (5,3) gives t=0.5 and distance 3. With pt
        /// (-4,3), t=-0.4 and the distance to Start is 5. The IsPoint branch avoids dividing by a
        /// zero l2.
        /// </summary>
        public double DistanceTo(GraphicsPoint pt)
        {
            if (IsPoint)
            {
                return pt.DistanceTo(Start);
            }

            var v = Start;
            var w = End;

            // Return minimum distance between line segment vw and point pt
            double dX = w.X - v.X;
            double dY = w.Y - v.Y;
            var l2 = dX * dX + dY * dY;

            var t = ((pt.X - v.X) * dX + (pt.Y - v.Y) * dY) / l2;

            if (t < 0)
            {
                dX = pt.X - v.X;
                dY = pt.Y - v.Y;
            }
            else if (t > 1)
            {
                dX = pt.X - w.X;
                dY = pt.Y - w.Y;
            }
            else
            {
                dX = pt.X - (v.X + t * dX);
                dY = pt.Y - (v.Y + t * dY);
            }

            return Math.Sqrt(dX * dX + dY * dY);
        }

        public bool Equals(GraphicsLine other)
        {
            return Start.Equals(other.Start) && End.Equals(other.End);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object other)
        {
            return other is GraphicsLine line && Equals(line);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (End.GetHashCode() * 397) ^ Start.GetHashCode();
            }
        }

        /// <summary>
        /// Works in float. s is the cross product of the two directions. t1 and t2 are the
        /// positions of the crossing along this line and along the other. Example: (0,0)-(10,0)
        /// with (5,-5)-(5,5) gives s=-100, t1=0.5, t2=0.5 and point (5,0). The point is rounded and
        /// assigned even when the result is false. True only when both parameters fall in [0,1], so
        /// touching at an endpoint counts.
        /// </summary>
        public bool Intersect(GraphicsLine line, out GraphicsPoint point)
        {
            float dx1 = End.X - Start.X;
            float dy1 = End.Y - Start.Y;
            float dx2 = line.End.X - line.Start.X;
            float dy2 = line.End.Y - line.Start.Y;
            var s = dy1 * dx2 - dx1 * dy2;

            // Single.Epsilon is the smallest positive float, so only an s of exactly zero
            // (parallel or collinear directions) takes this branch.
            if (Math.Abs(s) < Single.Epsilon)
            {
                point = GraphicsPoint.Origin;
                return false;
            }

            var t1 = (((Start.X - line.Start.X) * dy2) + (line.Start.Y - Start.Y) * dx2) / s;
            var t2 = (((line.Start.X - Start.X) * dy1) + (Start.Y - line.Start.Y) * dx1) / -s;

            point = new GraphicsPoint(
                (int)Math.Round(Start.X + (dx1 * t1)),
                (int)Math.Round(Start.Y + (dy1 * t1))
            );

            return t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1;
        }

        /// <summary>
        /// Uses an exact integer collinearity and bounds test, so only points lying exactly on
        /// the segment pass.
        /// </summary>
        public bool IsPointOnLine(GraphicsPoint point)
        {
            // Widening to long keeps the products from overflowing int. The following min/max
            // checks limit the test to the segment rather than the infinite line.
            var cross = ((long)point.X - Start.X) * ((long)End.Y - Start.Y) -
                        ((long)point.Y - Start.Y) * ((long)End.X - Start.X);
            return cross == 0 &&
                   point.X >= Math.Min(Start.X, End.X) && point.X <= Math.Max(Start.X, End.X) &&
                   point.Y >= Math.Min(Start.Y, End.Y) && point.Y <= Math.Max(Start.Y, End.Y);
        }

        /// <summary>
        /// Parameter 0 maps to Start and 1 to End. Each offset is truncated toward zero before
        /// being added. Example: (0,0)-(10,5) at 0.5 gives x 5, y 2.5, truncated to (5,2).
        /// </summary>
        public GraphicsPoint PointOnLine(double param)
        {
            if (Start.X == End.X)
            {
                var deltaY = (End.Y - Start.Y) * param;
                return new GraphicsPoint(Start.X, Start.Y + (int)deltaY);
            }

            if (Start.Y == End.Y)
            {
                var deltaX = (End.X - Start.X) * param;
                return new GraphicsPoint(Start.X + (int)deltaX, Start.Y);
            }

            double lineLength = End.X - Start.X;
            // lineLength is a double, so this is a floating-point division, not integer division.
            var slope = (End.Y - Start.Y) / lineLength;
            var x = lineLength * param;
            var y = x * slope;
            return new GraphicsPoint(Start.X + (int)x, Start.Y + (int)y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(GraphicsLine left, GraphicsLine right)
        {
            return left.Equals(right);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(GraphicsLine left, GraphicsLine right)
        {
            return !left.Equals(right);
        }
    }
}
