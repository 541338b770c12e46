// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions
{
    public interface ISessionManagementService : IDisposable
    {
        event EventHandler<ISessionInfo> LiveSessionStarted;
        event EventHandler<ISessionInfo> LiveSessionEnded;
        event EventHandler<ISessionInfo> LiveSessionStateChange;
        event EventHandler<ISessionAssociationInfo> NewAssociationDetected;

        ApiResult<IReadOnlyList<ISessionInfo>> GetAllSessions();
        ApiResult<ISessionInfo> GetSessionInfo(string dataSource, string sessionKey);
        void Initialise();
        void Start();
        void Stop();
    }
}
