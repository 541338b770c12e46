namespace ZenteRix.Api.Data.Sessions
{
    public interface IUpdateLoopStats
    {
    }
}
