using System.Threading.Tasks;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Reads session summaries from where their sessions are stored.
    /// </summary>
    public interface ISessionSummaryService
    {
        /// <summary>
        /// The summary of the associated session of the key, read from where the session it is associated with is stored;
        /// null when it is not there.
        /// </summary>
        Task<ISessionSummary> GetAssociatedSessionSummaryAsync(ISessionSummary sessionSummary, IExtendedAssociateDetail associateDetail,
            SessionKey associateSessionKey);
    }
}
