/*
 * Declares events for sessions that start, stop, update or change association. It also declares
 * queries for one session, found by data source and session key, or for all sessions at once.
 */
using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    public interface ISessionInfoProvider
    {
        event EventHandler<RecorderSessionInfo> SessionStarted;
        event EventHandler<RecorderSessionInfo> SessionStopped;
        event EventHandler<RecorderSessionInfo> SessionUpdated;
        event EventHandler<RecorderSessionAssociationInfo> SessionAssociationUpdated; 
        RecorderSessionInfo GetSessionInfo(string dataSource, string sessionKey);
        IReadOnlyList<RecorderSessionInfo> GetAllSessions();
    }
}
