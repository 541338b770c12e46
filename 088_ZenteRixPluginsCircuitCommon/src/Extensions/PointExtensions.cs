using System.Windows;

namespace ZenteRix.Plugins.Circuit.Common.Extensions;

/// <summary>
///     Extensions for the Point class
/// </summary>
public static class PointExtensions
{
    private const double DegreesToRadians = Math.PI / 180.0;

    /// <summary>
    ///     Gets the angle between the points. Result may be +ve to -ve.
    /// </summary>
    /// <param name="point1">The first point</param>
    /// <param name="point2">The second point</param>
    /// <returns></returns>
    public static double GetAngle(this Point point1, Point point2)
    {
        // Result is in degrees, in the range -180 to 180, measured from point2 towards point1. For
        // example, point1 (0,1) and point2 (0,0) give 90.
        return Math.Atan2(point1.Y - point2.Y, point1.X - point2.X) * 180 / Math.PI;
    }

    /// <summary>
    ///     Cribbed from http://stackoverflow.com/questions/1459368/snap-point-to-a-line-java
    /// </summary>
    /// <param name="p"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public static Point GetClosestPointOnLine(this Point p, Point start, Point end)
    {
        // A zero-length segment has no direction, so return start rather than dividing by zero
        // below.
        var length = (start - end).LengthSquared;
        if (length.Equals(0))
        {
            return start;
        }

        var difference = end - start;
        // WPF Vector * Vector is the dot product, so u is the projection of p along the segment as
        // a fraction of its length. For example, start (0,0), end (10,0) and p (4,3) give u =
        // 40/100 = 0.4, which snaps to (4,0).
        var u = ((p - start) * difference) / length;

        // Values of u outside 0..1 lie beyond the segment ends, so they clamp to the nearest end.
        if (u < 0)
        {
            return start;
        }

        if (u > 1)
        {
            return end;
        }

        return start + u * difference;
    }

    /// <summary>
    ///     Returns the squared distance between the two points
    /// </summary>
    /// <param name="point1"></param>
    /// <param name="point2"></param>
    /// <returns></returns>
    public static double GetDistance(this Point point1, Point point2)
    {
        // The squared length skips the square root and keeps the same ordering when distances are
        // compared.
        return (point1 - point2).LengthSquared;
    }

    /// <summary>
    ///     Returns the sum of the squared distances between consecutive points.
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    public static double GetDistance(this List<Point> points)
    {
        var count = points.Count;
        var result = 0.0;
        // Fewer than two points give 0.
        if (count > 1)
        {
            var first = points[0];
            for (var i = 1; i < count; i++)
            {
                var p2 = points[i];
                // This sums the squared length of each step, not the square of the total path
                // length. For example, (0,0), (3,4), (6,8) give 25 + 25 = 50, while the squared
                // total is 100.
                result += GetDistance(first, p2);
                first = p2;
            }
        }

        return result;
    }

    /// <summary>
    ///     Get the minimum X and Y of the given points
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    public static Point GetMinimumXY(this List<Point> points)
    {
        if (points == null || points.Count == 0)
        {
            // A null or empty list returns the origin, which looks the same as a real minimum at
            // (0,0).
            return new Point(0, 0);
        }

        var minimumXY = new Point(points[0].X, points[0].Y);
        for (var i = 1; i < points.Count; i++)
        {
            if (points[i].X < minimumXY.X)
            {
                minimumXY.X = points[i].X;
            }

            if (points[i].Y < minimumXY.Y)
            {
                minimumXY.Y = points[i].Y;
            }
        }

        return new Point(minimumXY.X, minimumXY.Y);
    }

    /// <summary>
    ///     Gets the size of the Rect enclosing all the given points
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    public static Size GetSize(this ICollection<Point> points)
    {
        if (points == null || points.Count == 0)
        {
            return new Size(0, 0);
        }

        // The extremes are seeded so the first point replaces both corners. A single point gives a
        // size of 0 by 0.
        var minCoord = new Point(double.MaxValue, double.MaxValue);
        var maxCoord = new Point(double.MinValue, double.MinValue);

        foreach (var p in points)
        {
            minCoord.X = minCoord.X < p.X ? minCoord.X : p.X;
            minCoord.Y = minCoord.Y < p.Y ? minCoord.Y : p.Y;
            maxCoord.X = maxCoord.X > p.X ? maxCoord.X : p.X;
            maxCoord.Y = maxCoord.Y > p.Y ? maxCoord.Y : p.Y;
        }

        return new Size(maxCoord.X - minCoord.X, maxCoord.Y - minCoord.Y);
    }

    /// <summary>
    ///     Restrict the coords of this point to the given area
    /// </summary>
    /// <param name="point"></param>
    /// <param name="area"></param>
    /// <returns></returns>
    public static Point Limit(this Point point, Rect area)
    {
        var result = new Point(point.X, point.Y);
        if (point.X < area.Left)
        {
            // area.X is the same as area.Left.
            result.X = area.X;
        }
        else if (point.X > area.Right)
        {
            result.X = area.Right;
        }

        if (point.Y < area.Top)
        {
            result.Y = area.Top;
        }
        else if (point.Y > area.Bottom)
        {
            result.Y = area.Bottom;
        }

        return result;
    }

    /// <summary>
    ///     Rotate this point about 0,0
    /// </summary>
    /// <param name="point"></param>
    /// <param name="degrees"></param>
    /// <returns></returns>
    public static Point RotatePoint(this Point point, double degrees)
    {
        // The standard rotation matrix is counterclockwise for y-up axes. With WPF's y-down screen
        // axes, a positive angle appears clockwise. For example, (1,0) rotated by 90 gives about
        // (0,1), because the cosine is not exactly zero.
        var angleInRads = degrees * DegreesToRadians;
        var cosTheta = Math.Cos(angleInRads);
        var sinTheta = Math.Sin(angleInRads);
        return new Point(point.X * cosTheta - point.Y * sinTheta, point.X * sinTheta + point.Y * cosTheta);
    }

    /// <summary>
    ///     Rotates all the given points
    /// </summary>
    /// <param name="points"></param>
    /// <param name="degrees"></param>
    /// <returns></returns>
    public static List<Point> RotatePoints(this IEnumerable<Point> points, double degrees)
    {
        // Cosine and sine are computed once and reused for every point.
        var angleInRads = degrees * DegreesToRadians;
        var cos = Math.Cos(angleInRads);
        var sin = Math.Sin(angleInRads);
        return
            points.Select(p => new { p, x = p.X * cos - p.Y * sin })
                .Select(t => new { t, y = t.p.X * sin + t.p.Y * cos })
                .Select(t => new Point(t.t.x, t.y))
                .ToList();
    }

    /// <summary>
    ///     Translate this point by the specified offset
    /// </summary>
    /// <param name="p"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public static Point TranslatePoint(this Point p, Point offset)
    {
        return new Point(p.X + offset.X, p.Y + offset.Y);
    }

    /// <summary>
    ///     Translates all the given points by the specified offset
    /// </summary>
    /// <param name="points"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public static IEnumerable<Point> TranslatePoints(this IEnumerable<Point> points, Point offset)
    {
        // A zero offset returns the same sequence instance. Otherwise the result is lazy, so it is
        // re-evaluated on each enumeration.
        return (offset.X == 0 && offset.Y == 0) ? points : points.Select(p => p.TranslatePoint(offset));
    }
}
