/*
 * Decorates another IRTAClient so that each query and data request runs through an IRetryExecutor,
 * which invokes a fresh request lambda on each attempt. Every retried method builds a text label
 * from its name and arguments for the executor's log and timeout messages, and passes a lambda
 * that takes the per-attempt token. Dispose, SetAccessToken and GetServiceInfoAsync go straight to
 * the inner client. One executor serves all methods, so with RTANetworkExceptionRetry a success in
 * one call can end another call's wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using SELNEVO.RTA.API;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Config;
using SELNEVO.RTA.Model.Data;
using SELNEVO.RTA.Model.Index;
using SELNEVO.RTA.Model.Metamodel;

namespace PRIDETIX.SqlRace.RTA.Retry
{
    internal sealed class RetryRTAClient : IRTAClient
    {
        private readonly IRTAClient client;
        private readonly IRetryExecutor retry;

        public RetryRTAClient(IRTAClient client, IRetryExecutor retry)
        {
            // Both collaborators are required, and a null for either throws at construction rather
            // than at first use.
            this.client = client ?? throw new ArgumentNullException(nameof(client));
            this.retry = retry ?? throw new ArgumentNullException(nameof(retry));
        }

        /// <summary>
        /// Forwarded without retry. Disposing this wrapper disposes the inner client it was given.
        /// </summary>
        public void Dispose() => client.Dispose();
        public void SetAccessToken(string accessToken) => client.SetAccessToken(accessToken);

        /// <summary>
        /// Not retried, so an exception from the inner client reaches the caller on the first
        /// failure.
        /// </summary>
        public Task<ServiceInfo> GetServiceInfoAsync(CancellationToken cancellationToken = default)
        {
            return client.GetServiceInfoAsync(cancellationToken);
        }

        public Task<IList<SessionFolder>> GetSessionFoldersAsync(string parentFolder = null, CancellationToken cancellationToken = default)
        {
            // The lambda is invoked again on every attempt, so each retry sends a new request with
            // the token the executor passes in. A null parentFolder shows as empty in the label,
            // giving GetSessionFoldersAsync().
            return retry.RetryAsync(
                $"GetSessionFoldersAsync({parentFolder})",
                ct => client.GetSessionFoldersAsync(parentFolder, ct),
                cancellationToken);
        }

        public Task<SessionMetamodel> GetSessionMetamodelAsync(string folderSubtree = null, SessionOptions options = null, CancellationToken cancellationToken = default)
        {
            // Options appear in the label through their ToString, and null options leave that slot
            // empty.
            return retry.RetryAsync(
                $"{nameof(GetSessionMetamodelAsync)}([FolderSubtree = {folderSubtree}, Options = {options}])",
                ct => client.GetSessionMetamodelAsync(folderSubtree, options, ct),
                cancellationToken);
        }

        public Task<IList<PropertySummary>> QuerySessionMetamodelAsync(string partialMatch, string parentFolder = null, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"{nameof(QuerySessionMetamodelAsync)}({partialMatch}, {parentFolder})",
                ct => client.QuerySessionMetamodelAsync(partialMatch, parentFolder, ct),
                cancellationToken);
        }

        public Task<SessionsPage> ListSessionsAsync(string folderSubtree = null, IList<PropertySort> sort = null, int pageIndex = 0, int pageSize = 0, CancellationToken cancellationToken = default)
        {
            // The sort entries are joined with '|' for the label only: two sorts show their texts
            // as A|B, and a null list gives an empty text. The list itself is what gets sent.
            var sortValue = sort != null ? String.Join("|", sort) : "";
            return retry.RetryAsync(
                $"{nameof(ListSessionsAsync)}(FolderSubtree = {folderSubtree}, {sortValue}, {pageIndex}, {pageSize})",
                ct => client.ListSessionsAsync(folderSubtree, sort, pageIndex, pageSize, ct),
                cancellationToken);
        }

        public Task<SessionsPage> QuerySessionsAsync(string query, string folderSubtree = null, IList<PropertySort> sort = null, int pageIndex = 0, int pageSize = 0, SessionOptions options = null, CancellationToken cancellationToken = default)
        {
            // The sort text is built the same way as in ListSessionsAsync, and folderSubtree is
            // shown under the Scope tag.
            var sortValue = sort != null ? String.Join("|", sort) : "";
            return retry.RetryAsync(
                $"{nameof(QuerySessionsAsync)}({query}, [Scope = {folderSubtree}], {sortValue}, {pageIndex}, {pageSize}, {options})",
                ct => client.QuerySessionsAsync(query, folderSubtree, sort, pageIndex, pageSize, options, ct),
                cancellationToken);
        }

        public Task<Session> FindSessionAsync(string identity, SessionOptions options = null, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"{nameof(FindSessionAsync)}({identity}, [Options = {options}])",
                ct => client.FindSessionAsync(identity, options, ct),
                cancellationToken);
        }

        public Task<bool> HasConfigAsync(string identifier, CancellationToken cancellationToken = default)
        {
            // The config lookups use fixed labels instead of nameof, so their label text does not
            // follow a rename of these methods.
            return retry.RetryAsync(
                $"HasConfigAsync({identifier})",
                ct => client.HasConfigAsync(identifier, ct),
                cancellationToken);
        }

        /// <summary>
        /// A failure leads to another attempt only if the executor treats it as retriable. Anything
        /// else the inner client throws passes through unchanged.
        /// </summary>
        public Task<ConfigData> FindConfigAsync(string identifier, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"FindConfigAsync({identifier})",
                ct => client.FindConfigAsync(identifier, ct),
                cancellationToken);
        }

        /// <summary>
        /// Retry covers only obtaining the reader. Reading from the returned IRTADataReader happens
        /// after RetryAsync has returned, so failures during reading are not retried here.
        /// </summary>
        public Task<IRTADataReader<EventsList>> GetEventsAsync(string sessionIdentity, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"{nameof(GetEventsAsync)}({sessionIdentity}, {startTime}, {endTime})",
                ct => client.GetEventsAsync(sessionIdentity, startTime, endTime, ct),
                cancellationToken);
        }

        /// <summary>
        /// The channels value enters the label through its ToString, and the same set is passed
        /// unchanged to every attempt.
        /// </summary>
        public Task<IRTADataReader<RowDataList>> GetRowDataAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"{nameof(GetRowDataAsync)}({sessionIdentity}, {channels}, {startTime}, {endTime})",
                ct => client.GetRowDataAsync(sessionIdentity, channels, startTime, endTime, ct),
                cancellationToken);
        }

        /// <summary>
        /// Periodic data uses the same label shape and the same range arguments as row data.
        /// </summary>
        public Task<IRTADataReader<PeriodicDataList>> GetPeriodicDataAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"{nameof(GetPeriodicDataAsync)}({sessionIdentity}, {channels}, {startTime}, {endTime})",
                ct => client.GetPeriodicDataAsync(sessionIdentity, channels, startTime, endTime, ct),
                cancellationToken);
        }

        public Task<IRTADataReader<TimestampedDataList>> GetTimestampedDataAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"{nameof(GetTimestampedDataAsync)}({sessionIdentity}, {channels}, {startTime}, {endTime})",
                ct => client.GetTimestampedDataAsync(sessionIdentity, channels, startTime, endTime, ct),
                cancellationToken);
        }

        /// <summary>
        /// The chunk readers follow the same pattern as the decoded readers above: one label with
        /// the session, the channels where present and the time bounds, and a retried call that
        /// yields only the reader.
        /// </summary>
        public Task<IRTADataReader<Chunk>> GetEventChunksAsync(string sessionIdentity, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"{nameof(GetEventChunksAsync)}({sessionIdentity}, {startTime}, {endTime})",
                ct => client.GetEventChunksAsync(sessionIdentity, startTime, endTime, ct),
                cancellationToken);
        }

        public Task<IRTADataReader<Chunk>> GetRowDataChunksAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"{nameof(GetRowDataChunksAsync)}({sessionIdentity}, {channels}, {startTime}, {endTime})",
                ct => client.GetRowDataChunksAsync(sessionIdentity, channels, startTime, endTime, ct),
                cancellationToken);
        }

        public Task<IRTADataReader<Chunk>> GetPeriodicDataChunksAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"{nameof(GetPeriodicDataChunksAsync)}({sessionIdentity}, {channels}, {startTime}, {endTime})",
                ct => client.GetPeriodicDataChunksAsync(sessionIdentity, channels, startTime, endTime, ct),
                cancellationToken);
        }

        /// <summary>
        /// As with the other chunk methods, the null default times are forwarded as they are and
        /// shown empty in the label.
        /// </summary>
        public Task<IRTADataReader<Chunk>> GetTimestampedDataChunksAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default)
        {
            return retry.RetryAsync(
                $"{nameof(GetTimestampedDataChunksAsync)}({sessionIdentity}, {channels}, {startTime}, {endTime})",
                ct => client.GetTimestampedDataChunksAsync(sessionIdentity, channels, startTime, endTime, ct),
                cancellationToken);
        }
    }
}
