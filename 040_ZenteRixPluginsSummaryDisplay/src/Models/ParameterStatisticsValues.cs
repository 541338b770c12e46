/*
 * An immutable record of one parameter's statistics over one lap, filled in once through the
 * constructor. EosValue is the only member that can be assigned afterwards. Range and Change are
 * not passed in but are worked out from the extremes and end points the caller supplies.
 */
using System;

using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.SummaryDisplay.Models;

internal class ParameterStatisticsValues
{
    public double AbsoluteMean { get; }

    public double Change { get; }

    public double End { get; }

    /// <summary>
    /// Nullable and settable, unlike every other member, so it can stay null until a value is
    /// assigned after construction.
    /// </summary>
    public double? EosValue { get; set; }

    public double GeometricMean { get; }

    public ILap Lap { get; }

    public Guid ParameterInstanceIdentifier { get; }

    public double Max { get; }

    public double MaxTime { get; }

    public double Mean { get; }

    public double Min { get; }

    public double MinTime { get; }

    public int ParameterIndex { get; }

    public string ParameterTitle { get; }

    public double Range { get; }

    public double Slope { get; }

    public double SlopeIntercept { get; }

    public double SlopeRSquared { get; }

    public double StandardDeviation { get; }

    public double Start { get; }

    public StatisticOption StatisticOption { get; }

    public ParameterStatisticsValues(ILap lap, Guid parameterInstanceIdentifier, string parameterTitle, int parameterIndex,
        double min, double minTime, double max, double maxTime, double mean, double start, double end, double absMean,
        double gMean, double stdDev, double slope, double slopeIntercept, double slopeR2, StatisticOption statisticOption)
    {
        Lap = lap;
        ParameterInstanceIdentifier = parameterInstanceIdentifier;
        ParameterTitle = parameterTitle;
        ParameterIndex = parameterIndex;
        Min = min;
        MinTime = minTime;
        Max = max;
        MaxTime = maxTime;
        Mean = mean;
        Start = start;
        End = end;
        // Derived rather than passed in, so it always agrees with Min and Max: min 2 and max 10
        // give a range of 8.
        Range = max - min;
        // Signed difference, so a falling value is negative: start 5 and end 3 give a change of
        // -2.
        Change = end - start;
        AbsoluteMean = absMean;
        GeometricMean = gMean;
        StandardDeviation = stdDev;
        Slope = slope;
        SlopeIntercept = slopeIntercept;
        SlopeRSquared = slopeR2;
        StatisticOption = statisticOption;
    }
}
