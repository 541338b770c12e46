using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZenteRix.Graphics.Api.Geometry;

/// <summary>
/// Class that represents a polyline composed of lines without bulges.
/// </summary>
/// <remarks>
/// This is convenience class that makes it current time simpler to implement polyline but it is a bit slower when it is required to support bulges.
/// </remarks>
public sealed class GraphicsSimplePolyline : GraphicsPolylineBase, IEquatable<GraphicsSimplePolyline>
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public GraphicsSimplePolyline()
    { }

    /// <summary>
    /// Constructor that accepts the list of <see cref="GraphicsPolylinePoint"/> points.
    /// </summary>
    /// <param name="list">List of <see cref="GraphicsPolylinePoint"/> points that make up the <see cref="GraphicsPolylineBase"/> object.</param>
    public GraphicsSimplePolyline(IEnumerable<GraphicsPolylinePoint> list)
        : base(list)
    {
    }

    /// <summary>
    /// Compares <see cref="GraphicsSimplePolyline"/> object with the specified <see cref="GraphicsSimplePolyline"/> object.
    /// </summary>
    /// <param name="other">The <see cref="GraphicsSimplePolyline"/> object to compare to this <see cref="GraphicsSimplePolyline"/> object.</param>
    /// <returns>True if this <see cref="GraphicsSimplePolyline"/> is equal to <paramref name="other"/> otherwise false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Equals(GraphicsSimplePolyline other) => base.Equals(other);

    /// <summary>
    /// Compares <see cref="GraphicsSimplePolyline"/> object with the specified <see cref="object"/> object.
    /// </summary>
    /// <param name="other">The <see cref="object"/> object to compare to this <see cref="GraphicsSimplePolyline"/> object.</param>
    /// <returns>True if this <see cref="GraphicsSimplePolyline"/> is equal to <paramref name="other"/> otherwise false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override bool Equals(object other) => other is GraphicsSimplePolyline polyline && Equals(polyline);

    /// <summary>
    /// Returns a hash code for this <see cref="GraphicsSimplePolyline"/> object.
    /// </summary>
    /// <returns>An integer that represents a hash code for this <see cref="GraphicsSimplePolyline"/> object.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override int GetHashCode() => Items.Aggregate(0, (current, p) => current ^ p.GetHashCode());

    /// <summary>
    /// Null checks come before Equals, so two null operands are equal and a null left operand is
    /// never dereferenced.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(GraphicsSimplePolyline left, GraphicsSimplePolyline right)
    {
        if (ReferenceEquals(left, right))
        {
            return true;
        }

        if (left is null)
        {
            return false;
        }

        return left.Equals(right);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(GraphicsSimplePolyline left, GraphicsSimplePolyline right)
    {
        if (ReferenceEquals(left, right))
        {
            return false;
        }

        if (left is null)
        {
            return true;
        }

        return !left.Equals(right);
    }

    /// <summary>
    /// A line is appended as one or two points. When its start differs from the last stored point,
    /// that start is added with the flag set to true, marking a break in the path.
    /// </summary>
    protected override void AddLine(GraphicsLine line)
    {
        var start = line.Start;
        var end = line.End;

        if (Items.Count == 0)
        {
            Add(start, false);
            Add(end, false);
        }
        else
        {
            var lastPoint = Items[^1];
            var prevPoint = lastPoint.Point;
            if (start != prevPoint)
            {
                Add(start, true);
                Add(end, false);
            }
            else
            {
                // A zero length line that begins at the last point adds nothing, so no duplicate
                // point is stored.
                if (line.IsPoint)
                {
                    return;
                }

                // Both branches add the end point in the same way, so the point count has no
                // effect on the result.
                if (Items.Count == 1)
                {
                    Add(end, false);
                }
                else
                {
                    Add(end, false);
                }
            }
        }
    }
}
