namespace PRIDETIX.SqlRace.DataFeed.Enumerators
{
    /// <summary>
    /// How a message is sent: configuration goes ahead of the data (High).
    /// </summary>
    public enum MessagePriorityType
    {
        Normal,
        High
    }
}
