using System;
using System.ComponentModel;
using System.Globalization;

namespace ZenteRix.Plugins.PCUDash.Models;

/// <summary>
/// A type converter for a collection of raw file data.
/// </summary>
public sealed class RawFileDataTypeConverter : TypeConverter
{
	/// <summary>
	/// Indicates whether conversion to the indicated destination type is possible.
	/// </summary>
	/// <param name="context">The context for type conversion. (Can be null).</param>
	/// <param name="destinationType">string.</param>
	/// <returns>True if the destination type is string.</returns>
	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
	{
		return destinationType == typeof(string);
	}

	/// <summary>
	/// Converts from the specified value to a string representation.
	/// </summary>
	/// <param name="context">The context for type conversion. (Can be null).</param>
	/// <param name="culture">The culture. (Can be null).</param>
	/// <param name="value">RawFileData.</param>
	/// <param name="destinationType">string.</param>
	/// <returns>The display name of the raw file data, otherwise "Auto".</returns>
	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		// Any value that is not RawFileData, including null, shows as "Auto". A RawFileData with a
		// null DisplayName returns null.
		return (destinationType == typeof(string) && value is RawFileData fileData) ? fileData.DisplayName : "Auto";
	}
}
