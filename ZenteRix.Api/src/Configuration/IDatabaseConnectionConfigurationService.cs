namespace ZenteRix.Api.Configuration
{
    public interface IDatabaseConnectionConfigurationService
    {
    }
}
