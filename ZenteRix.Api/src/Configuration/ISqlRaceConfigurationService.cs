namespace ZenteRix.Api.Configuration
{
    public interface ISqlRaceConfigurationService
    {
    }
}
