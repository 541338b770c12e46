/*
 * Writes a Session to a stream and reads it back, in a layout used inside remoting messages. A
 * header comes first: key, identifier, session type, recording time, team id, state and server
 * endpoint. Next is the session configuration (channels, conversions, parameters, event
 * definitions and groups), turned into XML and then into bytes by two serializers from the
 * factory. The associate Guids follow with their count, and last comes one byte array holding
 * every entity list back to back. Deserialize reads in the same order, rebuilds the Session, wires
 * parameters to channels and groups, and returns the entity lists through out parameters instead
 * of attaching them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Remoting.Serialization;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;
using System.Xml.Linq;
using ISerializerXml = PRIDETIX.SqlRace.Domain.Serialization.ISerializer<System.Xml.Linq.XElement>;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class SessionSerializer : ISessionStreamSerializer
    {
        private readonly IXmlSerializer<SessionConfigurationBlock> configurationSerializer;
        private readonly ISerializerXml xmlSerializer;
        private readonly ISessionEntitiesBinarySerializer entitySerializer;

        public SessionSerializer(SerializerSelector serializerSelector)
        {
            // All three helpers are chosen with this serializer's message version, so a version
            // change switches the whole layout at once.
            configurationSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<SessionConfigurationBlock>>(new SerializerSelector(MessageEntityType.SessionConfigurationBlock, serializerSelector.MessageVersion));
            xmlSerializer = MessageSerializerFactory.GetInstance<ISerializerXml>(new SerializerSelector(MessageEntityType.XmlElement, serializerSelector.MessageVersion));
            entitySerializer = MessageSerializerFactory.GetInstance<ISessionEntitiesBinarySerializer>(new SerializerSelector(MessageEntityType.SessionEntities, serializerSelector.MessageVersion));
        }

        public Session Deserialize(
            Stream stream,
            out List<Guid> associates,
            out IList<SessionDataItem> sessionItems,
            out IList<Marker> markers,
            out IList<Constant> constants,
            out IList<Lap> laps,
            out IList<LapDataItem> lapItems,
            out IList<LapConstant> lapConstants,
            out List<MapBase> maps,
            out List<LapMapBase> lapMaps,
            out List<ErrorDefinition> errorDefinitions)
        {
            // Reads must follow the field order of Serialize exactly. The second and third strings
            // written there are Identifier and SessionType, and they arrive here as name and
            // logSource.
            var key = stream.ReadGuid();
            var name = stream.ReadString();
            var logSource = stream.ReadString();
            var recorded = stream.ReadDateTime();
            var teamId = stream.ReadUInt32();
            var state = (SessionState)stream.ReadInt32();
            var ipEndPoint = stream.ReadIPEndPoint();

            var xml = xmlSerializer.Deserialize(stream.ReadByteArray());
            var sessionConfigurationBlock = configurationSerializer.Deserialize(xml);

            var session = new Session(key, name, recorded, teamId, logSource) { ServerIPEndPoint = ipEndPoint, State = state };
            ConfigureSession(session, sessionConfigurationBlock);

            var associateCount = stream.ReadInt32();
            // Each associate takes 16 bytes, so a count larger than the bytes remaining is
            // impossible. The check runs only on seekable streams because Length and Position need
            // seeking; on other streams only negative counts are rejected.
            if (associateCount < 0 || (stream.CanSeek && associateCount > stream.Length - stream.Position))
            {
                throw new InvalidDataException(string.Format("Invalid associate count {0}.", associateCount));
            }
            associates = new List<Guid>();
            for (var a = 0; a < associateCount; a++)
            {
                associates.Add(stream.ReadGuid());
            }
            session.SetAssociates(associates);

            // All entity lists share one buffer, and each Deserialize call below receives the
            // whole buffer, not a slice of it.
            var binaryEntities = stream.ReadByteArray();

            sessionItems = entitySerializer.DeserializeSessionItems(binaryEntities);
            markers = entitySerializer.DeserializeMarkers(binaryEntities);
            constants = entitySerializer.DeserializeConstants(binaryEntities);
            laps = entitySerializer.DeserializeLaps(binaryEntities);
            lapItems = entitySerializer.DeserializeLapItems(binaryEntities);
            lapConstants = entitySerializer.DeserializeLapConstants(binaryEntities);
            // Linear and bilinear maps come back separately and are merged into one list with the
            // linear maps first; lap maps are handled the same way.
            maps = entitySerializer.DeserializeLinearMaps(binaryEntities);
            maps.AddRange(entitySerializer.DeserializeBilinearMaps(binaryEntities));
            lapMaps = entitySerializer.DeserializeLapLinearMaps(binaryEntities);
            lapMaps.AddRange(entitySerializer.DeserializeLapBilinearMaps(binaryEntities));
            // Error definitions are not part of this layout, so the caller always gets an empty
            // list.
            errorDefinitions = new List<ErrorDefinition>();

            return session;
        }

        private void ConfigureSession(Session session, SessionConfigurationBlock sessionConfigurationBlock)
        {
            // Channels are indexed by Id for the lookup in AttachChannelsToParameters.
            // ToDictionary throws ArgumentException if two channels share an Id, and the same
            // holds for parameter group identifiers below.
            var channels = sessionConfigurationBlock.Channels.ToDictionary(x => x.Id);
            AttachChannelsToParameters(sessionConfigurationBlock.Parameters, channels);
            session.SetParameters(sessionConfigurationBlock.Parameters, channels);

            SessionConfigurationBlock.ValidateAndBuildGroupStructure(sessionConfigurationBlock.ApplicationGroups, sessionConfigurationBlock.ParameterGroups.ToDictionary(x => x.Identifier));
            session.SetApplicationGroups(sessionConfigurationBlock.ApplicationGroups);

            session.SetConversions(sessionConfigurationBlock.Conversions);
            session.SetEventDefinitions(sessionConfigurationBlock.EventDefinitions);
        }

        private void AttachChannelsToParameters(List<ParameterBase> parameters, Dictionary<uint, Channel> channels)
        {
            // Only entries of type Parameter carry channel ids; other ParameterBase kinds pass
            // through unchanged.
            foreach (var parameter in parameters.Where(x => x is Parameter).Cast<Parameter>())
            {
                var parameterChannels = new List<Channel>();
                // The indexer throws KeyNotFoundException if a parameter names a channel id that
                // the configuration block does not contain. Channels are added in the order of
                // ChannelIds.
                parameter.ChannelIds.ForEach(x => parameterChannels.Add(channels[x]));
                parameter.SetChannels(parameterChannels);
            }
        }

        public void Serialize(Session session, Stream stream)
        {
            stream.WriteGuid(session.Key);
            stream.WriteString(session.Identifier);
            stream.WriteString(session.SessionType);
            stream.WriteDateTime(session.TimeOfRecording);
            stream.WriteUInt32(session.TeamId);
            stream.WriteInt32((int)session.State);
            stream.WriteIPEndPoint(session.ServerIPEndPoint);

            var sessionConfiguration = new SessionConfigurationBlock(session.Key);
            sessionConfiguration.AddChannels(session.UniqueChannels);
            sessionConfiguration.AddConversions(session.Conversions);
            sessionConfiguration.AddParameters(session.Parameters);
            sessionConfiguration.AddEventDefinitions(session.EventDefinitions);
            // Application groups are added with AddGroup, and every nested parameter group, at any
            // depth, is added as a flat entry through AddParameterGroups.
            foreach (var applicationGroup in session.ApplicationGroups)
            {
                sessionConfiguration.AddGroup(applicationGroup);
                AddParameterGroups(sessionConfiguration, applicationGroup.SubGroups);
            }

            var xml = configurationSerializer.Serialize(sessionConfiguration);
            
            var xmlBytes = xmlSerializer.Serialize(xml);
            stream.WriteByteArray(xmlBytes);

            // The count is written before the Guids so the reader knows how many 16-byte values
            // follow.
            stream.WriteInt32(session.Associates.Count);
            session.Associates.ForEach(x => stream.WriteGuid(x));

            // Entity blocks are joined in this fixed order into one array, which Deserialize
            // passes whole to each entity reader.
            var messageBuffer = new List<byte>();
            messageBuffer.AddRange(entitySerializer.SerializeLaps(session.Laps));
            messageBuffer.AddRange(entitySerializer.SerializeMarkers(session.Markers));
            messageBuffer.AddRange(entitySerializer.SerializeConstants(session.Constants));
            messageBuffer.AddRange(entitySerializer.SerializeLapConstants(session.Laps.Constants));
            messageBuffer.AddRange(entitySerializer.SerializeSessionItems(session.Items));
            messageBuffer.AddRange(entitySerializer.SerializeLapItems(session.Laps.LapItems));
            messageBuffer.AddRange(entitySerializer.SerializeLinearMaps(session.Maps));
            messageBuffer.AddRange(entitySerializer.SerializeBilinearMaps(session.Maps));
            messageBuffer.AddRange(entitySerializer.SerializeLapLinearMaps(session.Laps.Maps));
            messageBuffer.AddRange(entitySerializer.SerializeLapBilinearMaps(session.Laps.Maps));
            stream.WriteByteArray(messageBuffer.ToArray());
        }

        private void AddParameterGroups(SessionConfigurationBlock sessionConfiguration, ReadOnlyCollection<ParameterGroup> subGroups)
        {
            // The walk is depth-first with each parent before its children. For an application
            // group with sub-group B, whose own sub-group is C, B is added and then C.
            foreach (var subGroup in subGroups)
            {
                sessionConfiguration.AddParameterGroup(subGroup);
                AddParameterGroups(sessionConfiguration, subGroup.SubGroups);
            }
        }
    }
}
