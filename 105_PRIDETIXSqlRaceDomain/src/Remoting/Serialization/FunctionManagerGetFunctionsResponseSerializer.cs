using System.Collections.Generic;
using System.IO;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Functions.Types;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Answer to a get-functions request: the message key, the Int32 count of definitions, then
    /// each definition in the layout of the single-function response
    /// (<see cref="FunctionManagerGetFunctionResponseSerializer"/>). A null list goes as zero.
    /// </summary>
    internal sealed class FunctionManagerGetFunctionsResponseSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (FunctionManagerGetFunctionsResponseMessage)message;

            using (var memoryStream = new MemoryStream())
            {
                memoryStream.WriteGuid(message.MessageKey);

                // A null list is written as a zero count, so the reader always finds a count. It
                // gets back an empty list, never null.
                var definitions = typedMessage.FunctionDefinitions ?? new List<IFunctionDefinition>();
                memoryStream.WriteInt32(definitions.Count);
                foreach (var definition in definitions)
                {
                    // Definitions are written back to back with no length of their own. The reader
                    // must take exactly the single-function layout for the next one to start at
                    // the right byte.
                    FunctionManagerGetFunctionResponseSerializer.SerialiseFunctionDefinition(memoryStream, definition);
                }

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var memoryStream = new MemoryStream(data.Message))
            {
                var messageKey = memoryStream.ReadGuid();
                var count = memoryStream.ReadInt32();
                // A zero count gives an empty list. A negative count is rejected before any
                // definition is read.
                if (count < 0)
                {
                    throw new InvalidDataException("Function definition count cannot be negative.");
                }

                var definitions = new List<IFunctionDefinition>();
                for (var i = 0; i < count; i++)
                {
                    definitions.Add(FunctionManagerGetFunctionResponseSerializer.DeserializeFunctionDefinition(memoryStream));
                }

                return new FunctionManagerGetFunctionsResponseMessage(messageKey, definitions);
            }
        }

        public SerializerSelector selector =>
            new SerializerSelector(MessageEntityType.FunctionManagerGetFunctionsResponse, MessageVersion);

        /// <summary>
        /// This version is used both for the selector and for every outgoing message.
        /// </summary>
        public MessageVersion MessageVersion => MessageVersion.Version7;
    }
}
