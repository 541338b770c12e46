/*
 * Turns a FindSessionsMessageResponse into a DataMessage payload holding a list of session
 * summaries, and back. The payload is an Int32 count followed by each summary as written by a
 * session summary stream serializer for the same version. Summaries are written back to back into
 * one stream, and Deserialize reads them in sequence from that same stream.
 */
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class FindSessionsMessageResponseSerializer : IMessageSerializer, ISelectableSerializer, ISelectableFactorySerializer
    {
        private readonly ISessionSummaryStreamSerializer sessionSummarySerializer;
        private readonly MessageVersion messageVersion;
        private readonly MessageVersionSerializerFactory factory;

        /// <summary>
        /// Defaults to Version1; BuildNewWith passes other versions so that the summary serializer
        /// is resolved to match.
        /// </summary>
        public FindSessionsMessageResponseSerializer(MessageVersionSerializerFactory factory, MessageVersion messageVersion = MessageVersion.Version1)
        {
            this.factory = factory;
            this.messageVersion = messageVersion;
            sessionSummarySerializer = factory.GetInstance<ISessionSummaryStreamSerializer>(
                new SerializerSelector(MessageEntityType.SessionSummary, this.messageVersion));
        }

        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new FindSessionsMessageResponseSerializer(factory, version);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (FindSessionsMessageResponse)message;
            using (var memoryStream = new MemoryStream())
            {
                // The count precedes the summaries so that Deserialize knows how many to read; two
                // matching sessions give a count of 2, then summary A, then summary B.
                memoryStream.WriteInt32(typedMessage.MatchingSessions.Count);
                foreach (var item in typedMessage.MatchingSessions)
                {
                    SerializeItem(memoryStream, item);
                }

                return new DataMessage(message.MessageKey, message.MessageType, messageVersion, memoryStream.ToArray());

            }
        }

        private void SerializeItem(Stream stream, SessionSummary item)
        {
            // There is no length prefix per summary, so each call to the stream serializer must
            // write exactly what its Deserialize later consumes, or the next summary starts at the
            // wrong offset.
            sessionSummarySerializer.Serialize(item, stream);
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var memoryStream = new MemoryStream(data.Message))
            {
                var count = memoryStream.ReadInt32();
                var sessionKeys = new List<SessionSummaryData>();
                for (var i = 0; i < count; i++)
                {
                    // Each call continues from where the previous summary ended in the shared
                    // stream.
                    var summary = sessionSummarySerializer.Deserialize(memoryStream, out var sessions, out var laps, out var dataItems);

                    var summaryData = new SessionSummaryData(summary, sessions, laps, dataItems);
                    sessionKeys.Add(summaryData);
                }

                return new FindSessionsMessageResponse(sessionKeys);
            }
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.FindSessionsResponse, messageVersion);
    }
}
