/*
 * Encodes a create-filter request as a fixed sequence of fields: message key, session id,
 * parameter identifier string, post-processing function GUID, filter function GUID, corner
 * frequency as a double, then sender id. The selector registers it under version 8. Unlike the
 * session serializers, it writes the message key into the payload as well, and Deserialize
 * rebuilds the message from that payload copy.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class CreateFilterPdaMessageSerialiserV0 : IMessageSerializer, ISelectableSerializer
{
    public DataMessage Serialize(MessageBase message)
    {
        var request = (CreateFilterPdaMessage)message;
        using MemoryStream stream = new();
        stream.WriteGuid(message.MessageKey);
        stream.WriteGuid(request.SessionId);
        stream.WriteString(request.ParameterIdentifier);
        stream.WriteGuid(request.PostProcessingFunctionId);
        stream.WriteGuid(request.FilterFunctionId);
        stream.WriteDouble(request.CornerFrequency);
        stream.WriteGuid(request.SenderId);

        return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
    }

    public MessageBase Deserialize(DataMessage data)
    {
        using MemoryStream stream = new(data.Message);
        // The envelope's MessageKey is not consulted here. The key passed to the constructor is
        // the first GUID in the payload.
        var messageKey = stream.ReadGuid();
        // This second GUID is the session id that Serialize writes second.
        var key = stream.ReadGuid();
        var parameterIdentifier = stream.ReadString();        
        var postProcessingFunctionId = stream.ReadGuid();
        var filterFunctionId = stream.ReadGuid();
        var cornerFrequency = stream.ReadDouble();
        var senderId = stream.ReadGuid();

        return new CreateFilterPdaMessage(messageKey, key, parameterIdentifier, postProcessingFunctionId, filterFunctionId, cornerFrequency, senderId);
    }

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.CreateFilterPdaMessage, MessageVersion);

    public MessageVersion MessageVersion => MessageVersion.Version8;
}
