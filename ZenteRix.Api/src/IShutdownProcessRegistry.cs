namespace ZenteRix.Api
{
    public interface IShutdownProcessRegistry
    {
    }
}
