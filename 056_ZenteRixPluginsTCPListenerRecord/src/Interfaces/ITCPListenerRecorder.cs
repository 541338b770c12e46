/*
 * Recorder settings for a TCP listener: the bind address, the port, and the local addresses
 * available to choose from.
 */
using System.Collections.Generic;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Plugins.TCPListenerRecorder.Interfaces
{
    internal interface ITCPListenerRecorder : IRecorder
    {
        IReadOnlyList<string> AvailableIPAddressList { get; }

        string IPAddress { get; set; }

        int Port { get; set; }
    }
}
