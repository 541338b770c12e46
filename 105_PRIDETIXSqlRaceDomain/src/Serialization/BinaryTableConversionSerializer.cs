using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Table conversion layout: name, units, format, interpolation flag, then the entry count and
    /// the raw and calibrated value of each entry as pairs.
    /// </summary>
    internal class BinaryTableConversionSerializer : IStreamSerializer2<TableConversion>, ISelectableSerializer
    {
        public TableConversion Deserialize(Stream stream)
        {
            var name = stream.ReadString();
            var units = stream.ReadString();
            var formatString = stream.ReadString();
            var interpolated = stream.ReadBoolean();

            // Raw and calibrated values are interleaved per entry rather than stored as two
            // arrays, so both arrays always get the same length. A count of zero gives empty
            // arrays.
            var length = stream.ReadInt32();
            var rawValues = new double[length];
            var calibratedValues = new double[length];
            for (var i = 0; i < length; i++)
            {
                rawValues[i] = stream.ReadDouble();
                calibratedValues[i] = stream.ReadDouble();
            }

            return new TableConversion(name, units, formatString, rawValues, calibratedValues, interpolated);
        }

        public void Serialize(TableConversion tableConversion, Stream stream)
        {
            stream.WriteString(tableConversion.Name);
            stream.WriteString(tableConversion.Units);
            stream.WriteString(tableConversion.FormatString);
            stream.WriteBoolean(tableConversion.Interpolated);
            // Only the length of RawValues is written. CalibratedValues needs at least that many
            // entries for the loop to index, and any extra calibrated entries are not written.
            stream.WriteInt32(tableConversion.RawValues.Length);
            for (var i = 0; i < tableConversion.RawValues.Length; i++)
            {
                stream.WriteDouble(tableConversion.RawValues[i]);
                stream.WriteDouble(tableConversion.CalibratedValues[i]);
            }
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.TableConversion, MessageVersion.Version0);
    }
}
