/*
 * Holds the parse result for a filtered identifier: the built-in processor's unique id, the filter
 * argument as a number, the full text including the filter, and an output name that leaves out the
 * argument.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Parameters
{
	internal class ParsedFilterParameterIdentifier : ParsedParameterIdentifier
	{
		public ParsedFilterParameterIdentifier(
			string inputParameterName, 
			string inputParameterAppName,
			string parameterIdentifierWithFilter,
			Guid uniqueIdentifier, 
			double filterParameterValue,
			string outputParameterName) : base(inputParameterName, inputParameterAppName)
		{
			this.ParameterIdentifierWithFilter = parameterIdentifierWithFilter;
			this.UniqueIdentifier = uniqueIdentifier;
			this.OutputParameterName = outputParameterName;
			this.FilterParameterValue = filterParameterValue;
		}

		public double FilterParameterValue { get; }

		public string ParameterIdentifierWithFilter { get; }

		public Guid UniqueIdentifier { get; }

		public string OutputParameterName { get; }
	}
}
