using System;
using System.ServiceModel;

namespace PRIDETIX.SqlRace.Messaging
{
    /// <summary>
    /// Callback contract named by IServerCallback; the server calls it on each subscribed client's
    /// session to push messages.
    /// </summary>
    internal interface IClientCallback
    {
        /// <summary>
        /// One-way, so the server's call returns without waiting for the client to handle the
        /// message.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendMessage(byte[] message);
    }

    /// <summary>
    /// Interface to support full duplex communcations, the server interface will
    /// allow clients to subscribe and the server will be able to send messages back
    /// to all subscribers
    /// </summary>
    [ServiceContract(Namespace="PRIDETIX.SqlRace.Communications", CallbackContract=typeof(IClientCallback), SessionMode = SessionMode.Required)]
    internal interface IServerCallback
    {
        /// <summary>
        /// Sends a request down to the server, expects a response directly on the Send
        /// </summary>
        [OperationContract(IsOneWay = false)]
        byte[] SendAndReceiveMessage(byte[] message);

        /// <summary>
        /// Sends an event to the server
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendMessage(byte[] message);

        /// <summary>
        /// Subscribes to the server
        /// </summary>
        [OperationContract(IsOneWay = false)]
        UInt16 Subscribe(Guid clientIdentifier, UInt16 clientVersion, string clientIpAddress);
    }
}
