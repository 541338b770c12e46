/*
 * Common base of the three parsed forms. ParameterIdentifier rejoins name and app name with a
 * colon, or gives the bare name when the app name is null.
 */
namespace PRIDETIX.SqlRace.Domain.Parameters
{
	internal abstract class ParsedParameterIdentifier
	{
		protected ParsedParameterIdentifier(string parameterName, string appName)
		{
			this.ParameterName = parameterName;
			this.AppName = appName;
		}

		public string AppName { get; }

		public string ParameterIdentifier
		{
			get
			{
				if (this.AppName != null)
				{
					return this.ParameterName + ":" + this.AppName;
				}

				return this.ParameterName;
			}
		}

		public string ParameterName { get; }
	}
}
