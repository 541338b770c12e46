/*
 * Defines the callbacks that receive decoded config, data and lap messages together with the
 * endpoint of the client that sent each one.
 */
using System.Net;
using ZenteRix.Plugins.TCPListenerRecorder.Messages;

namespace ZenteRix.Plugins.TCPListenerRecorder.Interfaces
{
    internal interface IMessageHandler
    {
        void ProcessConfigMessage(ConfigMessage msg, EndPoint client);

        void ProcessDataMessage(DataMessage msg, EndPoint client);

        void ProcessLapMessage(LapMessage msg, EndPoint client);
    }
}
