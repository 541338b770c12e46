namespace ZenteRix.Api
{
    public interface ISystemEnvironmentInfoProvider
    {
    }
}
