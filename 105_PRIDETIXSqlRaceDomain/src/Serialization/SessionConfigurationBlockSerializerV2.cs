using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Configuration block serializer registered for file format 1.5; it keeps the block layout of
    /// SessionConfigurationBlockSerializer and resolves the item serializers of its own version.
    /// </summary>
    internal class SessionConfigurationBlockSerializerV2 : SessionConfigurationBlockSerializer
    {
        public SessionConfigurationBlockSerializerV2(Version version, IVersionSpecificInstanceFactory factory)
            : base(version, factory)
        {
        }
    }
}
