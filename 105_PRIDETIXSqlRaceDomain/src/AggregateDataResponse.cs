/*
 * Holds the result arrays for one aggregate data read. Each factory method sizes one of three
 * shapes: separate minimum and maximum arrays, plain values, or combined minimum-maximum-mean
 * entries. It also allocates a status array of the same length and leaves the other shapes null.
 * Timestamps are allocated separately through AllocTimestamps.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain;

internal struct AggregateDataResponse
{
    /// <summary>
    /// Example: NewMinMax(4) gives MinimumValues, MaximumValues and DataStatusType of length 4
    /// each, with Values, MinimumMaximumMeanDouble and Timestamps still null and SampleCount at 0.
    /// </summary>
    public static AggregateDataResponse NewMinMax(int length)
    {
        var rv = new AggregateDataResponse();
        rv.AllocMinMax(length);
        return rv;
    }

    public static AggregateDataResponse NewValues(int length)
    {
        var rv = new AggregateDataResponse();
        rv.AllocValues(length);
        return rv;
    }

    public static AggregateDataResponse NewMinMaxMean(int length)
    {
        var rv = new AggregateDataResponse();
        rv.AllocMinMaxMeanValues(length);
        return rv;
    }

    private void AllocMinMax(int length)
    {
        MinimumValues = new double[length];
        MaximumValues = new double[length];
        DataStatusType = new DataStatusType[length];
    }

    private void AllocValues(int length)
    {
        Values = new double[length];
        DataStatusType = new DataStatusType[length];
    }

    private void AllocMinMaxMeanValues(int length)
    {
        this.MinimumMaximumMeanDouble = new MinimumMaximumMeanDouble[length];
        DataStatusType = new DataStatusType[length];
    }

    public void AllocTimestamps(int length)
    {
        Timestamps = new long[length];
    }

    private int sampleCount;

    #region Public Read-Only Properties
    public int SampleCount { get => sampleCount; set => sampleCount = value; }

    public MinimumMaximumMeanDouble[] MinimumMaximumMeanDouble;
    public double[] MinimumValues;
    public double[] MaximumValues;
    public double[] Values;
    public long[] Timestamps;
    public DataStatusType[] DataStatusType;
    #endregion
}
