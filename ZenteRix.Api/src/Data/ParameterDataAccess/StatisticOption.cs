using System;

namespace ZenteRix.Api.Data.ParameterDataAccess
{
    /// <summary>
    /// The statistics asked of a parameter's data (flags; the same values as the automation API's).
    /// </summary>
    [Flags]
    public enum StatisticOption
    {
        All = -1,
        None = 0x0001,
        Min = 0x0002,
        Max = 0x0004,
        Mean = 0x0008,
        Start = 0x0010,
        End = 0x0020,
        Change = 0x0040,
        Range = 0x0080,
        AbsoluteMean = 0x0100,
        GeometricMean = 0x0200,
        StandardDeviation = 0x0400,
        Slope = 0x0800,
        SlopeIntercept = 0x1000,
        SlopeRSquared = 0x2000,
        Delta = 0x4000
    }
}
