namespace PRIDETIX.SqlRace.DataFeed
{
    using PRIDETIX.SqlRace.DataFeed.Enumerators;
    using PRIDETIX.SqlRace.DataFeed.Interfaces;

    /// <summary>
    /// A message that a live session sends.
    /// </summary>
    internal class MessageData : IMessageData
    {
        /// <summary>
        /// The array is stored as given, so later changes to it show through.
        /// </summary>
        public MessageData(byte[] data, MessagePriorityType priority)
        {
            Data = data;
            Priority = priority;
        }

        public byte[] Data { get; private set; }

        public MessagePriorityType Priority { get; private set; }
    }
}
