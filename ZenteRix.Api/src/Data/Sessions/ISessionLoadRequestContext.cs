namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Where a session to load comes from (a file, a database, a data service).
    /// </summary>
    public interface ISessionLoadRequestContext
    {
    }
}
