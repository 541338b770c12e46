namespace PRIDETIX.SqlRace.Domain.XAxis
{
    /// <summary>
    /// Values of an x-axis parameter with the timestamps they were taken at, as
    /// IProvideXAxisParameterData.GetSamples returns them.
    /// </summary>
    public class XAxisSamples
    {
        public XAxisSamples(double[] values, long[] timestamps)
        {
            Values = values;
            Timestamps = timestamps;
        }

        public double[] Values { get; }

        public long[] Timestamps { get; }
    }
}
