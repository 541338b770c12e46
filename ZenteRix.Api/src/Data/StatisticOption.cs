using System;
using System.ComponentModel.DataAnnotations;

namespace ZenteRix.Api.Data
{
    /// <summary>
    /// The statistics a display shows of a parameter (flags, in the order of their columns). The options with a Display
    /// order are the columns of the waveform's statistics grid (the legend's Min, Max, Mean, Delta and standard deviation).
    /// </summary>
    [Flags]
    public enum StatisticOption
    {
        [Display(Order = 0)]
        Min = 0x0001,
        [Display(Order = 1)]
        Max = 0x0002,
        [Display(Order = 2)]
        Mean = 0x0004,
        Start = 0x0008,
        End = 0x0010,

        /// <summary>
        /// The value at the end of the main straight.
        /// </summary>
        EosValue = 0x0020,
        Change = 0x0040,
        Range = 0x0080,
        AbsoluteMean = 0x0100,
        GeometricMean = 0x0200,
        [Display(Order = 4)]
        StandardDeviation = 0x0400,
        Slope = 0x0800,
        SlopeIntercept = 0x1000,
        SlopeRSquared = 0x2000,

        /// <summary>
        /// The same as <see cref="Min"/>, under the name the menus use.
        /// </summary>
        Minimum = Min,

        /// <summary>
        /// The same as <see cref="Max"/>, under the name the menus use.
        /// </summary>
        Maximum = Max,

        MinMaxMean = Min | Max | Mean,

        /// <summary>
        /// No statistic chosen.
        /// </summary>
        None = 0,

        [Display(Order = 3)]
        Delta = 0x4000,

        /// <summary>
        /// The waveform's own statistics, kept in step with what it shows; an owner holding only this asks for nothing more.
        /// </summary>
        WaveformSync = 0x8000,

        Value = 0x10000,

        Reference = 0x20000,

        DisplayInLegend = 0x40000,

        /// <summary>
        /// The grid's Delta column under the name the waveform's level updates use.
        /// </summary>
        Median = Delta,

        /// <summary>
        /// The same as <see cref="Mean"/>.
        /// </summary>
        Average = Mean,

        /// <summary>
        /// The grid's standard deviation column under the name its summary row uses.
        /// </summary>
        Count = StandardDeviation,

        BestFitPeriodStatistics = 0x400000,

        /// <summary>
        /// The grid's Delta column under the name its summary row uses.
        /// </summary>
        PerCycleAnalysisFunctionValue = Delta
    }
}
