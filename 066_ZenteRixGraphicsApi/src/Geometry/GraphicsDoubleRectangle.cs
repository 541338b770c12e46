/*
 * Immutable axis-aligned rectangle with double coordinates, kept normalised so Left never exceeds
 * Right and Top never exceeds Bottom. Width and Height are therefore never negative. It clamps a
 * point into its area and clips a line segment to its area. Clipping tries the sides in a fixed
 * order (left, top, bottom, right) through GetClampedLine, and an intersection point found on one
 * side is carried into the later side checks. Equality compares the four edges with the Is
 * extension, and the hash is built from the exact edge values.
 */
using System;
using System.Runtime.CompilerServices;
using ZenteRix.Api;

namespace ZenteRix.Graphics.Api.Geometry
{
    public struct GraphicsDoubleRectangle : IEquatable<GraphicsDoubleRectangle>
    {
        /// <summary>
        /// Zero-size rectangle at the origin; because Contains uses inclusive bounds, the only
        /// point it contains is (0,0).
        /// </summary>
        public static readonly GraphicsDoubleRectangle Empty = new GraphicsDoubleRectangle(0.0d, 0.0d, 0.0d, 0.0d);

        public GraphicsDoubleRectangle(double left, double top, double right, double bottom)
        {
            // All construction goes through normalisation, so swapped corners describe the same
            // rectangle: (10, 5, 2, 1) gives Left 2, Top 1, Right 10, Bottom 5.
            GetNormalisedCorners(left, top, right, bottom,
                out double normalisedLeft, out double normalisedTop, out double normalisedRight, out double normalisedBottom);
            Left = normalisedLeft;
            Top = normalisedTop;
            Right = normalisedRight;
            Bottom = normalisedBottom;
        }

        public double Left { get; }

        public double Top { get; }

        public double Right { get; }

        public double Bottom { get; }

        public double X => Left;

        public double Y => Top;

        public double Width => Right - Left; // Normalised, so cannot be negative.

        public double Height => Bottom - Top; // Normalised, so cannot be negative.

        public GraphicsDoublePoint TopLeft => new GraphicsDoublePoint(Left, Top);

        public GraphicsDoublePoint TopRight => new GraphicsDoublePoint(Right, Top);

        public GraphicsDoublePoint BottomLeft => new GraphicsDoublePoint(Left, Bottom);

        public GraphicsDoublePoint BottomRight => new GraphicsDoublePoint(Right, Bottom);

        public GraphicsDoubleInterval HorizontalSide => new GraphicsDoubleInterval(Left, Right);

        public GraphicsDoubleInterval VerticalSide => new GraphicsDoubleInterval(Top, Bottom);

        /// <summary>
        /// Clamps each axis independently against the inclusive edges, so a point inside is
        /// returned unchanged. Example: for (0,0,10,10), point (-3,15) becomes (0,10).
        /// </summary>
        public GraphicsDoublePoint Clamp(GraphicsDoublePoint point)
        {
            var clampedX = point.X;
            if (clampedX < Left)
            {
                clampedX = Left;
            }
            else if (clampedX > Right)
            {
                clampedX = Right;
            }

            var clampedY = point.Y;
            if (clampedY < Top)
            {
                clampedY = Top;
            }
            else if (clampedY > Bottom)
            {
                clampedY = Bottom;
            }

            return new GraphicsDoublePoint(clampedX, clampedY);
        }

        /// <summary>
        /// Returns true with the part of the segment inside the rectangle, or false with
        /// GraphicsDoubleLine.Zero when no side produces a piece. Endpoints on an edge count as
        /// inside, because Contains is inclusive.
        /// </summary>
        public bool Clamp(GraphicsDoubleLine line, out GraphicsDoubleLine clampedLine)
        {
            var containsStartPoint = Contains(line.Start);
            var containsEndPoint = Contains(line.End);
            if (containsStartPoint && containsEndPoint)
            {
                clampedLine = line;
                return true;
            }

            // Shared across the four side checks: the first side hit is stored here so a later
            // side can pair with it when both endpoints lie outside.
            GraphicsDoublePoint? firstSideIntersectPoint = null;

            var leftSide = new GraphicsDoubleLine(Left, Top, Left, Bottom);
            if (GetClampedLine(line, containsStartPoint, containsEndPoint,
                    leftSide, ref firstSideIntersectPoint, out clampedLine))
            {
                return true;
            }

            var topSide = new GraphicsDoubleLine(Left, Top, Right, Top);
            if (GetClampedLine(line, containsStartPoint, containsEndPoint,
                    topSide, ref firstSideIntersectPoint, out clampedLine))
            {
                return true;
            }

            var bottomSide = new GraphicsDoubleLine(Left, Bottom, Right, Bottom);
            if (GetClampedLine(line, containsStartPoint, containsEndPoint,
                    bottomSide, ref firstSideIntersectPoint, out clampedLine))
            {
                return true;
            }

            var rightSide = new GraphicsDoubleLine(Right, Top, Right, Bottom);
            if (GetClampedLine(line, containsStartPoint, containsEndPoint,
                    rightSide, ref firstSideIntersectPoint, out clampedLine))
            {
                return true;
            }

            clampedLine = GraphicsDoubleLine.Zero;
            return false;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Contains(GraphicsDoublePoint point)
        {
            return (point.X >= Left) && (point.X <= Right) && (point.Y >= Top) && (point.Y <= Bottom);
        }

        /// <summary>
        /// Moves each edge outward by the given amount, or inward when the amount is negative.
        /// (0,0,10,10) inflated by (2,3) gives (-2,-3,12,13). Shrinking past the centre is
        /// reordered by the constructor: with -6 horizontally, newLeft is 6 and right is 6+10-12=4,
        /// which gives Left 4 and Right 6.
        /// </summary>
        public GraphicsDoubleRectangle Inflate(int horizontalAmount, int verticalAmount)
        {
            var newLeft = X - horizontalAmount;
            var newTop = Y - verticalAmount;
            return new GraphicsDoubleRectangle(newLeft, newTop,
                newLeft + Width + (horizontalAmount * 2), newTop + Height + (verticalAmount * 2));
        }

        public bool Equals(GraphicsDoubleRectangle other)
        {
            return Left.Is(other.Left) &&
                   Top.Is(other.Top) &&
                   Right.Is(other.Right) &&
                   Bottom.Is(other.Bottom);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object other)
        {
            return other is GraphicsDoubleRectangle rectangle && Equals(rectangle);
        }

        public override int GetHashCode()
        {
            // Unchecked, so the multiply-by-397 and XOR steps wrap on overflow instead of
            // throwing.
            unchecked
            {
                var hashCode = Left.GetHashCode();
                hashCode = (hashCode * 397) ^ Top.GetHashCode();
                hashCode = (hashCode * 397) ^ Right.GetHashCode();
                hashCode = (hashCode * 397) ^ Bottom.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Handles one side. With no reported intersection, it returns false and leaves
        /// firstSideIntersectPoint as it was. If an inside endpoint exists and differs from the
        /// hit, the piece runs from that endpoint to the hit. Otherwise a hit from an earlier side
        /// that differs from this one completes the piece. If not, this hit is recorded and false
        /// is returned, so the caller tries the next side.
        /// </summary>
        private static bool GetClampedLine(GraphicsDoubleLine line, bool isStartPointContained, bool isEndPointContained,
            GraphicsDoubleLine side, ref GraphicsDoublePoint? firstSideIntersectPoint,
            out GraphicsDoubleLine clampedLine)
        {
            if (side.Intersect(line, out var point))
            {
                if (isStartPointContained && point != line.Start)
                {
                    clampedLine = new GraphicsDoubleLine(line.Start, point);
                    return true;
                }

                if (isEndPointContained && point != line.End)
                {
                    clampedLine = new GraphicsDoubleLine(point, line.End);
                    return true;
                }

                // The two hits are ordered to follow the input line's direction. For a vertical
                // line the top hit is found before the bottom hit, so an upward line (Start.Y >
                // End.Y) is returned bottom to top. Example: (-5,5)→(15,5) against (0,0,10,10)
                // hits the left side at (0,5) and the right side at (10,5). Both X-direction tests
                // are false, so the result is (0,5)→(10,5).
                if (firstSideIntersectPoint is { } firstPoint && firstPoint != point)
                {
                    if (line.IsVertical)
                    {
                        if (line.Start.Y > line.End.Y)
                        {
                            clampedLine = new GraphicsDoubleLine(point, firstPoint);
                            return true;
                        }
                    }
                    else if ((line.Start.X > line.End.X) != (firstPoint.X > point.X))
                    {
                        clampedLine = new GraphicsDoubleLine(point, firstPoint);
                        return true;
                    }

                    clampedLine = new GraphicsDoubleLine(firstPoint, point);
                    return true;
                }

                // Only reached for the first usable hit, or for a hit equal to the stored one,
                // which keeps the earlier point.
                firstSideIntersectPoint = point;
            }

            clampedLine = GraphicsDoubleLine.Zero;
            return false;
        }

        /// <summary>
        /// Swaps each coordinate pair independently, and only when reversed. Equal values are kept
        /// as given.
        /// </summary>
        private static void GetNormalisedCorners(double left, double top, double right, double bottom,
            out double normalisedLeft, out double normalisedTop, out double normalisedRight, out double normalisedBottom)
        {
            normalisedLeft = left;
            normalisedRight = right;

            if (left > right)
            {
                normalisedLeft = right;
                normalisedRight = left;
            }

            normalisedTop = top;
            normalisedBottom = bottom;

            if (top > bottom)
            {
                normalisedTop = bottom;
                normalisedBottom = top;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(GraphicsDoubleRectangle left, GraphicsDoubleRectangle right)
        {
            return left.Equals(right);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(GraphicsDoubleRectangle left, GraphicsDoubleRectangle right)
        {
            return !left.Equals(right);
        }
    }
}
