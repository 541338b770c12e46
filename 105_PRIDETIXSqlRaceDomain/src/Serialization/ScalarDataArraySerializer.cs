/*
 * Converts a ScalarDataArray to and from a headerless run of records, each an 8-byte timestamp
 * followed by ScalarDataLength bytes of value. The byte[] methods allocate their own output, while
 * the PersistenceBuffer methods reuse a caller-owned buffer whose Length marks the valid bytes.
 * Reading needs the same value length the writer used, because the number of records is inferred
 * from the total length.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.ScalarData;

namespace PRIDETIX.SqlRace.Domain.Serialization;

internal class ScalarDataArraySerializer
{
    /// <summary>
    /// The record count is data.Length / (8 + scalarDataLength), rounded down. For instance, with
    /// scalarDataLength 4 each record is 12 bytes, so 30 bytes give 2 records and the remaining 6
    /// bytes are skipped.
    /// </summary>
    public void Deserialize(byte[] data, int scalarDataLength, ScalarDataArray scalarDataArray)
    {
        // Calculate number of rows from length of data byte array 
        int count = data.Length / (8 + scalarDataLength);

        using (var stream = new MemoryStream(data))
            for (int index = 0; index < count; index++)
            {
                var timestamp = stream.ReadInt64();
                // Each timestamp gets its own freshly allocated value array.
                var value = new byte[scalarDataLength];
                stream.ReadIntoBuffer(value);
                scalarDataArray.AddData(timestamp, value);
            }
    }
        
    internal byte[] Serialize(ScalarDataArray scalarDataArray)
    {
        // With no scalars, an empty array is returned without creating a stream.
        int rowCount = scalarDataArray.ScalarCount;
        if (rowCount == 0)
        {
            return new byte[] { };
        }

        // The initial capacity is only a hint. The stream stays expandable, and ToArray yields
        // exactly the bytes written.
        using (var stream = new MemoryStream(scalarDataArray.CalculateDataSizeInBytes(rowCount, scalarDataArray.ScalarDataLength)))
        {
            try
            {
                for (int index = 0; index < scalarDataArray.Data.Keys.Count; ++index)
                {
                    var timestamp = scalarDataArray.Data.Keys[index];
                    stream.WriteInt64(timestamp);
                    // Exactly ScalarDataLength bytes are copied from each stored value, so every
                    // record has the same width that Deserialize expects.
                    stream.Write(scalarDataArray.Data[timestamp], 0, scalarDataArray.ScalarDataLength);
                }
            }
            catch (Exception)
            {
                // do nothing - if any error occurs we just return what has been written so far
            }
            return stream.ToArray();
        }
    }
        
    public void Deserialize(PersistenceBuffer buffer, int scalarDataLength, ScalarDataArray scalarDataArray)
    {
        // buffer.Length, not the capacity of buffer.Data, bounds the read, so leftover bytes
        // beyond the valid length are ignored.
        int count = buffer.Length / (8 + scalarDataLength);
        using var stream = new MemoryStream(buffer.Data);
        for (var index = 0; index < count; index++)
        {
            var timestamp = stream.ReadInt64();
            var value = new byte[scalarDataLength];
            stream.ReadIntoBuffer(value);
            scalarDataArray.AddData(timestamp, value);
        }
    }
        
    public void Serialize(ScalarDataArray scalarDataArray, PersistenceBuffer data)
    {
        int rowCount = scalarDataArray.ScalarCount;
        if (rowCount == 0)
        {
            // Setting Length to 0 makes a later Deserialize compute a count of 0 and read nothing.
            data.Length = 0; // Ensure the buffer contents doesn't contain garbage
            return;
        }
        
        var calculateDataSizeInBytes = scalarDataArray.CalculateDataSizeInBytes(rowCount, scalarDataArray.ScalarDataLength);
        data.EnsureCapacity(calculateDataSizeInBytes);
        // The stream is created over data.Data after EnsureCapacity. A MemoryStream over an
        // existing array cannot expand, so the array must already hold every record.
        using var stream = new MemoryStream(data.Data);
        try
        {
            // The loop is bounded by ScalarCount and indexes Data.Keys by position.
            for (var index = 0; index < rowCount; ++index)
            {
                var timestamp = scalarDataArray.Data.Keys[index];
                stream.WriteInt64(timestamp);
                stream.Write(scalarDataArray.Data[timestamp], 0, scalarDataArray.ScalarDataLength);
            }
        }
        catch (Exception)
        {
            // do nothing - if any error occurs we just keep what has been written so far
        }

        // Length comes from the precomputed size, not from how far the stream advanced.
        data.Length = calculateDataSizeInBytes;
    }
}
