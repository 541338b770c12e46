/*
 * Converts an input through a single-axis map by linear interpolation between the two neighbouring
 * breakpoints. Lookup converts the input to raw units with ConversionX and finds its position
 * among the raw breakpoints. It then interpolates in converted units, using ConversionX for X and
 * ConversionValue for the map values.
 */
using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Lookup class for single axis maps with linear interpolation.
    /// </summary>
    internal class SingleAxisMapLookup : MapLookupBase
    {
        public SingleAxisMapLookup(ConversionBase conversionX, ConversionBase conversionValue)
        {
            ConversionX = conversionX;
            ConversionValue = conversionValue;
        }

        public ConversionBase ConversionX { get; set; }

        public ConversionBase ConversionValue { get; set; }

        /// <summary>
        /// Breakpoints must be ascending, with Values at matching indexes, and the out-of-range
        /// paths need at least two points. Example with conversions that leave numbers unchanged:
        /// breakpoints 10 and 20 with values 100 and 200 and valueX 15 give
        /// (15-10)/(20-10)*(200-100)+100 = 150.
        /// </summary>
        public double Lookup(double valueX, SingleAxisMapData mapData)
        {
            var xValueRaw = ConversionX.CalculateRaw(valueX);
            var breakXPoints = mapData.BreakXPoints;
            var values = mapData.Values;

            // Below the first breakpoint no value is returned; the extrapolation from the first
            // two points is computed only for the ArgumentException message.
            if (breakXPoints[0] > xValueRaw)
            {
                var minVal = ConversionX.Calculate(breakXPoints[0]);
                var x1 = ConversionX.Convert(breakXPoints[0]);
                var x2 = ConversionX.Convert(breakXPoints[1]); 
                var y1 = ConversionValue.Convert(values[0]); 
                var y2 = ConversionValue.Convert(values[1]);
                var retVal = ((valueX - x1) / (x2 - x1) * (y2 - y1) + y1);
                throw new ArgumentException(string.Format("Linear map value out of range, min value: {0}. Extrapolated result: {1}", minVal, retVal));
            }

            if (breakXPoints[breakXPoints.Length - 1] < xValueRaw)
            {
                var x1 = ConversionX.Convert(breakXPoints[breakXPoints.Length - 2]);
                var x2 = ConversionX.Convert(breakXPoints[breakXPoints.Length - 1]);
                var y1 = ConversionValue.Convert(values[breakXPoints.Length - 2]);
                var y2 = ConversionValue.Convert(values[breakXPoints.Length - 1]);
                var retVal = ((valueX - x1) / (x2 - x1) * (y2 - y1) + y1);
                var maxVal = ConversionX.Calculate(breakXPoints[breakXPoints.Length - 1]);
                throw new ArgumentException(string.Format("Linear map value out of range, max value: {0}. Extrapolated result: {1}", maxVal, retVal));
            }

            // An exact hit on either end returns the stored value directly, without interpolating.
            if (breakXPoints[0] == xValueRaw)
            {
                return ConversionValue.Convert(values[0]);
            }

            if (breakXPoints[breakXPoints.Length - 1] == xValueRaw)
            {
                return ConversionValue.Convert(values[breakXPoints.Length - 1]);
            }

            var cell = LocateValueCell(breakXPoints, 0, breakXPoints.Length - 1, xValueRaw);

            double result;

            // If the cell found is the last index, there is no right neighbour, so its value is
            // returned as it is.
            if (cell < breakXPoints.Length - 1)
            {
                var x1 = ConversionX.Convert(breakXPoints[cell]);
                var x2 = ConversionX.Convert(breakXPoints[cell + 1]);
                var y1 = ConversionValue.Convert(values[cell]);
                var y2 = ConversionValue.Convert(values[cell + 1]);

                result = ((valueX - x1) / (x2 - x1) * (y2 - y1) + y1);
            }
            else
            {
                result = ConversionValue.Convert(values[cell]);
            }

            return result;
        }
    }
}
