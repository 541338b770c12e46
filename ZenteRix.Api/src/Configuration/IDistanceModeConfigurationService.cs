namespace ZenteRix.Api.Configuration
{
    public interface IDistanceModeConfigurationService
    {
    }
}
