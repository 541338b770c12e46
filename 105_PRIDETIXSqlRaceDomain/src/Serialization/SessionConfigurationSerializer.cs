/*
 * Converts a session configuration to and from one byte array by writing two blocks into a single
 * memory stream: the basic session information first, then a configuration block. Both block
 * serializers come from the factory for the same message version, so the blob is read back with
 * the version it was written with. Deserialize must read the blocks in the same order that
 * Serialize writes them.
 */
using System;
using System.IO;

using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class SessionConfigurationSerializer : ISerializer<SessionConfiguration>
    {
        private readonly IStreamSerializer2<UnlockListConfigurationBlock> configurationSerializer;
        private readonly IStreamSerializer2<BasicSessionInformation> sessionInformationSerializer;

        /// <summary>
        /// Only the message version is taken from the incoming selector; each inner serializer is
        /// then looked up under its own entity type with that version.
        /// </summary>
        public SessionConfigurationSerializer(SerializerSelector serializerSelector, MessageVersionSerializerFactory factory)
        {
            MessageVersion messageVersion = serializerSelector.MessageVersion;
            configurationSerializer = factory.GetInstance<IStreamSerializer2<UnlockListConfigurationBlock>>(
                new SerializerSelector(MessageEntityType.SessionConfigurationBlock, messageVersion));
            sessionInformationSerializer = factory.GetInstance<IStreamSerializer2<BasicSessionInformation>>(
                new SerializerSelector(MessageEntityType.BasicSessionInformation, messageVersion));
        }

        public SessionConfiguration Deserialize(byte[] data)
        {
            using var stream = new MemoryStream(data);
            // Both reads share the stream, so the configuration read starts where the session
            // information read stopped.
            var sessionInformation = sessionInformationSerializer.Deserialize(stream);
            var configuration = configurationSerializer.Deserialize(stream);

            return new SessionConfiguration(
                sessionInformation,
                configuration.Key,
                configuration.Parameters,
                configuration.ApplicationGroups,
                configuration.ParameterGroups,
                configuration.Conversions,
                configuration.Channels,
                configuration.EventDefinitions,
                configuration.ErrorDefinitions);
        }

        public byte[] Serialize(SessionConfiguration item)
        {
            using var stream = new MemoryStream();
            // The block's extra fields get the current OS user name and fixed placeholder values;
            // Deserialize keeps only the key and the collections, so these values are not
            // restored.
            var configuration = new UnlockListConfigurationBlock(
                Environment.UserName,
                string.Empty,
                item.Key,
                item.Parameters,
                item.ApplicationGroups,
                item.ParameterGroups,
                item.Conversions,
                item.Channels,
                item.EventDefinitions,
                item.ErrorDefinitions,
                0u,
                "",
                true,
                0u,
                ""
            );

            // The write order mirrors the read order in Deserialize; swapping it would misread
            // both blocks.
            sessionInformationSerializer.Serialize(item.BasicSessionInformation, stream);
            configurationSerializer.Serialize(configuration, stream);
            // ToArray returns the whole stream contents whatever the current position.
            return stream.ToArray();
        }
    }
}
