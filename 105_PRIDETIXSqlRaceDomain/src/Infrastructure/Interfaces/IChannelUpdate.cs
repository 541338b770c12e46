namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// The meaning of this interface is that it is a contract that tells the consumer how to deserialize the composed data
    /// </summary>
    /// <remarks>
    /// Note : In the ".Proto.Composed" project, any composed message / composed channel is defined. These sub-composed structure
    /// may be used to define different data composition types. As, in each of those type(s), 'Data' region definition is different,
    /// we create a different composed message(s). Consumer may not know how to deserialize the message, we use this contract to tell the 
    /// consumer at type definition time.
    /// </remarks>
    internal interface IChannelUpdate
    {
        /// <summary>
        /// Timestamp of the first sample in Data.
        /// </summary>
        long StartTimestamp { get; }

        /// <summary>
        /// Encoded payload whose layout depends on the implementing message type.
        /// </summary>
        byte[] Data { get; }
    }
}
