using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// The sessions of a list of session files: each file is read through SQL Race and gives the summaries
    /// of the sessions stored in it.
    /// </summary>
    public sealed class TransientFilesDataSource : ITransientFilesDataSource
    {
        public List<string> FilePaths { get; set; } = new List<string>();

        public Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            var filePaths = FilePaths.ToList();
            return Task.Run<IReadOnlyCollection<ISessionSummary>>(() =>
            {
                var matches = expression?.Compile();
                var summaries = new List<ISessionSummary>();
                for (var i = 0; i < filePaths.Count; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var connectionString = SqlRaceConnections.ForFile(filePaths[i]);
                    summaries.AddRange(SqlRaceConnections.FindSessions(connectionString)
                        .Select(s => new SqlRaceSessionSummary(s, connectionString, filePaths[i]))
                        .Where(s => matches == null || matches(s)));
                    progress?.Report(100.0 * (i + 1) / filePaths.Count);
                }

                return summaries;
            }, cancellationToken);
        }
    }
}
