/*
 * Converts System.Drawing and WPF points and rectangles into the library's integer GraphicsPoint
 * and GraphicsRectangle, and turns a pixel point into a WPF point; each method is a stateless
 * one-line conversion.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Graphics.Api.Extensions;

/// <summary>
/// Geometry extensions.
/// </summary>
public static class GeometryExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static GraphicsPoint ToGraphics(this Point point)
    {
        return new GraphicsPoint(point.X, point.Y);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static GraphicsRectangle ToGraphics(this Rectangle rectangle)
    {
        return new GraphicsRectangle(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static GraphicsPoint ToGraphics(this System.Windows.Point point)
    {
        // The casts truncate toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
        return new GraphicsPoint((int)point.X, (int)point.Y);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static GraphicsRectangle ToGraphics(this System.Windows.Rect rectangle)
    {
        // Edges are passed rather than position and size, so Rect(1, 2, 3, 4) gives right 4 and
        // bottom 6.
        return new GraphicsRectangle((int)rectangle.Left, (int)rectangle.Top, (int)rectangle.Right, (int)rectangle.Bottom);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static System.Windows.Point ToWindows(this Point point, double pixelsPerDip)
    {
        // Dividing by pixelsPerDip turns pixels into device-independent units, so X 150 at 1.5
        // becomes 100.
        return new System.Windows.Point(point.X / pixelsPerDip, point.Y / pixelsPerDip);
    }
}
