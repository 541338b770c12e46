/*
 * Converts a RowDataArray to and from a flat run of fixed-size records. Each record is an 8-byte
 * timestamp followed by RowDataLength bytes of row data, and there is no header or row count. One
 * pair of methods works on a plain byte[] and the other pair on a reusable PersistenceBuffer.
 * Readers must be given the same row length the writer used, because the row count is derived only
 * from the byte length. Deserialize adds rows to the array it is given rather than creating one.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;

namespace PRIDETIX.SqlRace.Domain.Serialization;

internal class RowDataArraySerializer
{
    /// <summary>
    /// The count is data.Length / (8 + rowDataLength), and integer division drops a trailing
    /// partial record. For example, with rowDataLength 12 each record is 20 bytes, so a 105-byte
    /// array yields 5 rows and its last 5 bytes are never read.
    /// </summary>
    public void Deserialize(byte[] data, int rowDataLength, RowDataArray rowDataArray)
    {
        // Calculate number of rows from length of data byte array 
        int count = data.Length / (8 + rowDataLength);

        using (var stream = new MemoryStream(data))
            for (int index = 0; index < count; index++)
            {
                var timestamp = stream.ReadInt64();
                // A new array is allocated for every row, so no two rows share a buffer.
                var value = new byte[rowDataLength];
                stream.ReadIntoBuffer(value);
                rowDataArray.AddData(timestamp, value);
            }
    }
       
    internal byte[] Serialize(RowDataArray rowDataArray)
    {
        int rowCount = rowDataArray.RowCount;
        if (rowCount == 0)
        {
            return [];
        }

        // The stream starts with the capacity from CalculateDataSizeInBytes but can still grow.
        // ToArray returns only the bytes actually written, so that capacity never pads the result.
        using (var stream = new MemoryStream(rowDataArray.CalculateDataSizeInBytes(rowCount, rowDataArray.RowDataLength)))
        {
            try
            {
                // Rows are written in the order of Data.Keys, so the output follows the key order
                // of the array.
                for (int index = 0; index < rowDataArray.Data.Keys.Count; ++index)
                {
                    var timestamp = rowDataArray.Data.Keys[index];
                    stream.WriteInt64(timestamp);
                    stream.Write(rowDataArray.Data[timestamp], 0, rowDataArray.RowDataLength);
                }
            }
            catch (Exception)
            {
                // do nothing - if any error occurs we just return what has been written so far
            }
            return stream.ToArray();
        }
    }
       
    public void Deserialize(PersistenceBuffer buffer, int rowDataLength, RowDataArray rowDataArray)
    {
        // The count comes from buffer.Length, not from the size of buffer.Data, so spare capacity
        // past the valid bytes is not read as rows.
        int count = buffer.Length / (8 + rowDataLength);
        using var stream = new MemoryStream(buffer.Data);
        for (var index = 0; index < count; index++)
        {
            var timestamp = stream.ReadInt64();
            var value = new byte[rowDataLength];
            stream.ReadIntoBuffer(value);
            rowDataArray.AddData(timestamp, value);
        }
    }
       
    public void Serialize(RowDataArray rowDataArray, PersistenceBuffer data)
    {
        int rowCount = rowDataArray.RowCount;
        if (rowCount == 0)
        {
            data.Length = 0; // Ensure the buffer contents doesn't contain garbage
            return;
        }
        
        var calculateDataSizeInBytes = rowDataArray.CalculateDataSizeInBytes(rowCount, rowDataArray.RowDataLength);
        data.EnsureCapacity(calculateDataSizeInBytes);
        // The stream wraps data.Data only after EnsureCapacity, because a MemoryStream built over
        // an array is fixed to that array's length and writes straight into it.
        using var stream = new MemoryStream(data.Data);
        try
        {
            for (var index = 0; index < rowCount; ++index)
            {
                var timestamp = rowDataArray.Data.Keys[index];
                stream.WriteInt64(timestamp);
                stream.Write(rowDataArray.Data[timestamp], 0, rowDataArray.RowDataLength);
            }
        }
        catch (Exception)
        {
            // do nothing - if any error occurs we just keep what has been written so far
        }

        // Length is set from the computed size, not from the stream position. Deserialize later
        // uses it to decide how many records to read.
        data.Length = calculateDataSizeInBytes;
    }
}
