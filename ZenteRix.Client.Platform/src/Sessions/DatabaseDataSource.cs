using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Filter;
using ISessionSummary = ZenteRix.Api.Data.Sessions.ISessionSummary;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// The sessions stored in one of the user's databases, read through SQL Race at its connection string; the
    /// summaries last read answer the look-ups.
    /// </summary>
    public sealed class DatabaseDataSource : IDatabaseDataSource
    {
        private readonly object summariesLock = new object();
        private List<SqlRaceSessionSummary> summaries = new List<SqlRaceSessionSummary>();
        private bool isChecked;
        private bool isEnabled = true;
        private DataSourceConnectionState state = DataSourceConnectionState.Unloaded;

        public DatabaseDataSource(IDatabaseConnection connection)
        {
            Connection = connection;
        }

        public IDatabaseConnection Connection { get; }

        public Guid InstanceIdentifier { get; } = Guid.NewGuid();

        public string Name => Connection.FriendlyName;

        public Type Type => typeof(IDatabaseDataSource);

        /// <summary>
        /// The connection string.
        /// </summary>
        public string Value => GetConnectionString();

        public string FriendlyName => Connection.FriendlyName;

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

        public string GetConnectionString()
        {
            return Connection.ConnectionString;
        }

        public string GetDataSourceKey()
        {
            return GetConnectionString();
        }

        /// <summary>
        /// The database's name.
        /// </summary>
        public string GetDataSourceName()
        {
            return Connection.DatabaseName;
        }

        /// <summary>
        /// Connected when SQL Race can read a session summary at the connection, else faulted.
        /// </summary>
        public Task RefreshConnectionState(CancellationToken cancellationToken)
        {
            SetState(DataSourceConnectionState.Connecting);
            return Task.Run(() =>
            {
                try
                {
                    Core.Initialize();
                    SessionManager.CreateSessionManager().Find(GetConnectionString(), 1, null, null);
                    SetState(DataSourceConnectionState.Connected);
                }
                catch (Exception)
                {
                    SetState(DataSourceConnectionState.Faulted);
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Reads the database's sessions again and keeps them; the roots are those that are no other session's associate.
        /// </summary>
        public async Task<IReadOnlyCollection<ISessionSummary>> GetRootSessionSummaries(ZenteRix.Api.Search.Expression expression,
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

        public Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            var connectionString = GetConnectionString();
            return Task.Run<IReadOnlyCollection<ISessionSummary>>(() =>
            {
                var matches = expression?.Compile();
                var read = SqlRaceConnections.FindSessions(connectionString)
                    .Select(s => (ISessionSummary)new SqlRaceSessionSummary(s, connectionString, null))
                    .Where(s => matches == null || matches(s))
                    .ToList();
                progress?.Report(100.0);
                return read;
            }, cancellationToken);
        }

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
    }
}
