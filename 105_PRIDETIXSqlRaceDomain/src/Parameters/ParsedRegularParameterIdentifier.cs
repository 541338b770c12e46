/*
 * The parsed form for a plain name with an optional app name; it adds nothing to its base.
 */
namespace PRIDETIX.SqlRace.Domain.Parameters
{
	internal class ParsedRegularParameterIdentifier : ParsedParameterIdentifier
	{
		public ParsedRegularParameterIdentifier(string parameterName, string appName) : base(parameterName, appName)
		{
		}
	}
}
