namespace ZenteRix.Api.Data.Sessions
{
    public interface ISessionSummaryFactory
    {
        /// <summary>
        /// The summary of the session the live session names (its connection string and key).
        /// </summary>
        ISessionSummary Create(IDashboardLiveSession session);
    }
}
