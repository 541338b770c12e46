/*
 * Describes a distance x axis measured in metres. Values pass through unconverted; only their
 * labels change. Grid steps come from a fixed descending list. Grid labels and their unit switch
 * to centimetres below one metre and to millimetres below 0.1 metre, using the same two thresholds
 * in both methods so that number and unit agree.
 */
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Extensions;

namespace ZenteRix.Plugins.DistanceModeMapping;

public class DistanceAxis : IAxis
{
    private const double CentimetersToMillimetersStep = 0.1;

    private const string CursorValueFormatString = "F1";

    private const int MetersToCentimeters = 100;

    private const double MetersToCentimetersStep = 1;

    private const int MetersToMillimeters = 1000;

    /// <summary>
    /// Returned unchanged by GetMinRangeAllowed.
    /// </summary>
    private const long MinTimeRangeAllowed = 10000000;

    private readonly List<double> gridSizes;

    public DistanceAxis()
    {
        this.ValueFormat = new ValueFormat("0.##", 0);
        // Must stay in descending order, because ClampToNearestGridSize takes the first entry
        // smaller than the request.
        this.gridSizes = new List<double>()
        {
            10000, 5000, 2500, 2000, 1000,
            500, 250, 200, 100, 50,
            20, 10, 5, 2.5, 2,
            1, 0.25, 0.2, CentimetersToMillimetersStep, 0.05
        };
        this.CustomGridSize = 1.0d;
    }

    public double AxisRangeEnd { get; set; }

    public double AxisRangeLength { get; set; }

    public double AxisRangeStart { get; set; }

    public double CustomGridSize { get; set; }

    public double CustomGridSizeInAxisUnits => this.CustomGridSize;

    public ValueFormat ValueFormat { get; }

    public double ClampToNearestGridSize(double metresPerTick)
    {
        // Falls back to the smallest step when no entry is strictly smaller than the request. For
        // example, 300 gives 250, 10000 gives 5000, and 0.05 gives 0.05.
        var gridSizeToUse = this.gridSizes.Last();

        foreach (var gridSize in this.gridSizes.Where(distance => distance < metresPerTick))
        {
            gridSizeToUse = gridSize;
            break;
        }

        return gridSizeToUse;
    }

    public double ConvertValueToAppropriateViewingUnits(double value)
    {
        return value;
    }

    public string FormatAxisValue(double value)
    {
        return value.ToString(this.ValueFormat.FormatString);
    }

    public string FormatGridValue(double value)
    {
        // For example, 0.05 is below 0.1 and formats as "50" (millimetres), 0.25 formats as "25"
        // (centimetres), and 2.5 stays "2.5" (metres).
        if (value < CentimetersToMillimetersStep)
        {
            return (value * MetersToMillimeters).ToString(this.ValueFormat.FormatString);
        }

        if (value < MetersToCentimetersStep)
        {
            return (value * MetersToCentimeters).ToString(this.ValueFormat.FormatString);
        }

        return value.ToString(this.ValueFormat.FormatString);
    }

    public double FractionOfWidthToValue(double fractionOfWidth)
    {
        return fractionOfWidth;
    }

    public long GetMinRangeAllowed()
    {
        return MinTimeRangeAllowed;
    }

    /// <summary>
    /// Uses the same thresholds as FormatGridValue, so the unit matches the scaled grid number.
    /// </summary>
    public string GetUnitOfMeasure(double value)
    {
        if (value < CentimetersToMillimetersStep)
        {
            return "mm";
        }

        if (value < MetersToCentimetersStep)
        {
            return "cm";
        }

        return "m";
    }

    public string GetValueCursorFormatString()
    {
        return "####.#";
    }

    public string GetValueCursorPosition(double value, long timestamp, long rangeStart, short millisecondsFraction)
    {
        // Produces the distance to one decimal place, a slash, and then the time since rangeStart;
        // for example, 123.456 starts "123.5/".
        var timeDelta = timestamp - rangeStart;
        return string.Format($"{{0:{CursorValueFormatString}}}/{{1}}", value, timeDelta.ToTimeString(3));
    }
}
