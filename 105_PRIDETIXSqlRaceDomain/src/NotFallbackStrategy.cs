namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Fallback strategy that never resolves a parameter.
    /// </summary>
    internal class NotFallbackStrategy : IGetParameterFallbackStrategy
    {
        /// <summary>
        /// Always returns null, so a lookup falling back to this strategy never finds a parameter.
        /// </summary>
        public ParameterBase GetParameter(string parameterIdentifier)
        {
            return null;
        }
    }
}
