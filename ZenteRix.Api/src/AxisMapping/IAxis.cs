namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The x axis of a mapping: its shown range, its grid and how its values are written.
    /// </summary>
    public interface IAxis
    {
        double AxisRangeStart { get; set; }

        double AxisRangeEnd { get; set; }

        double AxisRangeLength { get; set; }

        double CustomGridSize { get; set; }

        double CustomGridSizeInAxisUnits { get; }

        ValueFormat ValueFormat { get; }

        double ClampToNearestGridSize(double value);

        double ConvertValueToAppropriateViewingUnits(double value);

        string FormatAxisValue(double value);

        string FormatGridValue(double value);

        double FractionOfWidthToValue(double fraction);

        long GetMinRangeAllowed();

        string GetUnitOfMeasure(double value);

        string GetValueCursorFormatString();

        string GetValueCursorPosition(double value, long timestamp, long rangeStart, short millisecondsFraction);
    }
}
