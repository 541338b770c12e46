using System.Collections.Generic;
using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Search
{
    public interface ISessionQueryService
    {
        /// <summary>
        /// The summaries of the sessions with these keys in the database of the connection string.
        /// </summary>
        IReadOnlyList<ISessionSummary> LoadSessionSummaries(string connectionString, IEnumerable<SessionKey> keys);
    }
}
