namespace ZenteRix.Api.Diagnostics
{
    public interface IProfilingService2
    {
    }
}
