namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Fallback used when a parameter lookup in a session finds nothing.
    /// </summary>
    internal interface IGetParameterFallbackStrategy
    {
        /// <summary>
        /// If a parameter can't be found, will try to add the parameter from an alternative source.
        /// </summary>
        /// <param name="parameterIdentifier">The parameter identifier.</param>
        /// <returns>The newly added or found parameter.</returns>
        ParameterBase GetParameter(string parameterIdentifier);
    }
}
