/*
 * Defines a lap-scoped map with one break-point axis and matching values, adding only constructors
 * and an XML reader to LapMapBase. The public constructor first runs the base constructors, which
 * reject a negative lap number and store the shared fields. It then validates the names and data
 * points, and sets BreakXPoints and Values only after all checks pass. The internal constructor
 * does not assign the arrays itself.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
namespace PRIDETIX.SqlRace.Domain
{
	/// <summary>
	/// 2-dimensional map with linear interpolation in lap number scope. 
	/// </summary>
	public class LapLinearMap : LapMapBase
	{
		public LapLinearMap(short lapNumber, string name, string description, string units, string format, string conversionXFunctionName, string conversionValueFunctionName, double[] breakXPoints, double[] values)
			: this(lapNumber, name, description, units, format, conversionXFunctionName, conversionValueFunctionName)
		{
			ValidateBaseArguments(name, description, units, format, conversionXFunctionName, conversionValueFunctionName);
			ValidateDataPoints(values, breakXPoints);
			ValidateLinearMapArguments(breakXPoints, values);

			BreakXPoints = breakXPoints;
			Values = values;
		}

		internal LapLinearMap(short lapNumber, string name, string description, string units, string format, string conversionXFunctionName, string conversionValueFunctionName)
			: base(lapNumber, name, description, units, format, conversionXFunctionName, conversionValueFunctionName)
		{
		}

		/// <summary>
		/// Reads a map element written by the map XML of a session (see XmlExtensions.GetXml).
		/// </summary>
		internal static LapLinearMap CreateFromXml(System.Xml.Linq.XElement element)
		{
			// Attributes are passed in the public constructor's order, so a map read from XML is
			// validated in the same way as one built in code.
			return new LapLinearMap(element.AttributeShortValue("lapNumber"), element.AttributeStringValue("name"), element.AttributeStringValue("description"), element.AttributeStringValue("units"),
				element.AttributeStringValue("format"), element.AttributeStringValue("conversionXFunctionName"),
				element.AttributeStringValue("conversionValueFunctionName"), element.AttributeDoubleArrayValue("breakXPoints"),
				element.AttributeDoubleArrayValue("values"));
		}
	}
}
