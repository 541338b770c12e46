using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.Domain;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ISessionSummary = ZenteRix.Api.Data.Sessions.ISessionSummary;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// The sessions stored in one of the user's databases, read through SQL Race at its connection string; the
    /// summaries last read answer the look-ups.
    /// </summary>
    public sealed class DatabaseDataSource : SessionSummariesDataSource, IDatabaseDataSource
    {
        public DatabaseDataSource(IDatabaseConnection connection)
        {
            Connection = connection;
        }

        public IDatabaseConnection Connection { get; }

        public string Name => Connection.FriendlyName;

        public Type Type => typeof(IDatabaseDataSource);

        /// <summary>
        /// The connection string.
        /// </summary>
        public string Value => GetConnectionString();

        public string FriendlyName => Connection.FriendlyName;

        public string GetConnectionString()
        {
            return Connection.ConnectionString;
        }

        /// <summary>
        /// Two sources with the same connection string share one key.
        /// </summary>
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
            // Connecting is set on the calling thread before the task starts, so a caller sees it
            // as soon as this returns.
            SetState(DataSourceConnectionState.Connecting);
            return Task.Run(() =>
            {
                try
                {
                    Core.Initialize();
                    // Asking for at most one summary is enough to test the connection; any
                    // exception from initialising or reading marks the source faulted.
                    SessionManager.CreateSessionManager().Find(GetConnectionString(), 1, null, null);
                    SetState(DataSourceConnectionState.Connected);
                }
                catch (Exception)
                {
                    // The exception is swallowed, so the task completes normally; the state is the
                    // only result. The token only stops the run if it is cancelled before the task
                    // starts.
                    SetState(DataSourceConnectionState.Faulted);
                }
            }, cancellationToken);
        }

        public override Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            // Read once on the calling thread, so every summary of one read carries the same
            // connection string.
            var connectionString = GetConnectionString();
            return Task.Run<IReadOnlyCollection<ISessionSummary>>(() =>
            {
                // A null expression keeps every summary; otherwise it is compiled once for the
                // whole read.
                var matches = expression?.Compile();
                var read = SqlRaceConnections.FindSessions(connectionString)
                    .Select(s => (ISessionSummary)new SqlRaceSessionSummary(s, connectionString, null))
                    .Where(s => matches == null || matches(s))
                    .ToList();
                // Progress jumps straight to 100 once the whole list is built; a null reporter is
                // allowed.
                progress?.Report(100.0);
                return read;
            }, cancellationToken);
        }
    }
}
