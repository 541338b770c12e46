using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Common.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization;

/// Contains slow row data
/// Channel ids are the ordered list of the channels that each row contains. IE the first uint is channel id for the first entry in the rowdata and so on
/// RowData Pairs map timestamps to row data.  The list is in the order the rowdata values were inserted.  This relates to the channel ids
internal class RowDataContainer
{
    // There are 4 bytes for the overall size in bytes in this metadata
    // RowCount - 4 bytes (int)
    // RowSize - 4 Bytes (uint)
    // 
    // Row1 - 8 bytes (long) for timestamp (key)
    // N-Row1 bytes for the channel data (byte[]) (value)
    // R2
    // R3
    private const int MetaDataSizeInBytes = 4;

    private readonly IList<uint> channelIds;
    private readonly IList<KeyValuePair<long, byte[]>> rowDataPairs;

    public RowDataContainer(IList<uint> channelIds, IList<KeyValuePair<long, byte[]>> rowDataPairs)
    {
        this.channelIds = channelIds;
        this.rowDataPairs = rowDataPairs;
    }

    public bool ContainsData => RowDataPairs.Count > 0;

    public IList<uint> ChannelIds => channelIds;

    public IList<KeyValuePair<long, byte[]>> RowDataPairs => rowDataPairs;

    /// <summary>
    /// Layout: total size (uint), channel count (int), channel ids, row count (int), row size
    /// (uint), then each row as a timestamp and its value. DeserializeFromStream reads in this same
    /// order.
    /// </summary>
    public void SerializeToStream(Stream stream)
    {
        var totalSizeInBytes = GetSizeInBytes();

        stream.WriteUInt32(totalSizeInBytes);

        WriteChannels(stream);

        WriteRowData(stream);
    }

    public static RowDataContainer DeserializeFromStream(Stream stream)
    {
        // The leading size is read only to move past it; it is not checked.
        stream.ReadUInt32();

        var channels = ReadChannels(stream);

        var rowData = ReadRowData(stream);

        return new RowDataContainer(channels, rowData);
    }


    private void WriteRowData(Stream stream)
    {
        stream.WriteInt32(RowDataPairs.Count);

        // Only the first row sets the row size, so every value must have that row's length for the
        // reader to stay aligned.
        var rowSizeInBytes = GetRowSizeInBytes();

        // All row pairs should be the same size
        stream.WriteUInt32(rowSizeInBytes);

        foreach (var rowDataPair in RowDataPairs)
        {
            stream.WriteInt64(rowDataPair.Key);

            stream.Write(rowDataPair.Value, 0, rowDataPair.Value.Length);
        }
    }

    private static IList<KeyValuePair<long, byte[]>> ReadRowData(Stream stream)
    {
        var count = stream.ReadInt32();
        // The stored row size includes the 8-byte timestamp, so subtracting 8 gives the value
        // length. With no rows the stored size is 8, giving 0.
        var valueSize = stream.ReadUInt32() - 8;
        
        var rowDataPairs = new List<KeyValuePair<long, byte[]>>(count);

        for (var index = 0; index < count; ++index)
        {
            var timestamp = stream.ReadInt64();

            var dataBlockForTimestamp = new byte[valueSize];
            stream.ReadIntoBuffer(dataBlockForTimestamp);
            var element = new KeyValuePair<long, byte[]>(timestamp, dataBlockForTimestamp);

            rowDataPairs.Add(element);
        }

        return rowDataPairs;
    }

    private void WriteChannels(Stream stream)
    {
        stream.WriteInt32(ChannelIds.Count);

        foreach (var channelId in ChannelIds) 
            stream.WriteUInt32(channelId);
    }

    private static IList<uint> ReadChannels(Stream stream)
    {
        var count = stream.ReadInt32();

        var channels = new List<uint>(count);
        for (var index = 0; index < count; ++index)
        {
            var channelId = stream.ReadUInt32();
            
            channels.Add(channelId);
        }

        return channels;
    }

    // Row1 - 8 bytes (long) for timestamp (key)
    // N-Row1 bytes for the channel data (value)
    // R2
    // R3

    /// Gets the total size in bytes of the container including all timestamps and data values
    public uint GetSizeInBytes()
    {
        // With 2 channels and 3 rows of 6-byte values this gives 4 + 2*4 + 3*(8+6) = 54.
        var metaDataSizeInBytes = MetaDataSizeInBytes + (ChannelIds.Count*sizeof(uint)); // For channel ids too
            
        return (uint)metaDataSizeInBytes + ((uint)RowDataPairs.Count)*GetRowSizeInBytes();
    }

    private uint GetRowSizeInBytes()
    {
        var totalSizeInBytes = 8u; //timestamp

        // With no rows, only the 8 timestamp bytes are counted.
        if (RowDataPairs.Count > 0)
            totalSizeInBytes += (uint)RowDataPairs[0].Value.Length;
            
        return totalSizeInBytes;
    }
}
