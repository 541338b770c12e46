using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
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
    public sealed class TransientFilesDataSource : SessionSummariesDataSource, ITransientFilesDataSource
    {
        public List<string> FilePaths { get; set; } = new List<string>();

        /// <summary>
        /// The paths of the files.
        /// </summary>
        public string Name => string.Join(";", FilePaths);

        /// <summary>
        /// The paths of the files, as <see cref="Name"/>.
        /// </summary>
        public string Value => Name;

        public Type Type => typeof(ITransientFilesDataSource);

        /// <summary>
        /// The file's name (of one file), else the names of the files.
        /// </summary>
        public string FriendlyName => string.Join(", ", FilePaths.Select(Path.GetFileName));

        public string GetDataSourceKey()
        {
            return Name;
        }

        /// <summary>
        /// The folder of the (first) file.
        /// </summary>
        public string GetDataSourceName()
        {
            return FilePaths.Count > 0 ? Path.GetDirectoryName(FilePaths[0]) : string.Empty;
        }

        /// <summary>
        /// Connected when every file is there, else faulted.
        /// </summary>
        public Task RefreshConnectionState(CancellationToken cancellationToken)
        {
            SetState(FilePaths.All(File.Exists) ? DataSourceConnectionState.Connected : DataSourceConnectionState.Faulted);
            return Task.CompletedTask;
        }

        public override Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            return ReadFiles(FilePaths.ToList(), expression, cancellationToken, progress);
        }

        /// <summary>
        /// Reads the sessions of the files that match the expression (all when it is null).
        /// </summary>
        internal static Task<IReadOnlyCollection<ISessionSummary>> ReadFiles(List<string> filePaths, Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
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
                    progress?.Report(SessionProcessingStatus.ProcessingNewSession, i + 1, filePaths.Count);
                }

                return summaries;
            }, cancellationToken);
        }
    }
}
