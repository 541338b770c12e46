using PRIDETIX.SqlRace.Domain.Extensions;
using System;
using System.Text;

namespace PRIDETIX.SqlRace.Domain
{
	/// <summary>
	/// 2-dimensional map with linear interpolation 
	/// </summary>
	public class LinearMap : MapBase
	{
		public LinearMap(string name, string description, string units, string format, string conversionXFunctionName, string conversionValueFunctionName, double[] breakXPoints, double[] values) : this(name, description, units, format, conversionXFunctionName, conversionValueFunctionName)
		{
			ValidateBaseArguments(name, description, units, format, conversionXFunctionName, conversionValueFunctionName);
			ValidateDataPoints(values, breakXPoints);
			ValidateLinearMapArguments(breakXPoints, values);

			BreakXPoints = breakXPoints;
			Values = values;
		}

		internal LinearMap(string name, string description, string units, string format, string conversionXFunctionName, string conversionValueFunctionName)
			: base(name, description, units, format, conversionXFunctionName, conversionValueFunctionName)
		{
		}

		/// <summary>
		/// Return looked up value in list Values for specified valueX as index in BreakXPoints.
		/// Conversion of X axis value is based on converion function.
		/// </summary>
		/// <param name="valueX">
		/// Double, X axis value.
		/// </param>
		/// <returns>
		/// Looked up value.
		/// </returns>
		public double Lookup(double valueX)
		{
			double retVal;

			// Both conversions are resolved by name on every call, so the axis and value units
			// follow whatever the session currently holds.
			ConversionBase conversionfunctionOfX = Session.GetConversion(ConversionXFunctionName);
			ConversionBase conversionfunctionOfValue = Session.GetConversion(ConversionValueFunctionName);

			//The conversion uses CalculateRaw since we want the converted value to be determined with the conversion on break points as X axis.
			double rawValueOfXAxis = conversionfunctionOfX.CalculateRaw(valueX);

			//Check if value is outside min and maximum range of the map's X axis.
			if (BreakXPoints[0] > rawValueOfXAxis)
			{
				//Min value
				double minValue = conversionfunctionOfX.Calculate(BreakXPoints[0]);

				//Extrapolated calculation
				double cellBreakX1Converted = conversionfunctionOfX.Convert(BreakXPoints[0]);
				// Extrapolation needs a second break point; it is computed only to report in the
				// exception, never returned.
				double cellBreakX2Converted = conversionfunctionOfX.Convert(BreakXPoints[1]);
				double cellValue1Converted = conversionfunctionOfValue.Convert(Values[0]);
				double cellValue2Converted = conversionfunctionOfValue.Convert(Values[1]);
				double extrapolated = ((valueX - cellBreakX1Converted) / (cellBreakX2Converted - cellBreakX1Converted)) * (cellValue2Converted - cellValue1Converted) + cellValue1Converted;

				// Below the first break point the lookup always fails; the message gives the
				// converted minimum and the extrapolated result.
				throw new ArgumentException(String.Format("Linear map value out of range, min value: {0}. Extrapolated result: {1}", minValue, extrapolated));
			}

			// Above the last break point the last two cells are extrapolated in the same way and
			// the lookup fails with the converted maximum.
			if (BreakXPoints[BreakXPoints.Length - 1] < rawValueOfXAxis)
			{
				//Extrapolated calculation
				double cellBreakX1Converted = conversionfunctionOfX.Convert(BreakXPoints[BreakXPoints.Length - 2]);
				double cellBreakX2Converted = conversionfunctionOfX.Convert(BreakXPoints[BreakXPoints.Length - 1]);
				double cellValue1Converted = conversionfunctionOfValue.Convert(Values[BreakXPoints.Length - 2]);
				double cellValue2Converted = conversionfunctionOfValue.Convert(Values[BreakXPoints.Length - 1]);
				double extrapolated = ((valueX - cellBreakX1Converted) / (cellBreakX2Converted - cellBreakX1Converted)) * (cellValue2Converted - cellValue1Converted) + cellValue1Converted;

				//Max value
				double maxValue = conversionfunctionOfX.Calculate(BreakXPoints[BreakXPoints.Length - 1]);

				throw new ArgumentException(String.Format("Linear map value out of range, max value: {0}. Extrapolated result: {1}", maxValue, extrapolated));
			}

			//Check if value is exactly on min and maximum range of the map's X axis.
			if (BreakXPoints[0] == rawValueOfXAxis)
			{
				return conversionfunctionOfValue.Convert(Values[0]);
			}

			if (BreakXPoints[BreakXPoints.Length - 1] == rawValueOfXAxis)
			{
				return conversionfunctionOfValue.Convert(Values[BreakXPoints.Length - 1]);
			}

			// Locating the cell works on raw X, the same units the break points are stored in.
			var valueCellIndex = LocateValueCell(BreakXPoints, 0, BreakXPoints.Length - 1, rawValueOfXAxis);

			// An index short of the last point has a right-hand neighbour to interpolate towards.
			if (valueCellIndex < BreakXPoints.Length - 1)
			{
				//Interpolation is used for calculation
				double cellBreakX1Converted = conversionfunctionOfX.Convert(BreakXPoints[valueCellIndex]);
				double cellBreakX2Converted = conversionfunctionOfX.Convert(BreakXPoints[valueCellIndex + 1]);
				double cellValue1Converted = conversionfunctionOfValue.Convert(Values[valueCellIndex]);
				double cellValue2Converted = conversionfunctionOfValue.Convert(Values[valueCellIndex + 1]);
				// Interpolation uses converted break points because valueX is in converted units.
				// Example: converted breaks 10 and 20, values 100 and 200, valueX 15 gives (5 /
				// 10) * 100 + 100 = 150.
				retVal = ((valueX - cellBreakX1Converted) / (cellBreakX2Converted - cellBreakX1Converted)) * (cellValue2Converted - cellValue1Converted) + cellValue1Converted;
			}
			else
			{
				//Interpolation is not needed for calculation
				retVal = conversionfunctionOfValue.Convert(Values[valueCellIndex]);
			}

			return retVal;
		}

		/// <summary>
		/// Reads a map element written by the map XML of a session (see XmlExtensions.GetXml).
		/// </summary>
		internal static LinearMap CreateFromXml(System.Xml.Linq.XElement element)
		{
			return new LinearMap(element.AttributeStringValue("name"), element.AttributeStringValue("description"), element.AttributeStringValue("units"),
				element.AttributeStringValue("format"), element.AttributeStringValue("conversionXFunctionName"),
				element.AttributeStringValue("conversionValueFunctionName"), element.AttributeDoubleArrayValue("breakXPoints"),
				element.AttributeDoubleArrayValue("values"));
		}
	}
}
