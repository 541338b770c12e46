using System.Collections.Generic;
using System.IO;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Messaging
{
    /// <summary>
    /// This class is used to bundle/separate SQLRace data messages
    /// Bundling and separating DataMessage does not depend on the
    /// type and version in the DataMessage. However, separating
    /// DataMessages will provide the type and version in the batchMessage
    /// this is used to serialize the DataMessage
    /// </summary>
    internal class BatchMessageSerializer
    {
        /// <summary>
        /// De-serialize one batch message into a list of messages
        /// </summary>
        /// <param name="batchMessage"></param>
        /// <returns></returns>
        public List<byte[]> DeserializeBatch(DataMessage batchMessage)
        {
            // The payload is a 4-byte message count followed by that many length-prefixed byte
            // arrays, the same layout that SerializeBatch writes.
            using (MemoryStream ms = new MemoryStream(batchMessage.Message))
            {
                var messageCount = ms.ReadInt32();
                if (messageCount < 0)
                {
                    throw new InvalidDataException("Batch message count is negative.");
                }

                // every message occupies at least one byte of the remaining data
                var remaining = ms.Length - ms.Position;
                // The initial capacity is capped by the remaining byte count, so a corrupt large
                // count cannot force a huge up-front allocation; reading past the end still fails
                // inside ReadByteArray.
                var messages = new List<byte[]>((int)System.Math.Min(messageCount, remaining));
                for (int i = 0; i < messageCount; i++)
                {
                    var message = ms.ReadByteArray();
                    messages.Add(message);
                }
                return messages;
            }
        }

        /// <summary>
        /// Serialize data messages into one data message for batching
        /// </summary>
        /// <param name="messages"></param>
        /// <returns></returns>
        public DataMessage SerializeBatch(List<byte[]> messages)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ms.WriteInt32(messages.Count);
                foreach (var message in messages)
                {
                    ms.WriteByteArray(message);
                }
                // The batch wrapper carries an empty Guid, entity type 0xFFFF and version 0, so
                // the receiver can tell it apart from ordinary messages. A list with no messages
                // still yields a 4-byte payload holding zero.
                return new DataMessage(System.Guid.Empty, (MessageEntityType)ushort.MaxValue, 0, ms.ToArray());
            }
        }
    }
}
