using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// V0 error record: name, description, then the count of status changes and each timestamp
    /// with its status as a byte.
    /// </summary>
    internal class ErrorSerializerV0 : ISerializer<ErrorData>, ISelectableSerializer
    {
        public virtual ErrorData Deserialize(byte[] data)
        {
            using var stream = new MemoryStream(data);
            var name = stream.ReadString();
            var description = stream.ReadString();
            // A V0 record has no third text field, so an empty string takes its place.
            return new ErrorData(name, description, string.Empty, ReadStatusSeries(stream));
        }

        public virtual byte[] Serialize(ErrorData item)
        {
            using var stream = new MemoryStream();
            stream.WriteString(item.Name);
            stream.WriteString(item.Description);
            WriteStatusSeries(item, stream);
            return stream.ToArray();
        }

        /// <summary>
        /// These members are virtual so a later version can change the layout and selector while
        /// reusing the protected status-series helpers.
        /// </summary>
        public virtual SerializerSelector selector => new SerializerSelector(MessageEntityType.ErrorData, MessageVersion.Version15);

        protected static IDictionary<long, ErrorStatusType> ReadStatusSeries(Stream stream)
        {
            // The series comes back ordered by timestamp whatever order it was written in. A
            // repeated timestamp keeps the last status read.
            var series = new SortedDictionary<long, ErrorStatusType>();
            var count = stream.ReadInt32();
            for (var index = 0; index < count; index++)
            {
                var timestamp = stream.ReadInt64();
                series[timestamp] = (ErrorStatusType)stream.ReadByte();
            }

            return series;
        }

        protected static void WriteStatusSeries(ErrorData item, Stream stream)
        {
            stream.WriteInt32(item.TimestampAndStatusSeries.Count);
            foreach (var statusChange in item.TimestampAndStatusSeries)
            {
                stream.WriteInt64(statusChange.Key);
                // Each status is stored in a single byte, so only values that fit in a byte
                // round-trip.
                stream.WriteByte((byte)statusChange.Value);
            }
        }
    }
}
