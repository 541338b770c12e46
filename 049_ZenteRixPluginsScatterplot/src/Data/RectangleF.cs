namespace ZenteRix.Plugins.Scatterplot.Data
{
    /// <summary>
    /// A rectangle in the scatterplot's data space given by its edges; the data space runs from -1
    /// to 1 with Y upwards, so Top is greater than Bottom.
    /// </summary>
    public struct RectangleF
    {
        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }
    }
}
