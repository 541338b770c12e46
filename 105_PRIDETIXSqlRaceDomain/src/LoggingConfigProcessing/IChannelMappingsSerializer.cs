/*
 * Declares conversion of RowChannelMappings to a byte array and back again.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal interface IChannelMappingsSerializer
    {
        byte[] Serialize(RowChannelMappings channelMappings);
        RowChannelMappings Deserialize(byte[] data);
    }
}
