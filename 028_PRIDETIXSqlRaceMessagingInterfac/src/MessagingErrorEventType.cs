/*
 * Sorts reported errors by side, client or server, and by stage: connection, send, receive or
 * socket, plus one server information kind.
 */
namespace PRIDETIX.SqlRace.Messaging.Interface
{
    public enum MessagingErrorEventType
    {
        ClientConnectionError,
        ServerConnectionError,
        ClientMessageSendError,
        ClientMessageReceiveError,
        ServerMessageSendError,
        ServerMessageReceiveError,
        ClientSocketException,
        ServerSocketException,
        ServerMessageInformation
    }
}
