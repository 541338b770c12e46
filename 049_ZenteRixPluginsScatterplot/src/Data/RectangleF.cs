namespace ZenteRix.Plugins.Scatterplot.Data
{
    /// <summary>
    /// A rectangle in the scatterplot's data space given by its edges; the data space runs from -1
    /// to 1 with Y upwards, so Top is greater than Bottom. Built from a corner it takes the bottom-left
    /// corner (X, Y) and its width and height.
    /// </summary>
    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
            Left = x;
            Bottom = y;
            Right = x + width;
            Top = y + height;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public float X => Left;

        public float Y => Bottom;

        public float Width => Right - Left;

        public float Height => Top - Bottom;

        public bool Contains(PointF point)
        {
            return point.X >= Left && point.X < Right && point.Y >= Bottom && point.Y < Top;
        }

        /// <summary>
        /// Grows the rectangle by x on the left and right and by y at the bottom and top.
        /// </summary>
        public void Inflate(float x, float y)
        {
            Left -= x;
            Right += x;
            Bottom -= y;
            Top += y;
        }
    }
}
