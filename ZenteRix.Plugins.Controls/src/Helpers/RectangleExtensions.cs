using System.Drawing;

namespace ZenteRix.Plugins.Controls.Helpers
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// Whether the point is in the rectangle (edges included); isInBorder tells whether it is on an edge.
        /// </summary>
        public static bool IsLocationInsideRectangle(this Rectangle rectangle, int x, int y)
        {
            return rectangle.IsLocationInsideRectangle(x, y, out _);
        }

        public static bool IsLocationInsideRectangle(this Rectangle rectangle, int x, int y, out bool isInBorder)
        {
            var inside = x >= rectangle.Left && x <= rectangle.Right && y >= rectangle.Top && y <= rectangle.Bottom;
            isInBorder = inside && (x == rectangle.Left || x == rectangle.Right || y == rectangle.Top || y == rectangle.Bottom);
            return inside;
        }
    }
}
