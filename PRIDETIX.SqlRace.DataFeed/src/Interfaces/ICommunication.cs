namespace PRIDETIX.SqlRace.DataFeed.Interfaces
{
    using System;

    /// <summary>
    /// The link a live session sends its messages on and hears its messages from; it is told of
    /// the session's control events.
    /// </summary>
    public interface ICommunication
    {
        /// <summary>
        /// A message for the live session arrived on the link.
        /// </summary>
        event EventHandler<MessageDataEventArgs> MessageDataReceived;

        /// <summary>
        /// True where the link is the server's: a live session there passes its messages on to the clients.
        /// </summary>
        bool IsServer { get; }

        void Send(IMessageData data);

        void OnSessionEvent(object sender, LiveSessionEventArgs args);
    }
}
