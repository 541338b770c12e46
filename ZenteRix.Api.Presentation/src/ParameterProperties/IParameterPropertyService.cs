namespace ZenteRix.Api.Presentation.ParameterProperties
{
    /// <summary>
    /// The parameter property editing shared by the parameter properties view models.
    /// </summary>
    public interface IParameterPropertyService
    {
        /// <summary>
        /// Starts following the requests to reset parameter properties to their defaults.
        /// </summary>
        void SetupParameterResetSubscriber();

        /// <summary>
        /// Whether the property of the parameter has a value set for the whole workbook.
        /// </summary>
        bool HasGlobalValue(string parameterIdentifier, string propertyName);

        void ClearGlobalValue(string parameterIdentifier, string propertyName);
    }
}
