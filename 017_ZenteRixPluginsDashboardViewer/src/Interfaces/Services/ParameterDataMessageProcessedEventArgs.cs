using System;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    /// <summary>
    /// Every entry of one parameter data message from the server at this address was applied.
    /// </summary>
    internal sealed class ParameterDataMessageProcessedEventArgs : EventArgs
    {
        public ParameterDataMessageProcessedEventArgs(string serverIpAddress)
        {
            ServerIpAddress = serverIpAddress;
        }

        public string ServerIpAddress { get; }
    }
}
