using System;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    /// <summary>
    /// The server reported a new status for this live session.
    /// </summary>
    internal sealed class SessionStatusUpdatedEventArgs : EventArgs
    {
        public SessionStatusUpdatedEventArgs(IDashboardLiveSession session)
        {
            Session = session;
        }

        public IDashboardLiveSession Session { get; }
    }
}
