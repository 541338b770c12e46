using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Writes and reads a session summary: the summary fields, the associate keys, then one byte
    /// array holding the laps and session items in the entity layouts of this message version.
    /// Missing laps, items or associates go as empty.
    /// </summary>
    internal class SessionSummarySerializer : ISessionSummaryStreamSerializer, ISelectableFactorySerializer
    {
        private readonly ISessionEntitiesSerializer entitySerializer;

        public SessionSummarySerializer(MessageVersionSerializerFactory factory, MessageVersion messageVersion)
        {
            Factory = factory;
            MessageVersion = messageVersion;
            // The entity serializer is chosen for the same message version, so laps and items use
            // that version's layout.
            entitySerializer = factory.GetInstance<ISessionEntitiesSerializer>(new SerializerSelector(MessageEntityType.SessionEntityCollection, messageVersion));
        }

        protected MessageVersionSerializerFactory Factory { get; }

        protected MessageVersion MessageVersion { get; }

        /// <summary>
        /// Whether the layout carries the summary's time zone after the state and end point.
        /// </summary>
        protected virtual bool CarriesTimeZone => false;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.SessionSummary, MessageVersion);

        /// <summary>
        /// This always builds the base type, whose CarriesTimeZone is false. A derived type that
        /// writes the time zone must override this to keep it in the rebuilt serializer.
        /// </summary>
        public virtual ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new SessionSummarySerializer(Factory, version);
        }

        /// <summary>
        /// Fields are read in exactly the order Serialize writes them. The time zone is present
        /// only when both sides have CarriesTimeZone set.
        /// </summary>
        public SessionSummary Deserialize(Stream stream, out List<SessionKey> associates, out IList<Lap> laps, out IList<SessionDataItem> sessionItems)
        {
            var key = stream.ReadGuid();
            var id = stream.ReadInt32();
            var minimumVersionToRead = stream.ReadString();
            var identifier = stream.ReadString();
            var timeOfRecording = stream.ReadDateTime();
            var sessionType = stream.ReadString();
            var startTime = stream.ReadInt64();
            var endTime = stream.ReadInt64();
            var versionUsedToRecord = stream.ReadString();
            var state = (SessionState)stream.ReadInt32();
            var serverEndPoint = stream.ReadIPEndPoint();
            var timeZone = CarriesTimeZone ? stream.ReadString() : null;

            var associateCount = stream.ReadInt32();
            // Rejects a negative count, and on seekable streams a count larger than the bytes left.
            if (associateCount < 0 || (stream.CanSeek && associateCount > stream.Length - stream.Position))
            {
                throw new InvalidDataException(string.Format("Invalid associate count {0}.", associateCount));
            }

            // The list is created even for a zero count, so callers always get a non-null list.
            associates = new List<SessionKey>();
            for (var a = 0; a < associateCount; a++)
            {
                associates.Add(stream.ReadGuid());
            }

            // One length-prefixed array holds both the laps and the session items. Both readers
            // get the whole buffer.
            var binaryEntities = stream.ReadByteArray();
            laps = entitySerializer.DeserializeLaps(binaryEntities);
            sessionItems = entitySerializer.DeserializeSessionItems(binaryEntities);

            return new SessionSummary(id, key, minimumVersionToRead, identifier, timeOfRecording, sessionType, startTime, endTime,
                versionUsedToRecord, state, serverEndPoint, timeZone);
        }

        public void Serialize(SessionSummary item, Stream stream)
        {
            stream.WriteGuid(item.Key);
            stream.WriteInt32(item.Id);
            stream.WriteString(item.MinimumVersionToRead);
            stream.WriteString(item.Identifier);
            stream.WriteDateTime(item.TimeOfRecording);
            stream.WriteString(item.SessionType);
            stream.WriteInt64(item.StartTime);
            stream.WriteInt64(item.EndTime);
            stream.WriteString(item.VersionUsedToRecord);
            stream.WriteInt32((int)item.State);
            stream.WriteIPEndPoint(item.ServerIPEndPoint);
            // The reader must have the same CarriesTimeZone setting, or every field after this
            // point is misread.
            if (CarriesTimeZone)
            {
                stream.WriteString(item.TimeZone);
            }

            // A null Associates writes a count of zero, so the reader gets an empty list.
            var associates = item.Associates?.ToList() ?? new List<SessionKey>();
            stream.WriteInt32(associates.Count);
            associates.ForEach(x => stream.WriteGuid(x));

            // Laps first, then items: each reader picks its own section out of the one buffer.
            var messageBuffer = new List<byte>();
            messageBuffer.AddRange(entitySerializer.SerializeLaps(item.Laps ?? Enumerable.Empty<Lap>()));
            messageBuffer.AddRange(entitySerializer.SerializeSessionItems((IEnumerable<SessionDataItem>)item.Items ?? Enumerable.Empty<SessionDataItem>()));
            stream.WriteByteArray(messageBuffer.ToArray());
        }
    }
}
