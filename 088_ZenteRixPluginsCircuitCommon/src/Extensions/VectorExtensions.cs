using System.Windows;

namespace ZenteRix.Plugins.Circuit.Common.Extensions;

/// <summary>
///     Extension class to rotate a vector through a given angle
/// </summary>
public static class VectorExtensions
{
    private const double DegToRad = Math.PI / 180.0;
    /// <summary>
    /// Rotate this vector by degrees (-ve values means clockwise)
    /// </summary>
    /// <param name="v"></param>
    /// <param name="degrees"></param>
    /// <returns></returns>
    public static Vector Rotate(this Vector v, double degrees)
    {
        return v.RotateRadians(degrees * DegToRad);
    }

    /// <summary>
    /// Rotate this vector by radians (-ve values means clockwise).
    /// </summary>
    /// <param name="v"></param>
    /// <param name="radians"></param>
    /// <returns></returns>
    public static Vector RotateRadians(this Vector v, double radians)
    {
        // This uses the same counterclockwise matrix as PointExtensions.RotatePoint. For example,
        // (1,0) rotated by pi/2 radians gives about (0,1).
        var ca = Math.Cos(radians);
        var sa = Math.Sin(radians);
        return new Vector(ca * v.X - sa * v.Y, sa * v.X + ca * v.Y);
    }
}
