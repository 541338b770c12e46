/*
 * Per-parameter display settings. Identity comes from Identifier, a Guid Key, LookupKey and Index.
 * Formatting includes decimal places, date, hex and binary flags, units, a value multiplier, a
 * conversion flag and width. Minimum and maximum in-range, warning and error values each pair with
 * a colour and icon index. Further settings give up, down and constant icon indices, a grey-out
 * time and a tooltip flag. Every member has a setter, so callers can change any setting after it
 * is loaded.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models
{
	using System;

	internal interface IDashboardParameter
	{
		int ConstIconIndex { get; set; }
		
		int DecimalPlaces { get; set; }
		
		bool DisplayAsDate { get; set; }
		
		bool DisplayBinary { get; set; }
		
		bool DisplayHex { get; set; }
		
		string DisplayName { get; set; }
		
		int DownValueIconIndex { get; set; }
		
		string Identifier { get; set; }
		
		int Index { get; set; }
		
		string InRangeColor { get; set; }
		
		int InRangeIconIndex { get; set; }
		
		bool IsLinkParameter { get; set; }

		Guid Key { get; set; }

		string LookupKey { get; set; }
		
		string MaxErrorColor { get; set; }
		
		int MaxErrorIconIndex { get; set; }
		
		double MaxInRangeValue { get; set; }
		
		string MaxWarnColor { get; set; }
		
		int MaxWarnIconIndex { get; set; }
		
		double MaxWarnValue { get; set; }
		
		string MinErrorColor { get; set; }
		
		int MinErrorIconIndex { get; set; }
		
		double MinInRangeValue { get; set; }
		
		string MinWarnColor { get; set; }
		
		int MinWarnIconIndex { get; set; }
		
		double MinWarnValue { get; set; }
		
		int ParameterGreyOutTime { get; set; }
		
		bool ShowTooltip { get; set; }
		
		string Units { get; set; }

		int UpValueIconIndex { get; set; }

		bool UseConversion { get; set; }
		
		double ValueMultiplier { get; set; }
		
		double Width { get; set; }
	}
}
