using System;

namespace ZenteRix.Graphics.Api.Geometry
{
    /// <summary>
    /// Graphics angle.
    /// </summary>
    public class GraphicsAngle
    {
        #region Public Methods and Operators

        /// <summary>
        /// Degrees to radians.
        /// </summary>
        /// <param name="angle">Angle in degrees.</param>
        /// <returns>Angle in radians.</returns>
        public static double DegreesToRadians(double angle)
        {
            // Example: 180 degrees gives Math.PI, and 90 degrees gives about 1.5708.
            return Math.PI / 180 * angle;
        }

        /// <summary>
        /// Degrees to radians.
        /// </summary>
        /// <param name="angle">Angle in degrees.</param>
        /// <returns>Angle in radians.</returns>
        public static float DegreesToRadians(float angle)
        {
            // Math.PI is cast to float before the multiply, so the whole computation stays in
            // single precision.
            return (float)Math.PI / 180 * angle;
        }

        /// <summary>
        /// Radians to degrees.
        /// </summary>
        /// <param name="angle">Angle in radians.</param>
        /// <returns>Angle in degrees.</returns>
        public static double RadiansToDegrees(double angle)
        {
            return angle * 180 / Math.PI;
        }

        /// <summary>
        /// Radians to degrees.
        /// </summary>
        /// <param name="angle">Angle in radians.</param>
        /// <returns>Angle in degrees.</returns>
        public static float RadiansToDegrees(float angle)
        {
            return angle * 180f / (float)Math.PI;
        }

        #endregion Public Methods and Operators
    }
}
