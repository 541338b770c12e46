namespace ZenteRix.Api.Configuration
{
    public interface IPreviewFeaturesConfigurationService
    {
    }
}
