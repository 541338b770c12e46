namespace SELNEVO.Core
{
    /// <summary>
    /// How a ParameterValues holds its values: one value a sample, or a minimum and a maximum a
    /// sample.
    /// </summary>
    public enum DataResultMode
    {
        Discrete,
        MinMax
    }
}
