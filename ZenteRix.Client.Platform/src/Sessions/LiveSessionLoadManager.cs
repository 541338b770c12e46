using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ILiveSessionLoadManager"/> over the session service: the session a recorder records (its session key at
    /// its SQL Race connection) is loaded into its mapping's composite session, in the set the mapping is held for; the
    /// mapping notes whether the session comes from the line it monitors or from the recorder.
    /// </summary>
    public sealed class LiveSessionLoadManager : ILiveSessionLoadManager
    {
        private readonly ISessionService sessionService;
        private readonly ISessionLoadRequestFactory sessionLoadRequestFactory;
        private readonly IRecordersMappingManager recordersMappingManager;
        private readonly ILogger logger;

        public LiveSessionLoadManager(ISessionService sessionService, ISessionLoadRequestFactory sessionLoadRequestFactory,
            IRecordersMappingManager recordersMappingManager, ILogger logger)
        {
            this.sessionService = sessionService;
            this.sessionLoadRequestFactory = sessionLoadRequestFactory;
            this.recordersMappingManager = recordersMappingManager;
            this.logger = logger;
        }

        public void LoadLiveSession(RecorderMappingModel recorderMapping, IRecorder recorder, bool isLineMonitoring)
        {
            var mapping = recordersMappingManager.GetMappings(recorder.InstanceIdentifier).FirstOrDefault(m => m.InstanceIdentifier == recorderMapping.InstanceIdentifier);
            if (mapping == null)
            {
                logger.Warning($"Live session of recorder '{recorder.Name}' not loaded: its mapping is held for no set.");
                return;
            }

            // The recorder's own connection (RecorderBase's form: the engine when one is set, and the data source).
            var connectionString = string.IsNullOrEmpty(recorder.DbEngine) ? $"Data Source={recorder.DataSource}" : $"DbEngine={recorder.DbEngine};Data Source={recorder.DataSource}";
            Core.Initialize();
            var summary = SessionManager.CreateSessionManager().FindSummaryBy(recorder.SessionKey, connectionString);
            if (summary == null)
            {
                logger.Warning($"Live session {recorder.SessionKey} of recorder '{recorder.Name}' is not found at its connection.");
                return;
            }

            recorderMapping.LoadedFrom = isLineMonitoring ? SessionLoadSource.Line : SessionLoadSource.Recorder;
            var request = sessionLoadRequestFactory.Create(new CompositeSessionContainerIdentifier(mapping.CompositeSessionContainerId),
                new CompositeSessionIdentifier(recorderMapping.CompositeSessionIdentifier), new SqlRaceSessionSummary(summary, connectionString, null),
                new DatabaseSessionLoadRequestContext(connectionString),
                recorderMapping.PromoteToPrimary ? SessionLoadStrategy.Add | SessionLoadStrategy.FocusOnLoadCompletion : SessionLoadStrategy.Add,
                recorderMappingInfo: recorderMapping);
            sessionService.QueueSessionLoadRequest(request, new List<string>());
        }
    }
}
