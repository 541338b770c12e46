using System;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    /// <summary>
    /// The status of this server connection changed.
    /// </summary>
    internal sealed class ServerStatusUpdatedEventArgs : EventArgs
    {
        public ServerStatusUpdatedEventArgs(IServerConnection connection)
        {
            Connection = connection;
        }

        public IServerConnection Connection { get; }
    }
}
