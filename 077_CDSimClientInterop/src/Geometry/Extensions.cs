/*
 * Extension helpers that take a rectangle's left and right or top and bottom edges as a pair, and
 * find the midpoint of such a pair.
 */
using System.Drawing;

namespace CDSimClient.Interop.Geometry;

internal static class Extensions
{
    public static (int Left, int Right) HorizontalSide(this Rectangle rectangle)
    {
        return (rectangle.Left, rectangle.Right);
    }

    public static int Middle(this (int first, int second) interval)
    {
        // Integer division truncates, so (3, 8) gives 5.
        return (interval.first + interval.second) / 2;
    }

    public static (int Top, int Bottom) VerticalSide(this Rectangle rectangle)
    {
        return (rectangle.Top, rectangle.Bottom);
    }
}
