namespace PRIDETIX.SqlRace.DataFeed.Interfaces
{
    using PRIDETIX.SqlRace.DataFeed.Enumerators;

    /// <summary>
    /// One message of a live session as it is sent: its bytes and how urgently.
    /// </summary>
    public interface IMessageData
    {
        byte[] Data { get; }

        MessagePriorityType Priority { get; }
    }
}
