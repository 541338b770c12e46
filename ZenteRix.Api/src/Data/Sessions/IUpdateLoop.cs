namespace ZenteRix.Api.Data.Sessions
{
    public interface IUpdateLoop
    {
    }
}
