using System.Collections.Generic;

namespace ZenteRix.Plugins.PCUDash.Models;

/// <summary>
/// Stores the raw CAN data and its mappings.
/// </summary>
public class RawData
{
	/// <summary>
	/// The arrays and list are stored by reference, so later changes by the caller show through
	/// these properties.
	/// </summary>
	public RawData(string[] canParameters, List<string[]> mappings, string[] pageMapping)
	{
		CANParameters = canParameters;
		ParameterMappings = mappings;
		PageParamterMapping = pageMapping;
	}

	/// <summary>
	/// Gets the CAN parameters.
	/// </summary>
	public string[] CANParameters
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets the page parameter mapping.
	/// </summary>
	public string[] PageParamterMapping
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets the parameter mappings.
	/// </summary>
	public List<string[]> ParameterMappings
	{
		get;
		private set;
	}
}
