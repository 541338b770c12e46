using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Linq.Expressions;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Filter;
using Expression = ZenteRix.Api.Search.Expression;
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
        private readonly object summariesLock = new object();
        private List<SqlRaceSessionSummary> summaries = new List<SqlRaceSessionSummary>();
        private bool isChecked;
        private bool isEnabled = true;
        private DataSourceConnectionState state = DataSourceConnectionState.Unloaded;

        public List<string> FilePaths { get; set; } = new List<string>();

        public Guid InstanceIdentifier { get; } = Guid.NewGuid();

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

        /// <summary>
        /// Reads the files' sessions again and keeps them; the roots are those that are no other session's associate.
        /// </summary>
        public async Task<IReadOnlyCollection<ISessionSummary>> GetRootSessionSummaries(Expression expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            IReadOnlyCollection<ISessionSummary> read;
            try
            {
                read = await GetSessionSummariesAsync(null, cancellationToken, progress);
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
                SetState(DataSourceConnectionState.Faulted);
                throw;
            }

            SetState(DataSourceConnectionState.Connected);
            var all = read.Cast<SqlRaceSessionSummary>().ToList();
            foreach (var summary in all)
            {
                summary.HasAlternates = all.Any(s => s != summary && s.Identifier == summary.Identifier && s.Key != summary.Key);
            }

            lock (summariesLock)
            {
                summaries = all;
            }

            var associateKeys = all.SelectMany(s => s.ExtendedAssociates.Select(a => a.SessionKey)).ToHashSet();
            return all.Where(s => !associateKeys.Contains(s.Key) && (expression == null || expression.IsMatch(s))).ToList();
        }

        public Task<IReadOnlyCollection<FilterGroup>> GetFilterGroups(CancellationToken cancellationToken)
        {
            var itemInfos = ReadSummaries().Select(s =>
            {
                var itemInfo = new ItemInfo(s.Identifier);
                itemInfo.Attributes.AddRange(s.Properties.Select(p => new ItemInfoAttribute(p.Key, p.Value)));
                return itemInfo;
            });
            return Task.FromResult<IReadOnlyCollection<FilterGroup>>(new FilterCollection(itemInfos).Groups().ToList());
        }

        public Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken cancellationToken)
        {
            var keys = sessionSummary.ExtendedAssociates.Select(a => a.SessionKey).ToHashSet();
            return Task.FromResult<IReadOnlyCollection<ISessionSummary>>(ReadSummaries().Where(s => keys.Contains(s.Key)).ToList());
        }

        public Task<IReadOnlyCollection<ISessionSummary>> GetAlternatesOf(ISessionSummary sessionSummary, CancellationToken cancellationToken)
        {
            return Task.FromResult<IReadOnlyCollection<ISessionSummary>>(
                ReadSummaries().Where(s => s.Identifier == sessionSummary.Identifier && s.Key != sessionSummary.Key).ToList());
        }

        public ISessionSummary GetSessionSummary(SessionKey sessionKey)
        {
            return ReadSummaries().FirstOrDefault(s => s.Key == sessionKey);
        }

        /// <summary>
        /// The summaries of the files' sessions as last read.
        /// </summary>
        internal IReadOnlyList<SqlRaceSessionSummary> Summaries => ReadSummaries();

        private List<SqlRaceSessionSummary> ReadSummaries()
        {
            lock (summariesLock)
            {
                return summaries;
            }
        }

        private void SetState(DataSourceConnectionState newState)
        {
            if (state != newState)
            {
                state = newState;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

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
