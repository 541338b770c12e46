// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using MA.Streaming.Core.InProcess;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Services
{
    /// <summary>
    /// Answers session queries from the in-process broker and, once started, reports its session
    /// changes.
    /// </summary>
    internal sealed class SessionManagementService : ISessionManagementService
    {
        private readonly InProcessStreamBroker broker;
        private bool initialised;
        private bool started;

        public SessionManagementService(InProcessStreamBroker broker)
        {
            this.broker = broker;
        }

        public event EventHandler<ISessionInfo> LiveSessionStarted;
        public event EventHandler<ISessionInfo> LiveSessionEnded;
        public event EventHandler<ISessionInfo> LiveSessionStateChange;
        public event EventHandler<ISessionAssociationInfo> NewAssociationDetected;

        public ApiResult<IReadOnlyList<ISessionInfo>> GetAllSessions()
        {
            return ApiResult<IReadOnlyList<ISessionInfo>>.Ok(broker.GetSessions().Select(x => (ISessionInfo)new SessionInfo(x)).ToList());
        }

        public ApiResult<ISessionInfo> GetSessionInfo(string dataSource, string sessionKey)
        {
            var session = broker.GetSession(dataSource, sessionKey);
            return session is null
                ? ApiResult<ISessionInfo>.Fail($"Session {sessionKey} of {dataSource} is not known.")
                : ApiResult<ISessionInfo>.Ok(new SessionInfo(session));
        }

        public void Initialise()
        {
            initialised = true;
        }

        public void Start()
        {
            if (started || !initialised)
            {
                return;
            }

            broker.SessionStarted += Broker_SessionStarted;
            broker.SessionEnded += Broker_SessionEnded;
            started = true;
        }

        public void Stop()
        {
            if (!started)
            {
                return;
            }

            broker.SessionStarted -= Broker_SessionStarted;
            broker.SessionEnded -= Broker_SessionEnded;
            started = false;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Broker_SessionStarted(object sender, BrokerSession e) => LiveSessionStarted?.Invoke(this, new SessionInfo(e));

        private void Broker_SessionEnded(object sender, BrokerSession e) => LiveSessionEnded?.Invoke(this, new SessionInfo(e));
    }
}
