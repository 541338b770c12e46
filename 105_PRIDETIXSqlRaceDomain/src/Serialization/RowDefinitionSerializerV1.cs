/*
 * Turns a RowDataDefinition into bytes and back using BinaryFormatter. Any failure in either
 * direction is rethrown as an ApplicationException that carries the original exception as its
 * inner exception.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace PRIDETIX.SqlRace.Domain.Serialization;

internal class RowDefinitionSerializerV1 : ISerializer<RowDataDefinition>
{
    public RowDataDefinition Deserialize(byte[] data)
    {
        using (var stream = new MemoryStream())
        {
            var formatter = new BinaryFormatter();

            try
            {
                // DeSerialize row data
                stream.Write(data, 0, data.Length);

                // Writing the bytes leaves the position at the end of the stream, so it is rewound
                // before the formatter reads from it.
                stream.Seek(0, SeekOrigin.Begin);

                return (RowDataDefinition) formatter.Deserialize(stream);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Unable to deserialise the RowDataDefinition object from the database", ex);
            }
        }
    }

    public byte[] Serialize(RowDataDefinition definition)
    {
        // ToArray is taken inside the try, before the finally closes the stream.
        var stream = new MemoryStream();
        var formatter = new BinaryFormatter();

        try
        {
            formatter.Serialize(stream, definition);
            return stream.ToArray();
        }
        catch (Exception ex)
        {
            throw new ApplicationException("Unable to serialise the RowDataDefinition object in preparation for storage in the database", ex);
        }
        finally
        {
            stream.Close();
        }
    }
}
