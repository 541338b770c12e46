using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// A store of sessions (database, files, data service).
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// The summaries of the stored sessions that match the expression (all when it is null).
        /// </summary>
        Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress);
    }
}
