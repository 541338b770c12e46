namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Tells where a session is stored from its summary.
    /// </summary>
    public interface ISessionSourceTypeProvider
    {
        SessionSourceType Provide(ISessionSummary sessionSummary);
    }
}
