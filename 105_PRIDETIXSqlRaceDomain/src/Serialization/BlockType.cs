/*
 * Ushort tags for kinds of serialized blocks; Unknown is 0, so an uninitialised BlockType reads as
 * Unknown.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    public enum BlockType : ushort
    {
        Unknown = 0x00,

        SessionConfiguration = 0x01,
        LoggedChannelData = 0x02,
        RowData = 0x03,
        FilestreamData = 0x04,
        RowDefinitions = 0x05,
        SessionTimestamps = 0x06,
        BinaryItemData = 0x07,

        SessionInformation = 0x08,

        SessionEntities = 0x09,
    }
}
