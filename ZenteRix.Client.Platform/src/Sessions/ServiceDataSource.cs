using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.Core;
using SELNEVO.RTA.API;
using ZenteRix.Api;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Filter;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// The sessions a data service lists, read through its HTTP API at the connection's address; the summaries last
    /// read answer the look-ups. Its identifier is the one the connection is kept under in the settings.
    /// </summary>
    public sealed class ServiceDataSource : IServiceDataSource
    {
        private readonly object summariesLock = new object();
        private List<ServiceSessionSummary> summaries = new List<ServiceSessionSummary>();
        private bool isChecked;
        private bool isEnabled = true;
        private DataSourceConnectionState state = DataSourceConnectionState.Unloaded;

        public ServiceDataSource(Guid instanceIdentifier, string friendlyName, IServiceConnection connection)
        {
            InstanceIdentifier = instanceIdentifier;
            Connection = connection;
            FriendlyName = string.IsNullOrWhiteSpace(friendlyName) ? connection.Config.Uri.Host : friendlyName;
        }

        public Guid InstanceIdentifier { get; }

        public IServiceConnection Connection { get; }

        public string Name => FriendlyName;

        public Type Type => typeof(IServiceDataSource);

        /// <summary>
        /// The service's address.
        /// </summary>
        public string Value => Connection.Config.Uri.ToString();

        public string FriendlyName { get; }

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
            return Value;
        }

        public string GetDataSourceName()
        {
            return FriendlyName;
        }

        /// <summary>
        /// Connected when the service describes itself at its address, else faulted.
        /// </summary>
        public async Task RefreshConnectionState(CancellationToken cancellationToken)
        {
            SetState(DataSourceConnectionState.Connecting);
            try
            {
                using (var client = new HttpRTAClient(Connection.Config.Uri))
                {
                    await client.GetServiceInfoAsync(cancellationToken);
                }

                SetState(DataSourceConnectionState.Connected);
            }
            catch (Exception)
            {
                SetState(DataSourceConnectionState.Faulted);
            }
        }

        /// <summary>
        /// Reads the sessions again and keeps them; the roots are those that are no other session's child.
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
            var childKeys = read.SelectMany(s => s.AssociateKeys).ToHashSet();
            return read.Where(s => !childKeys.Contains(s.Key) && (expression == null || expression.IsMatch(s))).ToList();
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
            var keys = sessionSummary.AssociateKeys.ToHashSet();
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
        /// Lists the service's sessions (all folders), keeps them with their children and alternates marked, and gives
        /// those that match the expression (all when it is null).
        /// </summary>
        public async Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            var uri = Connection.Config.Uri;
            List<ServiceSessionSummary> read;
            using (var client = new HttpRTAClient(uri))
            {
                var page = await client.ListSessionsAsync(cancellationToken: cancellationToken);
                read = (page.Sessions ?? new List<SELNEVO.RTA.Model.Session>()).Select(s => new ServiceSessionSummary(s, uri)).ToList();
            }

            foreach (var summary in read)
            {
                var childKeys = summary.AssociateKeys.ToHashSet();
                summary.Children = read.Where(s => childKeys.Contains(s.Key)).ToList();
                summary.HasAlternates = read.Any(s => s != summary && s.Identifier == summary.Identifier && s.Key != summary.Key);
            }

            lock (summariesLock)
            {
                summaries = read;
            }

            progress?.Report(100.0);
            var matches = expression?.Compile();
            return read.Where(s => matches == null || matches(s)).ToList<ISessionSummary>();
        }

        private void SetState(DataSourceConnectionState newState)
        {
            if (state != newState)
            {
                state = newState;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private List<ServiceSessionSummary> ReadSummaries()
        {
            lock (summariesLock)
            {
                return summaries;
            }
        }
    }
}
