/*
 * Defines a lap-scoped map whose values sit on two break-point axes, each with its own conversion
 * function name, on top of the lap number and shared map fields from the base classes. The public
 * constructor chains to the internal one, which stores the Y conversion name after the base
 * constructors have run and checked the lap number. It then validates the arguments and assigns
 * the X breaks, Y breaks and values only if every check passes. CreateFromXml passes an element's
 * attributes to the public constructor, so maps read from XML are validated too.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
namespace PRIDETIX.SqlRace.Domain
{
	/// <summary>
	/// 3-dimensional map with bilinear interpolation in lap number scope. 
	/// </summary>
	public class LapBilinearMap : LapMapBase
	{
		/// <summary>
		/// This constructor takes the conversion names in the order X, Y, value, but the internal
		/// constructor takes X, value, Y, so the chained call reorders them to match.
		/// </summary>
		public LapBilinearMap(short lapNumber, string name, string description, string units, string format, string conversionXFunctionName, string conversionYFunctionName, string conversionValueFunctionName, double[] breakXPoints, double[] breakYPoints, double[] values)
			: this(lapNumber, name, description, units, format, conversionXFunctionName, conversionValueFunctionName, conversionYFunctionName)
		{
			ValidateBaseArguments(name, description, units, format, conversionXFunctionName, conversionValueFunctionName);
			ValidateDataPoints(values, breakXPoints);
			ValidateBilinearMapArguments(values, conversionYFunctionName, breakXPoints, breakYPoints);

			BreakXPoints = breakXPoints;
			Values = values;
			BreakYPoints = breakYPoints;
		}

		internal LapBilinearMap(short lapNumber, string name, string description, string units, string format, string conversionXFunctionName, string conversionValueFunctionName, string conversionYFunctionName)
			: base(lapNumber, name, description, units, format, conversionXFunctionName, conversionValueFunctionName)
		{
			ConversionYFunctionName = conversionYFunctionName;
		}

		/// <summary>
		/// Y axis break points
		/// </summary>
		public double[] BreakYPoints
		{
			get;
			internal set;
		}

		/// <summary>
		/// Y axis function name
		/// </summary>
		public string ConversionYFunctionName
		{
			get;
			internal set;
		}

		/// <summary>
		/// Reads a map element written by the map XML of a session (see XmlExtensions.GetXml).
		/// </summary>
		internal static LapBilinearMap CreateFromXml(System.Xml.Linq.XElement element)
		{
			// Attributes are passed in the public constructor's order: X, Y, then value conversion
			// names.
			return new LapBilinearMap(element.AttributeShortValue("lapNumber"), element.AttributeStringValue("name"), element.AttributeStringValue("description"), element.AttributeStringValue("units"),
				element.AttributeStringValue("format"), element.AttributeStringValue("conversionXFunctionName"),
				element.AttributeStringValue("conversionYFunctionName"), element.AttributeStringValue("conversionValueFunctionName"),
				element.AttributeDoubleArrayValue("breakXPoints"), element.AttributeDoubleArrayValue("breakYPoints"), element.AttributeDoubleArrayValue("values"));
		}
	}
}
