/*
 * Reads and writes a lap as number, name, start time, end time as text, a trigger source byte and
 * a fastest-lap flag byte. Deserialize and Serialize hand the field work to the virtual
 * DeserializeLap and SerializeLap. A subclass can therefore add fields around this layout and
 * still reuse the stream setup and null handling.
 */
using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BinaryLapSerializer : ISerializer<Lap>, ISelectableSerializer
    {
        public virtual SerializerSelector selector
            => new SerializerSelector(MessageEntityType.Lap, MessageVersion.Version0);

        public Lap Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return DeserializeLap(stream);
            }
        }

        public byte[] Serialize(Lap lap)
        {
            byte[] result;

            using (var stream = new MemoryStream())
            {
                // A null lap returns null, and the using block still disposes the stream.
                if (lap == null)
                {
                    return null;
                }
                
                SerializeLap(lap, stream);

                result = new byte[stream.Length];
                Buffer.BlockCopy(stream.ToArray(), 0, result, 0, (int)stream.Length);
            }

            return result;
        }

        protected virtual Lap DeserializeLap(MemoryStream stream)
        {
            var number = stream.ReadInt16();
            var name = stream.ReadString();
            var startTime = stream.ReadInt64();
            // The end time travels as a string so that an empty string can mean no end time; for
            // example, 4200 is written as "4200" and parsed back to 4200.
            var endTimeStr = stream.ReadString();
            long? endTime = null;

            if (!string.IsNullOrEmpty(endTimeStr))
            {
                endTime = long.Parse(endTimeStr);
            }

            var triggerSource = (byte)stream.ReadByte();
            // The single byte goes to BitConverter.ToBoolean, which gives true for any nonzero
            // value.
            var countForFastestLap = BitConverter.ToBoolean(new[] { (byte)stream.ReadByte() }, 0);

            return new Lap(startTime, number, triggerSource, name, countForFastestLap, endTime);
        }

        protected virtual void SerializeLap(Lap lap, MemoryStream stream)
        {
            stream.WriteInt16(lap.Number);
            stream.WriteString(lap.Name);
            stream.WriteInt64(lap.StartTime);
            stream.WriteString(lap.EndTime == null ? string.Empty : lap.EndTime.ToString());
            stream.WriteByte(lap.TriggerSource);
            stream.WriteByte(Convert.ToByte(lap.CountForFastestLap));
        }
    }
}
