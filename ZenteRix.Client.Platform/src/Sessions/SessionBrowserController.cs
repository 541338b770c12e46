using System;
using System.Collections.Generic;
using System.Linq;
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

        public SessionBrowserController(ISessionService sessionService, ISessionLoadRequestFactory sessionLoadRequestFactory,
            ISessionUnloadRequestFactory sessionUnloadRequestFactory)
        {
            this.sessionService = sessionService;
            this.sessionLoadRequestFactory = sessionLoadRequestFactory;
            this.sessionUnloadRequestFactory = sessionUnloadRequestFactory;
        }

        public void LoadFileSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, ISessionSummary sessionSummary, string filePath, IEnumerable<string> associateFilePaths,
            SessionLoadStrategy loadStrategy, RecorderMappingModel recorderMappingModel)
        {
            Queue(compositeSessionContainerIdentifier, compositeSessionIdentifier, appendBatchIdentifier, viewTypes, sessionSummary,
                new FileSessionLoadRequestContext(filePath, associateFilePaths), loadStrategy);
        }

        public void LoadDatabaseSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, ISessionSummary sessionSummary,
            IEnumerable<(SessionKey SessionKey, string ConnectionString)> associates, SessionLoadStrategy loadStrategy, RecorderMappingModel recorderMappingModel)
        {
            Queue(compositeSessionContainerIdentifier, compositeSessionIdentifier, appendBatchIdentifier, viewTypes, sessionSummary,
                new DatabaseSessionLoadRequestContext(sessionSummary.ConnectionString, associates.Select(a => a.SessionKey).ToList()), loadStrategy);
        }

        public void LoadServiceSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, IServiceSessionSummary sessionSummary, IEnumerable<string> associateIdentities,
            SessionLoadStrategy loadStrategy, RecorderMappingModel recorderMappingModel)
        {
            Queue(compositeSessionContainerIdentifier, compositeSessionIdentifier, appendBatchIdentifier, viewTypes, sessionSummary,
                new ServiceSessionLoadRequestContext(sessionSummary.ServiceUri, null, sessionSummary.Identity, associateIdentities.ToList()), loadStrategy);
        }

        public void Remove(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionContainerKey compositeSessionContainerKey,
            CompositeSessionIdentifier compositeSessionIdentifier, CompositeSessionKey compositeSessionKey)
        {
            sessionService.QueueSessionUnloadRequest(sessionUnloadRequestFactory.Create(compositeSessionContainerIdentifier, compositeSessionContainerKey,
                compositeSessionIdentifier, compositeSessionKey));
        }

        private void Queue(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, ISessionSummary sessionSummary, ISessionLoadRequestContext context,
            SessionLoadStrategy loadStrategy)
        {
            var request = sessionLoadRequestFactory.Create(compositeSessionContainerIdentifier, compositeSessionIdentifier, sessionSummary, context,
                loadStrategy, appendBatchIdentifier);
            request.ClearContainer = (loadStrategy & (SessionLoadStrategy.ReplaceNoExisting | SessionLoadStrategy.UnloadAll)) != 0;
            sessionService.QueueSessionLoadRequest(request, viewTypes);
        }
    }
}
