/*
 * Converts a marker to and from bytes as start and end timestamps, label, description, marker type
 * and GUID text. The layout is tagged as Marker at version 0.
 */
#region Using Directives

using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

#endregion

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BinaryMarkerSerializer : ISerializer<Marker>, ISelectableSerializer
    {
        public Marker Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var startTimestamp = stream.ReadInt64();
                var endTimestamp = stream.ReadInt64();
                var label = stream.ReadString();
                var markerDescription = stream.ReadString();
                var markerType = stream.ReadString();
                var markerGuid = stream.ReadString();

                // The constructor takes the type before the description, so its argument order
                // differs from the order the fields are read.
                return new Marker(startTimestamp, endTimestamp, label, markerType, markerDescription, markerGuid);
            }
        }

        public byte[] Serialize(Marker marker)
        {
            using (var stream = new MemoryStream())
            {
                // A null timestamp is written as 0, so it reads back as 0 rather than null.
                stream.WriteInt64(marker.StartTimestamp ?? 0);
                stream.WriteInt64(marker.EndTimestamp ?? 0);
                stream.WriteString(marker.Label);
                stream.WriteString(marker.Description);
                stream.WriteString(marker.MarkerType);
                // The GUID is stored as its string form and passed back to the constructor as a
                // string.
                stream.WriteString(marker.MarkerGuid.ToString());

                // ToArray returns only the bytes written, not the stream's spare capacity.
                return stream.ToArray();
            }
        }

        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.Marker, MessageVersion.Version0);
    }
}
