/*
 * Converts a table conversion to and from bytes in this layout: name, units, format string, the
 * interpolated flag and a 32-bit point count, followed by each raw value with its calibrated
 * value. Deserialize reads fields in exactly the order Serialize writes them, so any change to the
 * layout must be made in both methods.
 */
using System.IO;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class TableConversionSerializer : ISerializer<TableConversion>
    {
        public TableConversion Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var name = stream.ReadString();
                var units = stream.ReadString();
                var formatString = stream.ReadString();
                var interpolated = stream.ReadBoolean();

                var length = stream.ReadInt32();
                var rawValues = new double[length];
                var calibratedValues = new double[length];

                // Pairs are interleaved, so two points are stored as raw0, cal0, raw1, cal1.
                for (var i = 0; i < length; i++)
                {
                    rawValues[i] = stream.ReadDouble();
                    calibratedValues[i] = stream.ReadDouble();
                }

                return new TableConversion(name, units, formatString, rawValues, calibratedValues, interpolated);
            }
        }

        public byte[] Serialize(TableConversion item)
        {
            using (var stream = new MemoryStream())
            {
                stream.WriteString(item.Name);
                stream.WriteString(item.Units);
                stream.WriteString(item.FormatString);
                stream.WriteBoolean(item.Interpolated);
                stream.WriteInt32(item.RawValues.Length);

                // The count comes from RawValues, so CalibratedValues must be at least as long.
                for (int i = 0; i < item.RawValues.Length; i++)
                {
                    stream.WriteDouble(item.RawValues[i]);
                    stream.WriteDouble(item.CalibratedValues[i]);
                }

                return stream.ToArray();
            }
        }
    }
}
