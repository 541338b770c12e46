using System;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication
{
    /// <summary>
    /// A running connection to one dashboard server's feed; disposing it stops the connection.
    /// </summary>
    internal interface IClientChannel : IDisposable
    {
    }
}
