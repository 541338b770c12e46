/*
 * Writes and reads a parameter group on a stream the caller supplies and keeps open. The fields
 * are the identifier, the description, then the list of subgroup identifiers. The layout is
 * registered as ParameterGroup at version 0.
 */
#region Using Directives

using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

#endregion

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BinaryParameterGroupSerializer : IStreamSerializer2<ParameterGroup>, ISelectableSerializer
    {
        public ParameterGroup Deserialize(Stream stream)
        {
            var identifier = stream.ReadString();
            var description = stream.ReadString();
            var subGroups = stream.ReadStringList();

            return new ParameterGroup(identifier, description, subGroups);
        }

        public void Serialize(ParameterGroup parameterGroup, Stream stream)
        {
            stream.WriteString(parameterGroup.Identifier);
            // A null description is written as an empty string, so it comes back as empty, not
            // null.
            stream.WriteString(parameterGroup.Description ?? string.Empty);
            // ToList turns the subgroup identifiers into a list before they are written as one
            // list.
            stream.WriteStringList(parameterGroup.SubGroupIdentifiers.ToList());
        }

        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.ParameterGroup, MessageVersion.Version0);
    }
}
