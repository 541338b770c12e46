/*
 * Holds one encoded message with its key, entity type and format version, and converts it to and
 * from a flat byte array. ToBytes writes the key, the type as 16 bits, the version as 16 bits,
 * then the payload; FromBytes reads the same four fields in the same order, so any change to one
 * method must be mirrored in the other.
 */
using System;
using System.IO;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Messaging.Interface
{
    internal sealed class DataMessage
    {
        #region Public constructor

        public DataMessage(Guid messageKey, MessageEntityType messageType, MessageVersion messageVersion, byte[] message)
        {
            MessageKey = messageKey;
            MessageType = messageType;
            MessageVersion = messageVersion;
            Message = message;
        }

        #endregion

        #region Public properties

        public byte[] Message { get; private set; }

        public Guid MessageKey { get; private set; }

        public MessageEntityType MessageType { get; private set; }

        /// <summary>
        /// This is the only settable property, so ToBytes writes whatever version is set at call
        /// time, which may differ from the one passed to the constructor.
        /// </summary>
        public MessageVersion MessageVersion { get; set; }

        #endregion

        #region Public methods

        public static DataMessage FromBytes(byte[] bytes)
        {
            using var stream = new MemoryStream(bytes);
            var messageKey = stream.ReadGuid();
            // The cast checks nothing, so a number with no named member still yields a
            // MessageEntityType value.
            var messageType = (MessageEntityType)stream.ReadUInt16();
            var messageVersion = (MessageVersion)stream.ReadUInt16();
            var messagePayload = stream.ReadByteArray();

            return new DataMessage(messageKey, messageType, messageVersion, messagePayload);
        }

        public byte[] ToBytes()
        {
            using var stream = new MemoryStream();
            stream.WriteGuid(MessageKey);
            stream.WriteUInt16((ushort)MessageType);
            stream.WriteUInt16((ushort)MessageVersion);
            stream.WriteByteArray(Message);

            return stream.ToArray();
        }

        public override string ToString()
        {
            return $"MessageType {MessageType}, MessageVersion {(ushort)MessageVersion}, Payload size {Message.Length}";
        }

        #endregion
    }
}
