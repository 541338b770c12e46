using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
/// <summary>
/// Statistic options that denote members of the <see cref="IStatisticsData"/> data
/// structure, which can be requested for a data element (channel, row parameter,
/// or PDA); by default all options are enabled, but disabling unnecessary options
/// is an effective means of minimizing execution time. This is an extensible enumeration
/// as it is static, but may be extended (by adding to the backing Statistics Data
/// structure) explicitly over time if desired.
/// </summary>
[Flags]
public enum StatisticOption
{
        /// <summary>
        /// All has every bit set, so it also covers option bits that are added later.
        /// </summary>
        All            = ~0,

        /// <summary>
        /// None is the bit 1, not 0, so testing a value with HasFlag(None) is only true when that
        /// bit is set.
        /// </summary>
        None           = 1 << 0,
        Min            = 1 << 1,
        Max            = 1 << 2,
        Mean           = 1 << 3,
        /// <summary>
        /// Bits 4 to 7 are not used; keep the existing values, because they can be combined and
        /// stored.
        /// </summary>
        AbsoluteMean   = 1 << 8,
        GeometricMean  = 1 << 9,
        StandardDeviation = 1 << 10,
        Slope          = 1 << 11,
        SlopeIntercept = 1 << 12,
        SlopeRSquared  = 1 << 13,
        Delta          = 1 << 14,
        Start          = 1 << 15,
        End            = 1 << 16
}
