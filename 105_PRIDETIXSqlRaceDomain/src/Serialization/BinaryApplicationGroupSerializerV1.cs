using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// V1 adds to the V0 layout the optional application id (a presence flag, then the id) and the
    /// RDA support flag.
    /// </summary>
    internal class BinaryApplicationGroupSerializerV1 : IStreamSerializer2<ApplicationGroup>, ISelectableSerializer
    {
        public ApplicationGroup Deserialize(Stream stream)
        {
            var name = stream.ReadString();
            var description = stream.ReadString();
            var parameterGroupIds = stream.ReadStringList();
            // The id follows only when the presence flag is true. A group with no id round-trips
            // as null.
            uint? applicationId = stream.ReadBoolean() ? stream.ReadUInt32() : null;
            var supportsRda = stream.ReadBoolean();

            return new ApplicationGroup(name, description, applicationId, parameterGroupIds)
            {
                SupportsRda = supportsRda
            };
        }

        public void Serialize(ApplicationGroup applicationGroup, Stream stream)
        {
            stream.WriteString(applicationGroup.Name);
            stream.WriteString(applicationGroup.Description ?? string.Empty);
            stream.WriteStringList(applicationGroup.SubGroupIdentifiers.ToList());
            // The flag goes before the id, and the id is written only when present. Deserialize
            // depends on exactly this order.
            stream.WriteBoolean(applicationGroup.ApplicationId.HasValue);
            if (applicationGroup.ApplicationId.HasValue)
            {
                stream.WriteUInt32(applicationGroup.ApplicationId.Value);
            }

            // The RDA flag comes last, after the optional id, whether or not the id was written.
            stream.WriteBoolean(applicationGroup.SupportsRda);
        }

        /// <summary>
        /// Picked for application groups at message version 1.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.ApplicationGroup, MessageVersion.Version1);
    }
}
