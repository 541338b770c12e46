using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// Carries the SQL Race connections as they stand after a binding change.
    /// </summary>
    internal class ConnectionEventArgs : EventArgs
    {
        public ConnectionEventArgs(List<ConnectionBase> connections)
        {
            Connections = connections;
        }

        public List<ConnectionBase> Connections { get; }
    }
}
