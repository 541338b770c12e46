using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Writes and reads a whole session on one stream: header fields, the configuration block (in
    /// the block layout of this message version), associate keys, then a single byte array of
    /// binary entities. The configuration block carries the error definitions too.
    /// </summary>
    internal class SessionSerializerV0 : ISessionStreamSerializer, ISelectableFactorySerializer
    {
        private readonly IStreamSerializer2<UnlockListConfigurationBlock> configurationSerializer;
        private readonly ISessionEntitiesSerializer entitySerializer;

        /// <summary>
        /// Both inner serializers are taken for the message version of this serializer, so both
        /// ends must agree on the version.
        /// </summary>
        public SessionSerializerV0(MessageVersionSerializerFactory factory, MessageVersion messageVersion)
        {
            Factory = factory;
            MessageVersion = messageVersion;
            configurationSerializer = factory.GetInstance<IStreamSerializer2<UnlockListConfigurationBlock>>(new SerializerSelector(MessageEntityType.SessionConfigurationBlock, messageVersion));
            entitySerializer = factory.GetInstance<ISessionEntitiesSerializer>(new SerializerSelector(MessageEntityType.SessionEntityCollection, messageVersion));
        }

        protected MessageVersionSerializerFactory Factory { get; }

        protected MessageVersion MessageVersion { get; }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.Session, MessageVersion);

        public virtual ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new SessionSerializerV0(Factory, version);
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
            // Header fields are read in the same order and with the same types that Serialize
            // writes them.
            var key = stream.ReadGuid();
            var name = stream.ReadString();
            var sessionType = stream.ReadString();
            var recorded = stream.ReadDateTime();
            var teamId = stream.ReadUInt32();
            var state = (SessionState)stream.ReadInt32();
            var ipEndPoint = stream.ReadIPEndPoint();

            var configuration = configurationSerializer.Deserialize(stream);

            var session = new Session(key, name, recorded, teamId, sessionType) { ServerIPEndPoint = ipEndPoint, State = state };
            // The configuration is applied before associates and entities are read, so channels
            // and parameters already exist on the session.
            ConfigureSession(session, configuration);

            var associateCount = stream.ReadInt32();
            // Rejects a negative count, and on seekable streams a count larger than the bytes left.
            if (associateCount < 0 || (stream.CanSeek && associateCount > stream.Length - stream.Position))
            {
                throw new InvalidDataException(string.Format("Invalid associate count {0}.", associateCount));
            }

            associates = new List<Guid>();
            for (var a = 0; a < associateCount; a++)
            {
                associates.Add(stream.ReadGuid());
            }

            session.SetAssociates(associates.Select(x => (SessionKey)x).ToList());

            // Every entity reader receives the same buffer and picks out its own section.
            var binaryEntities = stream.ReadByteArray();

            sessionItems = entitySerializer.DeserializeSessionItems(binaryEntities);
            markers = entitySerializer.DeserializeMarkers(binaryEntities);
            constants = entitySerializer.DeserializeConstants(binaryEntities);
            laps = entitySerializer.DeserializeLaps(binaryEntities);
            lapItems = entitySerializer.DeserializeLapItems(binaryEntities);
            lapConstants = entitySerializer.DeserializeLapConstants(binaryEntities);
            // Linear and bilinear maps come back as one list, with linear maps first.
            maps = entitySerializer.DeserializeLinearMaps(binaryEntities);
            maps.AddRange(entitySerializer.DeserializeBilinearMaps(binaryEntities));
            lapMaps = entitySerializer.DeserializeLapLinearMaps(binaryEntities);
            lapMaps.AddRange(entitySerializer.DeserializeLapBilinearMaps(binaryEntities));
            errorDefinitions = configuration.ErrorDefinitions.ToList();

            return session;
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

            // Each application group goes with all of its nested parameter groups, so the reader
            // can rebuild the hierarchy.
            var parameterGroups = new List<ParameterGroup>();
            foreach (var applicationGroup in session.ApplicationGroups)
            {
                AddParameterGroups(parameterGroups, applicationGroup.SubGroups);
            }

            configurationSerializer.Serialize(new UnlockListConfigurationBlock(
                string.Empty,
                string.Empty,
                session.Key,
                session.Parameters,
                session.ApplicationGroups,
                parameterGroups,
                session.Conversions,
                session.UniqueChannels.Values,
                session.EventDefinitions,
                session.ErrorDefinitions,
                0u,
                string.Empty,
                true,
                0,
                string.Empty), stream);

            stream.WriteInt32(session.Associates.Count);
            session.Associates.ForEach(x => stream.WriteGuid(x));

            // The entity sections are gathered into one buffer, written as a single
            // length-prefixed byte array.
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

        private static void ConfigureSession(Session session, UnlockListConfigurationBlock configuration)
        {
            // ToDictionary throws on a duplicate channel Id.
            var channels = configuration.Channels.OfType<Channel>().ToDictionary(x => x.Id);
            // Channels must be attached before SetParameters receives the parameters.
            AttachChannelsToParameters(configuration.Parameters, channels);
            session.SetParameters(configuration.Parameters, channels);

            // The group structure is checked before it is assigned. Duplicate parameter group
            // identifiers throw in ToDictionary.
            SessionConfigurationBlock.ValidateAndBuildGroupStructure(configuration.ApplicationGroups, configuration.ParameterGroups.ToDictionary(x => x.Identifier));
            session.SetApplicationGroups(configuration.ApplicationGroups);

            session.SetConversions(configuration.Conversions);
            session.SetEventDefinitions(configuration.EventDefinitions);
        }

        private static void AttachChannelsToParameters(IEnumerable<ParameterBase> parameters, Dictionary<uint, Channel> channels)
        {
            // Only concrete Parameter instances carry channel ids; a channel id missing from the
            // configuration throws KeyNotFoundException.
            foreach (var parameter in parameters.OfType<Parameter>())
            {
                var parameterChannels = new List<Channel>();
                parameter.ChannelIds.ForEach(x => parameterChannels.Add(channels[x]));
                parameter.SetChannels(parameterChannels);
            }
        }

        /// <summary>
        /// Walks the subgroup tree depth first, adding each group before its children.
        /// </summary>
        private static void AddParameterGroups(List<ParameterGroup> parameterGroups, ReadOnlyCollection<ParameterGroup> subGroups)
        {
            foreach (var subGroup in subGroups)
            {
                parameterGroups.Add(subGroup);
                AddParameterGroups(parameterGroups, subGroup.SubGroups);
            }
        }
    }
}
