/*
 * Converts session configuration messages to and from DataMessage payloads by handing the body to
 * a block serializer taken from a version-aware factory. The constructor picks that block
 * serializer by the SessionConfigurationBlock entity type at the instance's own version, which
 * keeps the message version and the block format matched. BuildNewWith gives a caller a copy bound
 * to another version from the same factory. Serialize wraps the message fields in an
 * UnlockListConfigurationBlock, and Deserialize reads one back and copies its fields into a new
 * SessionConfigurationMessage.
 */
using System;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class SessionConfigurationMessageSerializer : IMessageSerializer, ISelectableSerializer, ISelectableFactorySerializer
    {
        /// <summary>
        /// Serializer for session configuration
        /// </summary>
        private readonly IStreamSerializer2<UnlockListConfigurationBlock> configurationSerializer;
        private readonly MessageVersion messageVersion;
        private readonly MessageVersionSerializerFactory factory;

        /// <summary>
        /// With no version given, the instance is bound to Version0. The block serializer is
        /// resolved once here and reused by every Serialize and Deserialize call.
        /// </summary>
        public SessionConfigurationMessageSerializer(MessageVersionSerializerFactory factory, MessageVersion messageVersion = MessageVersion.Version0)
        {
            this.factory = factory;
            this.messageVersion = messageVersion;
            configurationSerializer = factory.GetInstance<IStreamSerializer2<UnlockListConfigurationBlock>>(new SerializerSelector(MessageEntityType.SessionConfigurationBlock, this.messageVersion));
        }

        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new SessionConfigurationMessageSerializer(factory, version);
        }
        #region IMessageSerializer Members

        public DataMessage Serialize(MessageBase message)
        {
            var deserializedMessage = (SessionConfigurationMessage)message;

            using (var strm = new MemoryStream())
            {
                //In version 0 we do not send Session Status information with session start message 
                configurationSerializer.Serialize(new UnlockListConfigurationBlock(
                    deserializedMessage.UserName,
                    deserializedMessage.ConnectionString,
                    deserializedMessage.Key,
                    deserializedMessage.Parameters,
                    deserializedMessage.ApplicationGroups,
                    deserializedMessage.ParameterGroups,
                    deserializedMessage.Conversions,
                    deserializedMessage.Channels,
                    deserializedMessage.EventDefinitions,
                    deserializedMessage.ErrorDefinitions,
                    0u,
                    "",
                    true,
                    0,
                    ""), strm);

                // The envelope key here is the session Key taken from the message, cast to Guid,
                // rather than the message's MessageKey.
                return new DataMessage((Guid)deserializedMessage.Key, message.MessageType, this.messageVersion, strm.ToArray());
            }
        }
        public MessageBase Deserialize(DataMessage data)
        {

            using (var strm = new MemoryStream(data.Message))
            {
                var blockRecord = configurationSerializer.Deserialize(strm);
                // The trailing block fields that Serialize fills with fixed values are not read
                // back, and only the fields the message constructor takes are copied.
                return new SessionConfigurationMessage(blockRecord.UserName, blockRecord.ConnectionString, blockRecord.Key, blockRecord.Parameters,
                    blockRecord.ApplicationGroups, blockRecord.ParameterGroups, blockRecord.Conversions, blockRecord.Channels, blockRecord.EventDefinitions, blockRecord.ErrorDefinitions);
            }

            #endregion
        }

        #region ISelectableSerializer Members

        public SerializerSelector selector
        {
            get
            {
                // The selector reports the version this instance was built with, so each instance
                // from BuildNewWith is selected under its own version.
                return new SerializerSelector(MessageEntityType.SessionConfigurationMessage, this.messageVersion);
            }
        }

        #endregion
    }
}
