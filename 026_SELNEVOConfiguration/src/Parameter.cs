using System.Collections.Generic;
using System.Linq;
using SELNEVO.Configuration.Impl;

namespace SELNEVO.Configuration
{
	/// <summary>
	/// First-class OCS system object.
	/// </summary>
	public abstract class Parameter
	{
		/// <summary>
		/// Gets the type of the parameter.
		/// </summary>
		public abstract ParameterType Type { get; }

		/// <summary>
		/// Gets a value indicating whether this parameter should be hidden from casual users.
		/// </summary>
		public abstract bool IsHidden { get; }

		/// <summary>
		/// A value indicating whether this parameter is available in this configuration.
		/// </summary>
		public abstract bool IsAvailable { get; }

		/// <summary>
		/// Gets the user-defined identifier for the parameter. Identifiers are unique across all parameters.
		/// </summary>
		public abstract string Identifier { get; }

		/// <summary>
		/// Gets the name of the parameter.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Gets the parameter description.
		/// </summary>
		public abstract string Description { get; }

		/// <summary>
		/// Gets the name of the application owning this parameter.
		/// </summary>
		public abstract string ApplicationName { get; }

		/// <summary>
		/// Gets the minimum possible numeric value of the parameter.
		/// </summary>
		public abstract double MinimumValue { get; }

		/// <summary>
		/// Gets the maximum possible numeric value of the parameter.
		/// </summary>
		public abstract double MaximumValue { get; }

		/// <summary>
		/// Gets the minimum warning threshold of the parameter.
		/// </summary>
		public abstract double WarningMinimumValue { get; }

		/// <summary>
		/// Gets the maximum warning threshold of the parameter.
		/// </summary>
		public abstract double WarningMaximumValue { get; }

		/// <summary>
		/// Gets an override for the standard format conversion attached to the parameter.
		/// </summary>
		public abstract string FormatOverride { get; }

		/// <summary>
		/// Gets an override for the unit of measure.
		/// </summary>
		public abstract string UnitOverride { get; }

		/// <summary>
		/// Gets the byte order for CAN numeric parameters.
		/// </summary>
		public abstract ByteOrder ByteOrder { get; }

		/// <summary>
		/// Gets the value to subtract from a CAN value prior to conversion.
		/// </summary>
		public abstract double OffsetValue { get; }

		/// <summary>
		/// Gets the bit mask to apply to CAN numeric parameters before conversion.
		/// </summary>
		public abstract uint DataBitMask { get; }

		/// <summary>
		/// Gets a bit mask describing the range of error codes available for bitmask-based discrete errors.
		/// The mask should have all bits between the highest and lowest set.
		/// </summary>
		public abstract uint ErrorBitMask { get; }

		/// <summary>
		/// Gets the number of places to shift the CAN value right or left prior to conversion.
		/// </summary>
		/// <remarks>
		/// Positive shifts are applied after the mask, negative shifts happen before the mask.
		/// </remarks>
		public abstract short BitShift { get; }

		/// <summary>
		/// Gets the name of the conversion used for display.
		/// </summary>
		public abstract string ConversionName { get; }

		/// <summary>
		/// Gets whether this parameter has any data source <see cref="ChannelIds"/> (CAN or input bytes).
		/// </summary>
		public virtual bool HasChannels => ChannelIds.Count > 0;

		/// <summary>
		/// Gets a list of data sources (CAN or input bytes).
		/// </summary>
		public abstract IReadOnlyCollection<uint> ChannelIds { get; }

		/// <summary>
		/// Gets whether this parameter has a <see cref="Function"/>.
		/// </summary>
		public virtual bool HasFunction => Function != null;

		/// <summary>
		/// Gets the (optional) function for calculated values.
		/// </summary>
		public abstract ParameterFunction Function { get; }

		/// <summary>
		/// Creates an immutable <see cref="Parameter"/>.
		/// </summary>
		public static Parameter Create(
			ParameterType type, string identifier, string name, string description, string applicationName,
			double minimumValue, double maximumValue, double warningMinimumValue, double warningMaximumValue,
			string formatOverride, string unitOverride, ByteOrder byteOrder, double offsetValue,
			uint dataBitMask, uint errorBitMask, short bitShift, string conversionName, IList<uint> channelIds,
			ParameterFunction function = null) =>
			new ParameterImpl(
				type, identifier, name, description, applicationName, minimumValue, maximumValue,
				warningMinimumValue, warningMaximumValue, formatOverride, unitOverride, byteOrder, offsetValue,
				dataBitMask, errorBitMask, bitShift, conversionName, channelIds, function);

		/// <summary>
		/// Gets <see cref="Identifier"/> without application name.
		/// </summary>
		public virtual string IdentifierWithoutApp
		{
			// Only the last colon counts: "A:B:CANP" becomes "A:B". An identifier without a colon
			// is returned unchanged; a null Identifier throws.
			get {
				string identifier = Identifier;
				// Ordinal-like culture-independent search so the result does not vary with the
				// current culture.
				int index = identifier.LastIndexOf(":", System.StringComparison.InvariantCulture);
				return index == -1 ? identifier : identifier.Substring(0, index);
			}
		}
	}

	/// <summary>
	/// An optional function defining the acquisition of calculated values.
	/// </summary>
	public abstract class ParameterFunction
	{
		/// <summary>
		/// Gets the language of this function.
		/// </summary>
		public abstract FunctionLanguageType LanguageType { get; }

		/// <summary>
		/// Gets the function code.
		/// </summary>
		public abstract string FunctionCode { get; }

		/// <summary>
		/// Creates an immutable <see cref="ParameterFunction"/>.
		/// </summary>
		public static ParameterFunction Create(FunctionLanguageType languageType, string functionCode) =>
			new ParameterFunctionImpl(languageType, functionCode);
	}
}
