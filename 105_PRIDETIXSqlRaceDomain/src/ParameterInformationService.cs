using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///     This class provides information around the parameter.
    /// </summary>
    internal class ParameterInformationService : IParameterInformationService
    {
        /// <summary>
        ///     Gets the application group name for the parameter.
        /// </summary>
        /// <param name="parameter">The parameter to retrieve the application group for.</param>
        /// <returns>The group name.</returns>
        public string GetApplicationGroupNameFor(ParameterBase parameter)
        {
            // An explicit application name takes priority over anything taken from the identifier.
            if (!string.IsNullOrEmpty(parameter.ApplicationName))
            {
                return parameter.ApplicationName;
            }

            // The fallback uses the text after the first ":" in the identifier. For example,
            // "vCar:Chassis" gives "Chassis". An identifier that ends in ":" gives an empty
            // string.
            int delimIndex = parameter.Identifier.IndexOf(":", StringComparison.Ordinal);
            if (delimIndex >= 0)
            {
                return parameter.Identifier.Substring(delimIndex + 1);
            }

            return string.Empty;
        }
    }
}
