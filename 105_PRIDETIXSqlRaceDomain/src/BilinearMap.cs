/*
 * Looks up a value in a two-dimensional table by bilinear interpolation between break points on an
 * X axis and a Y axis. Each input is first turned into a raw value through a named conversion and
 * checked against its break point range. The code then locates the cell that holds the point and
 * converts the interpolated result back through the value conversion. The public constructor
 * validates and stores the break points and the flattened value table, the internal one sets only
 * the names, and CreateFromXml feeds XML attributes into the public one.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using System;

namespace PRIDETIX.SqlRace.Domain;

public class BilinearMap : MapBase
{
    public BilinearMap(string name,
                       string description,
                       string units,
                       string format,
                       string conversionXFunctionName,
                       string conversionYFunctionName,
                       string conversionValueFunctionName,
                       double[] breakXPoints,
                       double[] breakYPoints,
                       double[] values) : this(name, description, units, format, conversionXFunctionName, conversionValueFunctionName, conversionYFunctionName)
    {
        ValidateBaseArguments(name, description, units, format, conversionXFunctionName, conversionValueFunctionName);
        ValidateDataPoints(values, breakXPoints);
        ValidateBilinearMapArguments(values, conversionYFunctionName, breakXPoints, breakYPoints);

        BreakXPoints = breakXPoints;
        Values = values;
        BreakYPoints = breakYPoints;
    }

    internal BilinearMap(string name,
                         string description,
                         string units,
                         string format,
                         string conversionXFunctionName,
                         string conversionValueFunctionName,
                         string conversionYFunctionName)
        : base(name, description, units, format, conversionXFunctionName, conversionValueFunctionName)
    {
        ConversionYFunctionName = conversionYFunctionName;
    }

    public string ConversionYFunctionName { get; internal set; }

    public double[] BreakYPoints { get; internal set; }

    public double Lookup(double xvalue, double yvalue)
    {
        double result;

        var rawConversionX = Session.GetConversion(ConversionXFunctionName);
        var rawConversionY = Session.GetConversion(ConversionYFunctionName);
        var conversionValue = Session.GetConversion(ConversionValueFunctionName);

        // Both inputs go through CalculateRaw so they can be compared with the break points in raw
        // units; only the final result goes through Convert.
        var rawXValue = rawConversionX.CalculateRaw(xvalue);
        var rawYValue = rawConversionY.CalculateRaw(yvalue);

        // A raw input below the first or above the last break point on either axis throws
        // ArgumentException; both ends of each range are allowed.
        if (rawXValue < BreakXPoints[0]) throw new ArgumentException($"Bilinear map value out of range, min X value: {BreakXPoints[0]}.");
        if (rawXValue > BreakXPoints[BreakXPoints.Length - 1]) throw new ArgumentException($"Bilinear map value out of range, min X value: {BreakXPoints[BreakXPoints.Length - 1]}.");
        if (rawYValue < BreakYPoints[0]) throw new ArgumentException($"Bilinear map value out of range, min Y value: {BreakYPoints[0]}.");
        if (rawYValue > BreakYPoints[BreakYPoints.Length - 1]) throw new ArgumentException($"Bilinear map value out of range, min Y value: {BreakYPoints[BreakYPoints.Length - 1]}.");

        // At the exact top-right corner the last table element is converted and returned as it is,
        // with no interpolation.
        if (rawXValue == BreakXPoints[BreakXPoints.Length - 1] && rawYValue == BreakYPoints[BreakYPoints.Length - 1])
        {
            return conversionValue.Convert(Values[Values.Length - 1]);
        }

        var xlocation = LocateValueCell(BreakXPoints, 0, BreakXPoints.Length - 1, rawXValue);
        var ylocation = LocateValueCell(BreakYPoints, 0, BreakYPoints.Length - 1, rawYValue);

        // The upper neighbour index stays on the located cell when that cell is already the last
        // break point, so it does not run past the end of the array.
        var xincrement = xlocation < (BreakXPoints.Length - 1) ? (xlocation + 1) : xlocation;
        var yincrement = ylocation < (BreakYPoints.Length - 1) ? (ylocation + 1) : ylocation;

        // bottomLeftValue sits at (x, y), topLeftValue at (x, y+1), bottomRightValue at (x+1, y)
        // and topRightValue at (x+1, y+1).
        var bottomLeftValue = Values[ylocation * BreakXPoints.Length + xlocation];
        // Values is stored row by row, with one row of BreakXPoints.Length entries for each Y
        // break point. With 3 X break points, cell (x 2, y 1) is Values[1 * 3 + 2] = Values[5].
        var topLeftValue = Values[yincrement * BreakXPoints.Length + xlocation];
        var bottomRightValue = Values[ylocation * BreakXPoints.Length + xincrement];
        var topRightValue = Values[yincrement * BreakXPoints.Length + xincrement];

        // On the last X break point only the Y direction is interpolated, straight from
        // bottomLeftValue towards topRightValue. The next branch does the same along X on the last
        // Y break point.
        if (rawXValue == BreakXPoints[BreakXPoints.Length - 1])
        {
            result = ((rawYValue - BreakYPoints[ylocation]) / (BreakYPoints[yincrement] - BreakYPoints[ylocation]) * (topRightValue - bottomLeftValue)) + bottomLeftValue;
            return conversionValue.Convert(result);
        }
        if (rawYValue == BreakYPoints[BreakYPoints.Length - 1])
        {
            result = ((rawXValue - BreakXPoints[xlocation]) / (BreakXPoints[xincrement] - BreakXPoints[xlocation]) * (topRightValue - bottomLeftValue)) + bottomLeftValue;
            return conversionValue.Convert(result);
        }

        // Each corner is weighted by the area of the opposite sub-rectangle divided by the cell
        // area. Example: for a cell from X 0 to 10 and Y 0 to 20, the raw point (5, 5) gives
        // 5*15/200 = 0.375 for bottom left and bottom right, and 5*5/200 = 0.125 for top left and
        // top right, which sum to 1.
        var term1 = bottomLeftValue / ((BreakXPoints[xincrement] - BreakXPoints[xlocation]) * (BreakYPoints[yincrement] - BreakYPoints[ylocation])) * (BreakXPoints[xincrement] - rawXValue) * (BreakYPoints[yincrement] - rawYValue);
        var term2 = bottomRightValue / ((BreakXPoints[xincrement] - BreakXPoints[xlocation]) * (BreakYPoints[yincrement] - BreakYPoints[ylocation])) * (rawXValue - BreakXPoints[xlocation]) * (BreakYPoints[yincrement] - rawYValue);
        var term3 = topLeftValue / ((BreakXPoints[xincrement] - BreakXPoints[xlocation]) * (BreakYPoints[yincrement] - BreakYPoints[ylocation])) * (BreakXPoints[xincrement] - rawXValue) * (rawYValue - BreakYPoints[ylocation]);
        var term4 = topRightValue / ((BreakXPoints[xincrement] - BreakXPoints[xlocation]) * (BreakYPoints[yincrement] - BreakYPoints[ylocation])) * (rawXValue - BreakXPoints[xlocation]) * (rawYValue - BreakYPoints[ylocation]);

        result = term1 + term2 + term3 + term4;
        return conversionValue.Convert(result);
    }

    /// <summary>
    /// Reads a map element written by the map XML of a session (see XmlExtensions.GetXml).
    /// </summary>
    internal static BilinearMap CreateFromXml(System.Xml.Linq.XElement element)
    {
        // The attributes are passed in the public constructor's order (X, Y, then value conversion
        // names), so a map read from XML goes through the same validation as one built in code.
        return new BilinearMap(element.AttributeStringValue("name"), element.AttributeStringValue("description"), element.AttributeStringValue("units"),
                element.AttributeStringValue("format"), element.AttributeStringValue("conversionXFunctionName"),
                element.AttributeStringValue("conversionYFunctionName"), element.AttributeStringValue("conversionValueFunctionName"),
                element.AttributeDoubleArrayValue("breakXPoints"), element.AttributeDoubleArrayValue("breakYPoints"), element.AttributeDoubleArrayValue("values"));
    }
}
