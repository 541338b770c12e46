using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// V1 error record: the V0 layout with the error's group written after the description. It
    /// derives from V0 so that a lookup of the V0 serializer at a later version can return it.
    /// </summary>
    internal class ErrorSerializerV1 : ErrorSerializerV0
    {
        public override ErrorData Deserialize(byte[] data)
        {
            using var stream = new MemoryStream(data);
            var name = stream.ReadString();
            var description = stream.ReadString();
            var group = stream.ReadString();
            return new ErrorData(name, description, group, ReadStatusSeries(stream));
        }

        public override byte[] Serialize(ErrorData item)
        {
            using var stream = new MemoryStream();
            stream.WriteString(item.Name);
            stream.WriteString(item.Description);
            stream.WriteString(item.Group);
            WriteStatusSeries(item, stream);
            return stream.ToArray();
        }

        public override SerializerSelector selector => new SerializerSelector(MessageEntityType.ErrorData, MessageVersion.Version16);
    }
}
