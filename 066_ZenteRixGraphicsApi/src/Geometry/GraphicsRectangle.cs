using System;
using System.Runtime.CompilerServices;
using ZenteRix.Graphics.Api.Extensions;

namespace ZenteRix.Graphics.Api.Geometry;

/// <summary>
/// A struct that stores horizontal and vertical intervals identifying rectangular shape.
/// </summary>
public struct GraphicsRectangle : IEquatable<GraphicsRectangle>
{
    /// <summary>
    /// A rectangle that lies at the origin with zero width and height.
    /// </summary>
    public static readonly GraphicsRectangle Empty = new();

    /// <summary>
    /// Creates a <see cref="GraphicsRectangle"/> object with the specified left, right, top, and bottom.
    /// </summary>
    /// <param name="left">X axis coordinate of the left side of the rectangle.</param>
    /// <param name="top">Y axis coordinate of the top side of the rectangle.</param>
    /// <param name="right">X axis coordinate of the right side of the rectangle.</param>
    /// <param name="bottom">Y axis coordinate of the bottom side of the rectangle.</param>
    public GraphicsRectangle(int left, int top, int right, int bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }

    /// <summary>
    /// Creates a rectangle with the specified top left point and the size.
    /// </summary>
    /// <param name="topLeft"><see cref="GraphicsPoint"/> object that represents the coordinates of the top left point.</param>
    /// <param name="size"><see cref="GraphicsSize"/> object that represents the size of the rectangle.</param>
    public GraphicsRectangle(GraphicsPoint topLeft, GraphicsSize size)
    {
        Left = topLeft.X;
        Top = topLeft.Y;
        // Right and Bottom are offsets from the top left point, so a negative size yields a
        // rectangle with Right below Left; other members normalise such corners when they need
        // ordered bounds.
        Right = Left + size.Width;
        Bottom = Top + size.Height;
    }

    /// <summary>
    /// The X axis coordinate of the left side of the rectangle.
    /// </summary>
    public int Left { get; private set; }

    /// <summary>
    /// The Y axis coordinate of the top side of the rectangle.
    /// </summary>
    public int Top { get; private set; }

    /// <summary>
    /// The X axis coordinate of the right side of the rectangle.
    /// </summary>
    public int Right { get; private set; }

    /// <summary>
    /// The Y axis coordinate of the bottom side of the rectangle.
    /// </summary>
    public int Bottom { get; private set; }

    /// <summary>
    /// The X axis coordinate of the left side of the rectangle.
    /// </summary>
    public int X
    {
        get => Left;
        set
        {
            // Right is recomputed from the old Width before Left moves, so the rectangle keeps its
            // width. Swapping the two lines would add the new offset twice, e.g. Left 10, Right
            // 30, X = 50 gives Right 70.
            Right = value + Width;
            Left = value;
        }
    }

    /// <summary>
    /// The Y axis coordinate of the top side of the rectangle.
    /// </summary>
    public int Y
    {
        get => Top;
        set
        {
            // Bottom must be set from the old Height before Top changes, so the height is
            // preserved when moving vertically.
            Bottom = value + Height;
            Top = value;
        }
    }

    /// <summary>
    /// The size of the rectangle.
    /// </summary>
    public GraphicsSize Size
    {
        get => new(Width, Height);
        set
        {
            // Resizing keeps the top left corner fixed and moves only Right and Bottom.
            Right = Left + value.Width;
            Bottom = Top + value.Height;
        }
    }

    /// <summary>
    /// The width of the rectangle.
    /// </summary>
    public int Width
    {
        get => Right - Left;
        set => Right = Left + value;
    }

    /// <summary>
    /// The height of the rectangle.
    /// </summary>
    public int Height
    {
        get => Bottom - Top;
        set => Bottom = Top + value;
    }

    /// <summary>
    /// Top left point of the rectangle.
    /// </summary>
    public GraphicsPoint TopLeft => new(Left, Top);

    /// <summary>
    /// Top right point of the rectangle.
    /// </summary>
    public GraphicsPoint TopRight => new(Right, Top);

    /// <summary>
    /// Bottom left point of the rectangle.
    /// </summary>
    public GraphicsPoint BottomLeft => new(Left, Bottom);

    /// <summary>
    /// Bottom right point of the rectangle.
    /// </summary>
    public GraphicsPoint BottomRight => new(Right, Bottom);

    /// <summary>
    /// Horizontal interval between the left and right sides of the rectangle.
    /// </summary>
    public GraphicsInterval HorizontalSide => new(Left, Right);

    /// <summary>
    /// Vertical interval between the top and bottom sides of the rectangle.
    /// </summary>
    public GraphicsInterval VerticalSide => new(Top, Bottom);

    /// <summary>
    /// Clamps the point inside the rectangle.
    /// </summary>
    /// <param name="point"><see cref="GraphicsPoint"/> object that specifies the shape to use to clamp the point.</param>
    /// <returns><see cref="GraphicsPoint"/> object that represents the coordinates of the clamped point.</returns>
    public GraphicsPoint Clamp(GraphicsPoint point)
    {
        // Corners are normalised first so that a rectangle with swapped sides still clamps
        // correctly; the stored fields are left untouched.
        GetNormalisedCorners(this, out var left, out var top, out var right, out var bottom);

        var cX = point.X;
        if (cX < left)
        {
            cX = left;
        }
        else if (cX > right)
        {
            cX = right;
        }

        var cY = point.Y;
        if (cY < top)
        {
            cY = top;
        }
        else if (cY > bottom)
        {
            cY = bottom;
        }
        return new GraphicsPoint(cX, cY);
    }

    /// <summary>
    /// Returns clamped line within the the shape.
    /// </summary>
    /// <param name="line"><see cref="GraphicsLine"/> object that specifies the shape to use to clamp the line.</param>
    /// <param name="clampedLine">The <see cref="GraphicsLine"/> object to fill with the clamped line.</param>
    /// <returns><see cref="bool"/> object that inidcates whether the clamp operation was successful or failed.</returns>
    public bool Clamp(GraphicsLine line, out GraphicsLine clampedLine)
    {
        GetNormalisedCorners(this, out var left, out var top, out var right, out var bottom);

        // Containment is inclusive on every side, so a point lying on an edge counts as inside.
        var isStartPointContained = Contains(left, top, right, bottom, line.Start.X, line.Start.Y);
        var isEndPointContained = Contains(left, top, right, bottom, line.End.X, line.End.Y);
        if (isStartPointContained && isEndPointContained)
        {
            clampedLine = line;
            return true;
        }

        // Holds the first side crossing found when both endpoints are outside, so that a later
        // side can pair with it to form the clipped segment.
        GraphicsPoint? firstSideIntersectPoint = null;
        var leftSide = new GraphicsLine(left, top, left, bottom);
        // Sides are tried in the order left, top, bottom, right; the first side that completes a
        // segment ends the search.
        if (GetClampedLine(line, isStartPointContained, isEndPointContained, leftSide, ref firstSideIntersectPoint, out clampedLine)) return true;

        var topSide = new GraphicsLine(left, top, right, top);
        if (GetClampedLine(line, isStartPointContained, isEndPointContained, topSide, ref firstSideIntersectPoint, out clampedLine)) return true;

        var bottomSide = new GraphicsLine(left, bottom, right, bottom);
        if (GetClampedLine(line, isStartPointContained, isEndPointContained, bottomSide, ref firstSideIntersectPoint, out clampedLine)) return true;

        var rightSide = new GraphicsLine(right, top, right, bottom);
        if (GetClampedLine(line, isStartPointContained, isEndPointContained, rightSide, ref firstSideIntersectPoint, out clampedLine)) return true;

        // Reached when the line never crosses the rectangle, or touches it at only one distinct
        // point.
        clampedLine = GraphicsLine.Zero;
        return false;
    }

    /// <summary>
    /// Checks whether the given point is contained within the the shape.
    /// </summary>
    /// <param name="point"><see cref="GraphicsPoint"/> object that specifies the point to use to check containment of it within the shape.</param>
    /// <returns>True if the point is contained within the shape otherwise false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Contains(GraphicsPoint point)
    {
        GetNormalisedCorners(this, out var left, out var top, out var right, out var bottom);
        return Contains(left, top, right, bottom, point.X, point.Y);
    }

    /// <summary>
    /// Inflates this Rectangle by the specified amount.
    /// </summary>
    /// <param name="horizontalAmount">The amount to inflate this Rectangle horizontally.</param>
    /// <param name="verticalAmount">The amount to inflate this Rectangle vertically.</param>
    public void Inflate(int horizontalAmount, int verticalAmount)
    {
        // Moving X and Y keeps the size, so the width and height then grow by twice the amount to
        // push out both opposite sides. For example, 10,10 to 20,20 inflated by 2 becomes 8,8 to
        // 22,22. A negative amount shrinks the rectangle.
        X -= horizontalAmount;
        Y -= verticalAmount;
        Width += horizontalAmount * 2;
        Height += verticalAmount * 2;
    }

    /// <summary>
    /// Compares <see cref="GraphicsRectangle"/> object with the specified <see cref="GraphicsRectangle"/> object.
    /// </summary>
    /// <param name="other">The <see cref="GraphicsRectangle"/> object to compare to this <see cref="GraphicsRectangle"/> object.</param>
    /// <returns>True if this <see cref="GraphicsRectangle"/> is equal to <paramref name="other"/> otherwise false.</returns>
    public bool Equals(GraphicsRectangle other) => Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;

    /// <summary>
    /// Compares <see cref="GraphicsRectangle"/> object with the specified <see cref="object"/> object.
    /// </summary>
    /// <param name="other">The <see cref="object"/> object to compare to this <see cref="GraphicsRectangle"/> object.</param>
    /// <returns>True if this <see cref="GraphicsRectangle"/> is equal to <paramref name="other"/> otherwise false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override bool Equals(object other) => other is GraphicsRectangle rectangle && Equals(rectangle);

    /// <summary>
    /// Returns a hash code for this <see cref="GraphicsRectangle"/> object.
    /// </summary>
    /// <returns>An integer that represents a hash code for this <see cref="GraphicsRectangle"/> object.</returns>
    public override int GetHashCode() => ((((Left * 397) ^ Top) * 397) ^ Right) * 397 ^ Bottom;

    /// <summary>
    /// Returns a <see cref="GraphicsRectangle"/> where top and left correspond to GetLeftTop() while bottom and right correspond to GetRightBottom().
    /// </summary>
    /// <param name="rect"><see cref="GraphicsRectangle"/> object to normalise.</param>
    /// <returns>A normalised <see cref="GraphicsRectangle"/> object.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static GraphicsRectangle Normalise(GraphicsRectangle rect)
    {
        GetNormalisedCorners(rect, out var left, out var top, out var right, out var bottom);
        // The object initialiser is used because it can reach the private setters directly.
        return new GraphicsRectangle { Left = left, Top = top, Right = right, Bottom = bottom };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool Contains(int left, int top, int right, int bottom, int x, int y) => x >= left && x <= right && y >= top && y <= bottom;

    private static bool GetClampedLine(GraphicsLine line, bool isStartPointContained, bool isEndPointContained, GraphicsLine side,
                                       ref GraphicsPoint? firstSideIntersectPoint, out GraphicsLine clampedLine)
    {
        var foundPoint = side.Intersect(line, out var intersectPoint);
        if (foundPoint)
        {
            if (isStartPointContained && intersectPoint != line.Start)
            {
                clampedLine = new GraphicsLine(line.Start, intersectPoint);
                return true;
            }

            if (isEndPointContained && intersectPoint != line.End)
            {
                clampedLine = new GraphicsLine(intersectPoint, line.End);
                return true;
            }

            // A second crossing that equals the first, such as a corner shared by two sides, is
            // ignored so the result is never a zero length line.
            if (firstSideIntersectPoint is not null && firstSideIntersectPoint != intersectPoint)
            {
                // The two crossings are ordered so that the clipped line runs in the same
                // direction as the input. Vertical lines are compared by Y, all others by X.
                if (line.IsVertical)
                {
                    if (line.Start.Y > line.End.Y)
                    {
                        clampedLine = new GraphicsLine(intersectPoint, firstSideIntersectPoint.Value);
                        return true;
                    }
                }
                else
                {
                    if ((line.Start.X > line.End.X) != (firstSideIntersectPoint.Value.X > intersectPoint.X))
                    {
                        clampedLine = new GraphicsLine(intersectPoint, firstSideIntersectPoint.Value);
                        return true;
                    }
                }
                clampedLine = new GraphicsLine(firstSideIntersectPoint.Value, intersectPoint);
                return true;
            }
            // The first crossing on a line with both ends outside is only remembered here; false
            // is returned so the caller goes on to the next side.
            firstSideIntersectPoint = intersectPoint;
        }
        clampedLine = GraphicsLine.Zero;
        return false;
    }

    /// <summary>
    /// Gives the smaller coordinate as left and top, whatever order the rectangle's sides were
    /// stored in.
    /// </summary>
    private static void GetNormalisedCorners(GraphicsRectangle rect, out int left, out int top, out int right, out int bottom)
    {
        if (rect.Left > rect.Right)
        {
            left = rect.Right;
            right = rect.Left;
        }
        else
        {
            left = rect.Left;
            right = rect.Right;
        }

        if (rect.Top > rect.Bottom)
        {
            top = rect.Bottom;
            bottom = rect.Top;
        }
        else
        {
            top = rect.Top;
            bottom = rect.Bottom;
        }
    }

    /// <summary>
    /// Compares two <see cref="GraphicsRectangle"/> objects.
    /// </summary>
    /// <param name="left">The left side <see cref="GraphicsRectangle"/> object of the equality operator.</param>
    /// <param name="right">The right side <see cref="GraphicsRectangle"/> object of the equality operator.</param>
    /// <returns>True if <paramref name="left"/> is equal to <paramref name="right"/> otherwise false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(GraphicsRectangle left, GraphicsRectangle right) => left.Equals(right);

    /// <summary>
    /// Compares two <see cref="GraphicsRectangle"/> objects.
    /// </summary>
    /// <param name="left">The left side <see cref="GraphicsRectangle"/> object of the inequality operator.</param>
    /// <param name="right">The right side <see cref="GraphicsRectangle"/> object of the inequality operator.</param>
    /// <returns>True if <paramref name="left"/> is not equal to <paramref name="right"/> otherwise false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(GraphicsRectangle left, GraphicsRectangle right) => !left.Equals(right);
}
