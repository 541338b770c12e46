using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Filter;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// The sessions of the session files of an indexed folder (and its subfolders): the files are looked up again at
    /// each read and read through a <see cref="TransientFilesDataSource"/>.
    /// </summary>
    public class FolderDataSource : IFolderDataSource
    {
        /// <summary>
        /// The session files that SQL Race reads (SQLite session files).
        /// </summary>
        public const string SessionFilePattern = "*.ssn2";

        private readonly TransientFilesDataSource files = new TransientFilesDataSource();
        private bool isChecked;
        private bool isEnabled = true;
        private DataSourceConnectionState state = DataSourceConnectionState.Unloaded;

        public FolderDataSource(string folderPath, string friendlyName, bool processAssociates)
        {
            FolderPath = folderPath;
            FriendlyName = string.IsNullOrWhiteSpace(friendlyName) ? Path.GetFileName(folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)) : friendlyName;
            ProcessAssociates = processAssociates;
        }

        public string FolderPath { get; }

        public Guid InstanceIdentifier { get; } = Guid.NewGuid();

        /// <summary>
        /// The folder's path.
        /// </summary>
        public string Name => FolderPath;

        public string Value => FolderPath;

        public virtual Type Type => typeof(IFolderDataSource);

        public string FriendlyName { get; }

        public bool ProcessAssociates { get; }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    IsCheckedChanged?.Invoke(this, new ValueChangedEventArgs<bool>(!value, value));
                }
            }
        }

        public event EventHandler<ValueChangedEventArgs<bool>> IsCheckedChanged;

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    IsEnabledChanged?.Invoke(this, new ValueChangedEventArgs<bool>(!value, value));
                }
            }
        }

        public event EventHandler<ValueChangedEventArgs<bool>> IsEnabledChanged;

        public DataSourceConnectionState State => state;

        public event EventHandler StateChanged;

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

        public async Task<IReadOnlyCollection<ISessionSummary>> GetRootSessionSummaries(ZenteRix.Api.Search.Expression expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            await RefreshConnectionState(cancellationToken);
            files.FilePaths = FindSessionFiles();
            return await files.GetRootSessionSummaries(expression, cancellationToken, progress);
        }

        public Task<IReadOnlyCollection<FilterGroup>> GetFilterGroups(CancellationToken cancellationToken)
        {
            return files.GetFilterGroups(cancellationToken);
        }

        /// <summary>
        /// The session's associates in the folder; none when the folder's associates are not read.
        /// </summary>
        public Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken cancellationToken)
        {
            return ProcessAssociates
                ? files.GetChildrenOf(sessionSummary, cancellationToken)
                : Task.FromResult<IReadOnlyCollection<ISessionSummary>>(Array.Empty<ISessionSummary>());
        }

        public Task<IReadOnlyCollection<ISessionSummary>> GetAlternatesOf(ISessionSummary sessionSummary, CancellationToken cancellationToken)
        {
            return files.GetAlternatesOf(sessionSummary, cancellationToken);
        }

        public ISessionSummary GetSessionSummary(SessionKey sessionKey)
        {
            return files.GetSessionSummary(sessionKey);
        }

        public Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            files.FilePaths = FindSessionFiles();
            return files.GetSessionSummariesAsync(expression, cancellationToken, progress);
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
            return files.Summaries.Where(s => string.Equals(s.FileSessionPath, filePath, StringComparison.OrdinalIgnoreCase)).Select(s => s.Key).ToList();
        }

        protected List<string> FindSessionFiles()
        {
            return Directory.Exists(FolderPath)
                ? Directory.EnumerateFiles(FolderPath, SessionFilePattern, SearchOption.AllDirectories).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList()
                : new List<string>();
        }

        private void SetState(DataSourceConnectionState newState)
        {
            if (state != newState)
            {
                state = newState;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
