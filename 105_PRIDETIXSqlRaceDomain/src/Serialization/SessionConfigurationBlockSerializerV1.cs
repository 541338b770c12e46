using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Configuration block serializer registered for file format 1.4; it keeps the block layout of
    /// SessionConfigurationBlockSerializer and resolves the item serializers of its own version.
    /// </summary>
    internal class SessionConfigurationBlockSerializerV1 : SessionConfigurationBlockSerializer
    {
        public SessionConfigurationBlockSerializerV1(Version version, IVersionSpecificInstanceFactory factory)
            : base(version, factory)
        {
        }
    }
}
