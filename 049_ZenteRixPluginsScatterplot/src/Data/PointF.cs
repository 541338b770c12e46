namespace ZenteRix.Plugins.Scatterplot.Data
{
    /// <summary>
    /// A point (or a pair of sizes) in the scatterplot's data space, as single-precision values.
    /// </summary>
    public struct PointF
    {
        public static readonly PointF Zero = new PointF(0, 0);

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }
}
