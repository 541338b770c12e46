namespace ZenteRix.Api.Configuration
{
    public interface ILegacyConfigurationService
    {
    }
}
