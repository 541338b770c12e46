using System;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    /// <summary>
    /// One parameter of a live session took a new value from the dashboard server.
    /// </summary>
    internal sealed class ParameterDataUpdatedEventArgs : EventArgs
    {
        public ParameterDataUpdatedEventArgs(IDashboardLiveSession session, IDashboardParameterData data)
        {
            Session = session;
            Data = data;
        }

        public IDashboardLiveSession Session { get; }

        public IDashboardParameterData Data { get; }
    }
}
