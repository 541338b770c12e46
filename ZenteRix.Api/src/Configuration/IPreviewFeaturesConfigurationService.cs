namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// Which preview features the user has turned on.
    /// </summary>
    public interface IPreviewFeaturesConfigurationService
    {
        bool IsNewVideoDisplayEnabled { get; }
    }
}
