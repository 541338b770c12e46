namespace ZenteRix.Api
{
    public interface ISchedulerProvider
    {
    }
}
