using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// V0 application group layout: name, description, then the list of parameter group
    /// identifiers.
    /// </summary>
    internal class BinaryApplicationGroupSerializerV0 : IStreamSerializer2<ApplicationGroup>, ISelectableSerializer
    {
        /// <summary>
        /// Read in the order Serialize writes. V0 carries no application id or RDA flag, so a group
        /// read here has neither set from the stream.
        /// </summary>
        public ApplicationGroup Deserialize(Stream stream)
        {
            var name = stream.ReadString();
            var description = stream.ReadString();
            var parameterGroupIds = stream.ReadStringList();

            return new ApplicationGroup(name, description, parameterGroupIds);
        }

        public void Serialize(ApplicationGroup applicationGroup, Stream stream)
        {
            stream.WriteString(applicationGroup.Name);
            // A null description is written as empty and is read back as an empty string.
            stream.WriteString(applicationGroup.Description ?? string.Empty);
            stream.WriteStringList(applicationGroup.SubGroupIdentifiers.ToList());
        }

        /// <summary>
        /// Picked for application groups at message version 0.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.ApplicationGroup, MessageVersion.Version0);
    }
}
