using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionBrowserController"/> through the session service: each load is a load request of the session's
    /// kind (file, database, data service) queued on the session service, the loads of one drop grouped by their batch;
    /// a load that replaces the set's sessions clears the set first.
    /// </summary>
    public sealed class SessionBrowserController : ISessionBrowserController
    {
        private readonly ISessionService sessionService;
        private readonly ISessionLoadRequestFactory sessionLoadRequestFactory;
        private readonly ISessionUnloadRequestFactory sessionUnloadRequestFactory;
        /// <summary>
        /// Lazy, so the watcher service is only resolved when ReindexFolder first needs it.
        /// </summary>
        private readonly Lazy<IFileSessionWatcherService> fileSessionWatcherService;

        public SessionBrowserController(ISessionService sessionService, ISessionLoadRequestFactory sessionLoadRequestFactory,
            ISessionUnloadRequestFactory sessionUnloadRequestFactory, Lazy<IFileSessionWatcherService> fileSessionWatcherService)
        {
            this.fileSessionWatcherService = fileSessionWatcherService;
            this.sessionService = sessionService;
            this.sessionLoadRequestFactory = sessionLoadRequestFactory;
            this.sessionUnloadRequestFactory = sessionUnloadRequestFactory;
        }

        public void LoadFileSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, ISessionSummary sessionSummary, string filePath, IEnumerable<string> associateFilePaths,
            SessionLoadStrategy loadStrategy, RecorderMappingModel recorderMappingModel)
        {
            Queue(compositeSessionContainerIdentifier, compositeSessionIdentifier, appendBatchIdentifier, viewTypes, sessionSummary,
                new FileSessionLoadRequestContext(filePath, associateFilePaths), loadStrategy, recorderMappingModel);
        }

        public void LoadDatabaseSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, ISessionSummary sessionSummary,
            IEnumerable<(SessionKey SessionKey, string ConnectionString)> associates, SessionLoadStrategy loadStrategy, RecorderMappingModel recorderMappingModel)
        {
            Queue(compositeSessionContainerIdentifier, compositeSessionIdentifier, appendBatchIdentifier, viewTypes, sessionSummary,
                new DatabaseSessionLoadRequestContext(sessionSummary.ConnectionString, associates.Select(a => a.SessionKey).ToList()), loadStrategy, recorderMappingModel);
        }

        public void LoadServiceSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, IServiceSessionSummary sessionSummary, IEnumerable<string> associateIdentities,
            SessionLoadStrategy loadStrategy, RecorderMappingModel recorderMappingModel)
        {
            Queue(compositeSessionContainerIdentifier, compositeSessionIdentifier, appendBatchIdentifier, viewTypes, sessionSummary,
                new ServiceSessionLoadRequestContext(sessionSummary.ServiceUri, null, sessionSummary.Identity, associateIdentities.ToList()), loadStrategy,
                recorderMappingModel);
        }

        public void Remove(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionContainerKey compositeSessionContainerKey,
            CompositeSessionIdentifier compositeSessionIdentifier, CompositeSessionKey compositeSessionKey)
        {
            // The caller supplies both keys; nothing is looked up, unlike RemoveSession.
            sessionService.QueueSessionUnloadRequest(sessionUnloadRequestFactory.Create(compositeSessionContainerIdentifier, compositeSessionContainerKey,
                compositeSessionIdentifier, compositeSessionKey));
        }

        /// <summary>
        /// Unloads the session through an unload request that names it (its composite session found in the set).
        /// </summary>
        public void RemoveSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            SessionIdentifier sessionIdentifier)
        {
            // Container and composite session are found by instance identifier; if either is
            // missing, no request is queued.
            var container = sessionService.CompositeSessionContainerControllers.FirstOrDefault(c => c.InstanceIdentifier == compositeSessionContainerIdentifier);
            var compositeSession = container?.CompositeSessions.FirstOrDefault(s => s.InstanceIdentifier == compositeSessionIdentifier);
            if (compositeSession == null)
            {
                return;
            }

            sessionService.QueueSessionUnloadRequest(sessionUnloadRequestFactory.Create(compositeSessionContainerIdentifier, container.Key,
                compositeSessionIdentifier, compositeSession.Key, sessionIdentifier));
        }

        public async Task ReindexFolder(string folderPath, CancellationToken cancellationToken)
        {
            // Every folder that claims the path is read, one after another; the returned summaries
            // are not kept, only the read is awaited.
            foreach (var folder in fileSessionWatcherService.Value.FolderConnections.Where(f => f.FolderBelongsToThisDataSource(folderPath)))
            {
                await folder.GetRootSessionSummaries(null, cancellationToken, null);
            }
        }

        /// <summary>
        /// A load of a batch (a batch identifier given) carries <see cref="SessionLoadStrategy.Batch"/>.
        /// </summary>
        private void Queue(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, ISessionSummary sessionSummary, ISessionLoadRequestContext context,
            SessionLoadStrategy loadStrategy, RecorderMappingModel recorderMappingModel)
        {
            // Guid.Empty means the load belongs to no batch.
            if (appendBatchIdentifier != Guid.Empty)
            {
                loadStrategy |= SessionLoadStrategy.Batch;
            }

            var request = sessionLoadRequestFactory.Create(compositeSessionContainerIdentifier, compositeSessionIdentifier, sessionSummary, context,
                loadStrategy, appendBatchIdentifier, recorderMappingModel);
            // Set after the factory runs, so this overrides whatever the factory chose. Either
            // flag is enough: UnloadAll | Batch gives true, Batch alone gives false.
            request.ClearContainer = (loadStrategy & (SessionLoadStrategy.ReplaceNoExisting | SessionLoadStrategy.UnloadAll)) != 0;
            sessionService.QueueSessionLoadRequest(request, viewTypes);
        }
    }
}
