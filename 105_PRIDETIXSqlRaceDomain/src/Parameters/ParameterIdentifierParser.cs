/*
 * Splits a colon-separated parameter identifier and picks a parsed form by the number of non-empty
 * parts: a plain name with an optional app name, a trend ending in a statistic name, or a filter
 * that names one of four built-in processors followed by a numeric argument. Parse returns null
 * when there are zero or more than four parts, when the filter name is not recognised, or when the
 * argument is not a number. ParseParameterName is a separate, lighter path that only cuts the text
 * at the first colon.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Parameters
{
	internal static class ParameterIdentifierParser
	{
		private const string DerivativeFilter = "Derivative";
		private const string IntegralFilter = "Integral";
		private const string HighPassFilter = "HighPassFilter";
		private const string LowPassFilter = "LowPassFilter";

		private static readonly char[] ParameterIdentifierSeparatorChars = new[] { ':' };
		/// <summary>
		/// Built from the enum's member names, so a part counts as a statistic only when it matches
		/// a name exactly. The Enum.Parse calls below can then only receive valid names.
		/// </summary>
		private static readonly HashSet<string> StatisticOptionNames = new HashSet<string>(System.Enum.GetNames(typeof(StatisticOption)));

		public static ParsedParameterIdentifier Parse(string parameterIdentifierWithFilter)
		{
			// Empty entries are dropped, so "A::B" is treated like "A:B", and an empty or
			// colon-only string gives zero parts and ends in the default branch.
			string[] parts = parameterIdentifierWithFilter.Split(ParameterIdentifierSeparatorChars, System.StringSplitOptions.RemoveEmptyEntries);

			switch (parts.Length)
			{
				case 1:
					{
						string parameterName = parts[0];
						return new ParsedRegularParameterIdentifier(parameterName, null);
					}
				// With two parts, a second part that is a StatisticOption name makes a trend with
				// no app name. Otherwise, as in "Speed:Chassis", the second part is the app name
				// of a regular parameter.
				case 2:
					{
						string appName = parts[1];
						if (StatisticOptionNames.Contains(appName))
						{
							string parameterName = parts[0];
							string statisticName = appName;
							return new ParsedTrendParameterIdentifier(parameterName, null, (StatisticOption)System.Enum.Parse(typeof(StatisticOption), statisticName));
						}

						string name = parts[0];
						return new ParsedRegularParameterIdentifier(name, appName);
					}
				// With three parts, the statistic suffix is tried first. Otherwise the parts are
				// read as name, filter and argument: "Speed:LowPassFilter:5" gives the
				// LowPassFilter processor with value 5.0.
				case 3:
					{
						string statisticName = parts[2];
						if (StatisticOptionNames.Contains(statisticName))
						{
							string parameterName = parts[0];
							string appName = parts[1];
							return new ParsedTrendParameterIdentifier(parameterName, appName, (StatisticOption)System.Enum.Parse(typeof(StatisticOption), statisticName));
						}

						return ParseAsFilterWithNoAppName(parts);
					}
				case 4:
					{
						return ParseAsFilterWithAppName(parts);
					}
				default:
					// Invalid, return null
					return null;
			}
		}

		/// <summary>
		/// Unlike Parse, this does not drop empty parts: ":X" gives an empty name, and "A:B:C"
		/// gives "A".
		/// </summary>
		public static string ParseParameterName(string parameterIdentifier)
		{
			// Parameter Identifiers have the form "ParameterName" or "ParameterName:AppName"
			int separatorIndex = parameterIdentifier.IndexOf(':');
			if (separatorIndex != -1)
			{
				// Remove the ":AppName" portion
				string parameterName = parameterIdentifier.Substring(0, separatorIndex);
				return parameterName;
			}

			// No separator; return the full identifier, which is the name
			return parameterIdentifier;
		}

		/// <summary>
		/// The comparisons are ordinal, so they are case-sensitive: "lowpassfilter" is not matched
		/// and yields null.
		/// </summary>
		private static System.Guid? GetProcessorIdentifierFromFilterName(string filterName)
		{
			if (System.String.Equals(filterName, HighPassFilter, System.StringComparison.Ordinal))
			{
				return BuiltInProcessorUniqueIdentifiers.HighPassFilter;
			}

			if (System.String.Equals(filterName, LowPassFilter, System.StringComparison.Ordinal))
			{
				return BuiltInProcessorUniqueIdentifiers.LowPassFilter;
			}

			if (System.String.Equals(filterName, IntegralFilter, System.StringComparison.Ordinal))
			{
				return BuiltInProcessorUniqueIdentifiers.Integral;
			}

			if (System.String.Equals(filterName, DerivativeFilter, System.StringComparison.Ordinal))
			{
				return BuiltInProcessorUniqueIdentifiers.Derivative;
			}

			return null;
		}

		// [InputParamName]:[Appname]:[Filter/Processor-Name]:[Filter-Param]
		private static ParsedFilterParameterIdentifier ParseAsFilterWithAppName(string[] parts)
		{
			string inputParameterName = parts[0];
			string inputAppName = parts[1];
			string filterName = parts[2];

			System.Guid? processorIdentifier = GetProcessorIdentifierFromFilterName(filterName);

			if (!processorIdentifier.HasValue)
			{
				return null;
			}

			string filterParamStr = parts[3];
			double filterParam;

			// The argument is parsed with the current culture's number format.
			if (!double.TryParse(filterParamStr, out filterParam))
			{
				return null;
			}

			// For "Speed:Chassis:Derivative:2", the identifier with filter keeps the argument's
			// original text. The output name is "Speed:Chassis:Derivative", without the argument.
			return new ParsedFilterParameterIdentifier(inputParameterName, inputAppName, $"{inputParameterName}:{inputAppName}:{filterName}:{filterParamStr}", processorIdentifier.Value, filterParam, $"{inputParameterName}:{inputAppName}:{filterName}");
		}

		// [InputParamName]:[Filter/Processor-Name]:[Filter-Param]
		private static ParsedFilterParameterIdentifier ParseAsFilterWithNoAppName(string[] parts)
		{
			string inputParameterName = parts[0];
			string filterName = parts[1];

			System.Guid? processorIdentifier = GetProcessorIdentifierFromFilterName(filterName);

			if (!processorIdentifier.HasValue)
			{
				return null;
			}

			string filterParamStr = parts[2];
			double filterParam;

			if (!double.TryParse(filterParamStr, out filterParam))
			{
				return null;
			}

			// The output name leaves out the argument, e.g. "Speed:Integral" for
			// "Speed:Integral:3".
			return new ParsedFilterParameterIdentifier(inputParameterName, null, $"{inputParameterName}:{filterName}:{filterParamStr}", processorIdentifier.Value, filterParam, inputParameterName + ":" + filterName);
		}
	}
}
