/*
 * Turns a LoadSessionMessageResponse into a DataMessage and back; the payload is only the session
 * as written by a session stream serializer. The constructor gets that inner serializer once from
 * the factory, asking for the Session entity at the same message version as its own selector, so
 * both directions use one format. Deserialize rebuilds the response from the session and from the
 * related collections that the inner serializer returns through out parameters.
 */
using System.IO;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Remoting.Serialization;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class LoadSessionMessageResponseSerializer : IMessageSerializer
    {
        private readonly ISessionStreamSerializer sessionSerializer;

        public LoadSessionMessageResponseSerializer(SerializerSelector serializerSelector)
        {
            sessionSerializer = MessageSerializerFactory.GetInstance<ISessionStreamSerializer>(new SerializerSelector(MessageEntityType.Session, serializerSelector.MessageVersion));
        }

        public DataMessage Serialize(MessageBase message, ushort messageVersion)
        {
            // A message of any other type fails here with InvalidCastException.
            var m = (LoadSessionMessageResponse)(message);
            using (var stream = new MemoryStream())
            {
                sessionSerializer.Serialize(m.Session, stream);
                // The version stamped on the result is the argument, but the bytes follow the
                // version chosen in the constructor.
                return new DataMessage(message.MessageKey, message.MessageType, messageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var associates = (System.Collections.Generic.List<System.Guid>)null;
                var items      = (System.Collections.Generic.IList<Domain.SessionDataItem>)null;
                var markers    = (System.Collections.Generic.IList<Domain.Marker>)null;
                var constants  = (System.Collections.Generic.IList<Domain.Constant>)null;
                var laps       = (System.Collections.Generic.IList<Domain.Lap>)null;
                var lapItems   = (System.Collections.Generic.IList<Domain.LapDataItem>)null;
                var lapConst   = (System.Collections.Generic.IList<Domain.LapConstant>)null;
                var maps       = (System.Collections.Generic.List<Domain.MapBase>)null;
                var lapMaps    = (System.Collections.Generic.List<Domain.LapMapBase>)null;
                var errors     = (System.Collections.Generic.List<Domain.ErrorDefinition>)null;

                // The session serializer fills the out values, so the null starting values above
                // are never read.
                var session = sessionSerializer.Deserialize(stream, out associates, out items, out markers, out constants, out laps, out lapItems, out lapConst, out maps, out lapMaps, out errors);
                return new LoadSessionMessageResponse(session, associates, items, markers, constants, laps, lapItems, lapConst, maps, lapMaps, errors);
            }
        }
    }
}
