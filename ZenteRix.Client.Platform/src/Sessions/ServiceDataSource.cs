using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.RTA.API;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// The sessions a data service lists, read through its HTTP API at the connection's address; the summaries last
    /// read answer the look-ups. Its identifier is the one the connection is kept under in the settings.
    /// </summary>
    public sealed class ServiceDataSource : SessionSummariesDataSource, IServiceDataSource
    {
        public ServiceDataSource(Guid instanceIdentifier, string friendlyName, IServiceConnection connection)
        {
            InstanceIdentifier = instanceIdentifier;
            Connection = connection;
            FriendlyName = string.IsNullOrWhiteSpace(friendlyName) ? connection.Config.Uri.Host : friendlyName;
        }

        public IServiceConnection Connection { get; }

        public string Name => FriendlyName;

        public Type Type => typeof(IServiceDataSource);

        /// <summary>
        /// The service's address.
        /// </summary>
        public string Value => Connection.Config.Uri.ToString();

        public string FriendlyName { get; }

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
        /// Lists the service's sessions (all folders) with their children, and gives those that match the expression (all
        /// when it is null).
        /// </summary>
        public override async Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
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
            }

            progress?.Report(100.0);
            var matches = expression?.Compile();
            return read.Where(s => matches == null || matches(s)).ToList<ISessionSummary>();
        }
    }
}
