namespace ZenteRix.Api.Data.Events.Interfaces
{
    public interface IEventDataProvider
    {
    }
}
