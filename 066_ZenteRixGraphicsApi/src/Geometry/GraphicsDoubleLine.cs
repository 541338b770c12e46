using System;
using System.Runtime.CompilerServices;
using ZenteRix.Api;

namespace ZenteRix.Graphics.Api.Geometry
{
    /// <summary>
    /// Represents an immutable line in the double precision floating-point coordinate space.
    /// </summary>
    public struct GraphicsDoubleLine : IEquatable<GraphicsDoubleLine>
    {
        /// <summary>
        /// Default value: both ends at (0,0), so IsPoint is true.
        /// </summary>
        public static readonly GraphicsDoubleLine Zero;

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsDoubleLine"/> structure.
        /// </summary>
        public GraphicsDoubleLine(double startX, double startY, double endX, double endY)
            : this(new GraphicsDoublePoint(startX, startY), new GraphicsDoublePoint(endX, endY))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsDoubleLine"/> structure.
        /// </summary>
        public GraphicsDoubleLine(GraphicsDoublePoint start, GraphicsDoublePoint end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// Gets ending point.
        /// </summary>
        public GraphicsDoublePoint End { get; }

        /// <summary>
        /// Gets a value indicating whether line is a point.
        /// </summary>
        public bool IsPoint => Start == End;

        /// <summary>
        /// Gets a value indicating whether line is horizontal.
        /// </summary>
        public bool IsHorizontal
        {
            get
            {
                // A degenerate line, where start equals end, is neither horizontal nor vertical.
                if (ExtendedMath.Is(Start.Y, End.Y))
                {
                    return ExtendedMath.IsNot(Start.X, End.X);
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether line is vertical.
        /// </summary>
        public bool IsVertical
        {
            get
            {
                if (ExtendedMath.Is(Start.X, End.X))
                {
                    return ExtendedMath.IsNot(Start.Y, End.Y);
                }

                return false;
            }
        }

        /// <summary>
        /// Gets point where line starts.
        /// </summary>
        public GraphicsDoublePoint Start { get; }

        /// <summary>
        /// Gets the length of the line.
        /// </summary>
        public double Length
        {
            get
            {
                var dx = End.X - Start.X;
                var dy = End.Y - Start.Y;
                return Math.Sqrt(dx * dx + dy * dy);
            }
        }

        /// <summary>
        /// Gets the distance between point and the nearest point on the segment.
        /// </summary>
        /// <param name="pt">Point.</param>
        public double DistanceTo(GraphicsDoublePoint pt)
        {
            // Handled up front because the projection below divides by the squared length, which
            // would be zero.
            if (IsPoint)
            {
                return pt.DistanceTo(Start);
            }

            GraphicsDoublePoint v = Start, w = End, p;
            var l2 = (w.X - v.X) * (w.X - v.X) + (w.Y - v.Y) * (w.Y - v.Y);
            // t is the projection of pt onto the segment as a fraction of its length; it is
            // clamped to the ends below. Example: from (0,0) to (10,0), pt (3,4) gives t = 0.3,
            // and the distance is 4.
            var t = ((pt.X - v.X) * (w.X - v.X) + (pt.Y - v.Y) * (w.Y - v.Y)) / l2;
            if (t < 0)
            {
                p = v;
            }
            else if (t > 1)
            {
                p = w;
            }
            else
            {
                p = new GraphicsDoublePoint(v.X + t * (w.X - v.X), v.Y + t * (w.Y - v.Y));
            }

            return Math.Sqrt((pt.X - p.X) * (pt.X - p.X) + (pt.Y - p.Y) * (pt.Y - p.Y));
        }

        /// <summary>
        /// Determines whether this line equals another line.
        /// </summary>
        public bool Equals(GraphicsDoubleLine other)
        {
            return Start == other.Start && End == other.End;
        }

        /// <summary>
        /// Determines whether this double line equals another object.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object other)
        {
            if (!(other is GraphicsDoubleLine))
            {
                return false;
            }

            return Equals((GraphicsDoubleLine)other);
        }

        /// <summary>
        /// Gets hash code.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (End.GetHashCode() * 397) ^ Start.GetHashCode();
            }
        }

        /// <summary>
        /// Checks whether two segments intersect.
        /// </summary>
        /// <param name="line">Other segment.</param>
        /// <param name="point">Intersection point.</param>
        public bool Intersect(GraphicsDoubleLine line, out GraphicsDoublePoint point)
        {
            var r_px = End.X - Start.X;
            var r_py = End.Y - Start.Y;
            var s_px = line.End.X - line.Start.X;
            var s_py = line.End.Y - line.Start.Y;

            double denom = r_py * s_px - r_px * s_py;

            // Parallel or collinear segments, including overlapping ones, report no intersection
            // and set point to Origin.
            if (Math.Abs(denom) < double.Epsilon)
            {
                point = GraphicsDoublePoint.Origin;
                return false;
            }

            var u = ((Start.X - line.Start.X) * s_py + (line.Start.Y - Start.Y) * s_px) / denom;
            var t = ((line.Start.X - Start.X) * r_py + (Start.Y - line.Start.Y) * r_px) / (-denom);

            // The point on the infinite lines is returned even when the result is false, that is,
            // when it lies outside either segment.
            point = new GraphicsDoublePoint(
                Start.X + r_px * u,
                Start.Y + r_py * u);

            return u >= 0 && u <= 1 && t >= 0 && t <= 1;
        }

        /// <summary>
        /// Check if point is on line.
        /// </summary>
        public bool IsPointOnLine(GraphicsDoublePoint point)
        {
            var d1 = point.DistanceTo(Start);
            var d2 = point.DistanceTo(End);

            // The sum is compared with the shared tolerance, so rounding in the distances does
            // not make this false.
            return ExtendedMath.Is(d1 + d2, Length);
        }

        public GraphicsDoublePoint PointOnLine(double param)
        {
            // Vertical and horizontal lines are handled apart; for a vertical line the slope below
            // would divide by zero.
            if (ExtendedMath.Is(Start.X, End.X))
            {
                var dy = (End.Y - Start.Y) * param;
                return new GraphicsDoublePoint(Start.X, Start.Y + dy);
            }

            if (ExtendedMath.Is(Start.Y, End.Y))
            {
                var dx = (End.X - Start.X) * param;
                return new GraphicsDoublePoint(Start.X + dx, Start.Y);
            }

            // Same result as Start + (End - Start) * param, computed through the slope. Example:
            // from (0,0) to (4,2) with param 0.5 gives (2,1).
            var x = End.X - Start.X;
            var k = (End.Y - Start.Y) / x;

            var deltaX = x * param;
            var deltaY = deltaX * k;
            return new GraphicsDoublePoint(
                Start.X + deltaX,
                Start.Y + deltaY);
        }

        /// <summary>
        /// Line equality operator.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(GraphicsDoubleLine left, GraphicsDoubleLine right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Line inequality operator.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(GraphicsDoubleLine left, GraphicsDoubleLine right)
        {
            return !left.Equals(right);
        }
    }
}
