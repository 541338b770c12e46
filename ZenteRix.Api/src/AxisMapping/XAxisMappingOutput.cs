namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The x value of each time, and the x value at the end of the range.
    /// </summary>
    public sealed class XAxisMappingOutput
    {
        public XAxisMappingOutput(long[] timestamps, double[] xValues, double endValue)
        {
            Timestamps = timestamps;
            XValues = xValues;
            EndValue = endValue;
        }

        public long[] Timestamps { get; }

        public double[] XValues { get; }

        public double EndValue { get; }
    }
}
