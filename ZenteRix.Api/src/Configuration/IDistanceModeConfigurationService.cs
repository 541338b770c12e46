namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// The parameter that gives distance for the distance x axis mapping.
    /// </summary>
    public interface IDistanceModeConfigurationService
    {
        void UpdateDistanceModeMapping(string parameterIdentifier);
    }
}
