using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// A store of sessions (database, files, data service).
    /// </summary>
    public interface IDataSource
    {
        Guid InstanceIdentifier { get; }

        string Name { get; }

        /// <summary>
        /// The kind of source (the interface of its kind: folder, database, data service, files).
        /// </summary>
        Type Type { get; }

        /// <summary>
        /// Where the store is (connection, folder or file paths), as older settings kept it.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// The name the user sees.
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// Whether the user ticked the source to browse it.
        /// </summary>
        bool IsChecked { get; set; }

        event EventHandler<ValueChangedEventArgs<bool>> IsCheckedChanged;

        bool IsEnabled { get; set; }

        event EventHandler<ValueChangedEventArgs<bool>> IsEnabledChanged;

        DataSourceConnectionState State { get; }

        event EventHandler StateChanged;

        /// <summary>
        /// The text the source is kept under in the settings (the same for the same store).
        /// </summary>
        string GetDataSourceKey();

        /// <summary>
        /// The name of the store's root (folder, database) shown with its sessions.
        /// </summary>
        string GetDataSourceName();

        /// <summary>
        /// Finds out whether the store can be reached and sets <see cref="State"/>.
        /// </summary>
        Task RefreshConnectionState(CancellationToken cancellationToken);

        /// <summary>
        /// The summaries of the sessions that are no other session's associate and match the query (all when it is
        /// null).
        /// </summary>
        Task<IReadOnlyCollection<ISessionSummary>> GetRootSessionSummaries(ZenteRix.Api.Search.Expression expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress);

        /// <summary>
        /// The values of the details of the sessions last read, one group a detail name.
        /// </summary>
        Task<IReadOnlyCollection<ZenteRix.Api.Filter.FilterGroup>> GetFilterGroups(CancellationToken cancellationToken);

        /// <summary>
        /// The session's associates held by the source.
        /// </summary>
        Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken cancellationToken);

        /// <summary>
        /// The other sessions of the source with the session's identifier.
        /// </summary>
        Task<IReadOnlyCollection<ISessionSummary>> GetAlternatesOf(ISessionSummary sessionSummary, CancellationToken cancellationToken);

        /// <summary>
        /// The summary of the session last read under the key; null when there is none.
        /// </summary>
        ISessionSummary GetSessionSummary(SessionKey sessionKey);

        /// <summary>
        /// The summaries of the stored sessions that match the expression (all when it is null).
        /// </summary>
        Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress);
    }
}
