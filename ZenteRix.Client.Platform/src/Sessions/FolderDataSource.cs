using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.Core;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// The sessions of the session files of an indexed folder (and its subfolders): the files are looked up again at
    /// each read and read as a <see cref="TransientFilesDataSource"/> reads them.
    /// </summary>
    public class FolderDataSource : SessionSummariesDataSource, IFolderDataSource
    {
        /// <summary>
        /// The session files that SQL Race reads (SQLite session files).
        /// </summary>
        public const string SessionFilePattern = "*.ssn2";

        public FolderDataSource(string folderPath, string friendlyName, bool processAssociates)
        {
            FolderPath = folderPath;
            FriendlyName = string.IsNullOrWhiteSpace(friendlyName) ? Path.GetFileName(folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)) : friendlyName;
            ProcessAssociates = processAssociates;
        }

        public string FolderPath { get; }

        /// <summary>
        /// The folder's path.
        /// </summary>
        public string Name => FolderPath;

        public string Value => FolderPath;

        public virtual Type Type => typeof(IFolderDataSource);

        public string FriendlyName { get; }

        public bool ProcessAssociates { get; }

        public string GetDataSourceKey()
        {
            return FolderPath;
        }

        public string GetDataSourceName()
        {
            return FolderPath;
        }

        /// <summary>
        /// Connected and enabled while the folder is there, else faulted and disabled (the session browser ticks only
        /// enabled sources).
        /// </summary>
        public Task RefreshConnectionState(CancellationToken cancellationToken)
        {
            var exists = Directory.Exists(FolderPath);
            SetState(exists ? DataSourceConnectionState.Connected : DataSourceConnectionState.Faulted);
            IsEnabled = exists;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Looks at the folder (its state), then reads its session files again and keeps their sessions; the roots are
        /// those that are no other session's associate.
        /// </summary>
        public override async Task<IReadOnlyCollection<ISessionSummary>> GetRootSessionSummaries(ZenteRix.Api.Search.Expression expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            await RefreshConnectionState(cancellationToken);
            return KeepRoots(await GetSessionSummariesAsync(null, cancellationToken, progress), expression);
        }

        /// <summary>
        /// The session's associates in the folder; none when the folder's associates are not read.
        /// </summary>
        public override Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken cancellationToken)
        {
            return ProcessAssociates
                ? base.GetChildrenOf(sessionSummary, cancellationToken)
                : Task.FromResult<IReadOnlyCollection<ISessionSummary>>(Array.Empty<ISessionSummary>());
        }

        public override Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            return TransientFilesDataSource.ReadFiles(FindSessionFiles(), expression, cancellationToken, progress);
        }

        public bool FolderBelongsToThisDataSource(string folderPath)
        {
            var folder = Path.GetFullPath(FolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var other = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(folder, other, StringComparison.OrdinalIgnoreCase)
                || other.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The keys of the sessions of the file as last read.
        /// </summary>
        internal IReadOnlyList<SessionKey> SessionKeysOf(string filePath)
        {
            return Summaries.Where(s => string.Equals(s.FileSessionPath, filePath, StringComparison.OrdinalIgnoreCase)).Select(s => s.Key).ToList();
        }

        protected List<string> FindSessionFiles()
        {
            return Directory.Exists(FolderPath)
                ? Directory.EnumerateFiles(FolderPath, SessionFilePattern, SearchOption.AllDirectories).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList()
                : new List<string>();
        }
    }
}
