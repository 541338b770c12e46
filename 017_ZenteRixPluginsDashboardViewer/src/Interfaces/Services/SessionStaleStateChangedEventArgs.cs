using System;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    /// <summary>
    /// This live session became stale, or fresh again.
    /// </summary>
    internal sealed class SessionStaleStateChangedEventArgs : EventArgs
    {
        public SessionStaleStateChangedEventArgs(IDashboardLiveSession session)
        {
            Session = session;
        }

        public IDashboardLiveSession Session { get; }
    }
}
