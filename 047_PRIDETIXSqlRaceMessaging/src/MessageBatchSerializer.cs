using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging
{
    /// <summary>
    /// This class allows a list of byte[] representing messages to serialized into and deserialized from a batch message
    /// </summary>
    internal static class MessageBatchSerializer
    {
        /// <summary>
        /// Deserialize a batch message into a list of messages of type MessageBase
        /// </summary>
        /// <param name="batchMessage">The batch message to deserialize</param>
        /// <param name="getSerializer">A function to select the serializer</param>
        /// <returns></returns>
        public static List<MessageBase> Deserialize(DataMessage batchMessage, Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializer)
        {
            using (var stream = new MemoryStream(batchMessage.Message))
            {
                // The batch format is an Int32 count followed by that many byte arrays, matching
                // what SerializeBatch and Serialize write.
                int count = stream.ReadInt32();

                var messages = new List<MessageBase>(GetInitialCapacity(count, stream));
                for (int i = 0; i < count; i++)
                {
                    var rawMessage = DataMessage.FromBytes(stream.ReadByteArray());
                    // A missing serializer for any item throws here, and the whole batch fails.
                    var deserialize = getSerializer(rawMessage.MessageType, rawMessage.MessageVersion).Deserialize(rawMessage);
                    messages.Add(deserialize);
                }
                return messages;
            }
        }

        /// <summary>
        /// Deserialize a batch message into a list where each element represents a serialized message
        /// </summary>
        /// <param name="batchMessage">The batch message to deserialize</param>
        /// <returns>List of serialized message</returns>
        public static List<byte[]> DeserializeBatch(DataMessage batchMessage)
        {
            using (var stream = new MemoryStream(batchMessage.Message))
            {
                int count = stream.ReadInt32();

                var messages = new List<byte[]>(GetInitialCapacity(count, stream));
                for (int i = 0; i < count; i++)
                {
                    var rawMessage = stream.ReadByteArray();
                    messages.Add(rawMessage);
                }
                return messages;
            }
        }

        /// <summary>
        /// Serialize a list of MessageBase messages into a single message (DataMessage)
        /// </summary>
        /// <param name="messages">The messages to serialize</param>
        /// <param name="getSerializer">A function to select the serializer</param>
        /// <param name="messageVersion">The version to use when serializing messages</param>
        /// <returns>The resulting serialized data</returns>
        public static DataMessage Serialize(List<MessageBase> messages, Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializer, MessageVersion messageVersion)
        {
            using (var stream = new MemoryStream())
            {
                stream.WriteInt32(messages.Count);

                foreach (var message in messages)
                {
                    var serialize = getSerializer(message.MessageType, messageVersion).Serialize(message);
                    stream.WriteByteArray(serialize.ToBytes());
                }
                // The batch envelope is always tagged V2 whatever version the items use, so it can
                // be read without version negotiation.
                return new DataMessage(Guid.Empty, MessageEntityType.MessageBatch, MessageVersion.Version2, stream.ToArray());
            }
        }
        /// <summary>
        /// Serialize a list where each element represents a serialized message into a single message (DataMessage)
        /// </summary>
        /// <param name="messages">The serialized messages to be serialized into a single DataMessage</param>
        /// <returns>The resulting DataMessage data</returns>
        public static DataMessage SerializeBatch(List<byte[]> messages)
        {
            using (var stream = new MemoryStream())
            {
                stream.WriteInt32(messages.Count);

                foreach (var message in messages)
                    stream.WriteByteArray(message);
                
                return new DataMessage(Guid.Empty, MessageEntityType.MessageBatch, MessageVersion.Version2, stream.ToArray());
            }
        }

        /// <summary>
        /// Limit the initial list capacity to what the remaining batch data can hold
        /// </summary>
        private static int GetInitialCapacity(int count, Stream stream)
        {
            // The count comes from the data itself, so the capacity is capped by the bytes left. A
            // corrupt count of 1,000,000 with 40 bytes remaining gives 40, and a negative count
            // gives 0.
            long remaining = Math.Max(0L, stream.Length - stream.Position);
            // Every item takes at least one byte, so the number of remaining bytes is an upper
            // bound on the item count.
            return (int)Math.Max(0L, Math.Min(count, remaining));
        }
    }
}
