using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Configuration block serializer registered for file format 1.7; it keeps the block layout of
    /// SessionConfigurationBlockSerializer and resolves the item serializers of its own version.
    /// </summary>
    internal class SessionConfigurationBlockSerializerV4 : SessionConfigurationBlockSerializer
    {
        public SessionConfigurationBlockSerializerV4(MessageVersionSerializerFactory factory, MessageVersion messageVersion)
            : base(factory, messageVersion)
        {
        }

        public SessionConfigurationBlockSerializerV4(Version version, IVersionSpecificInstanceFactory factory)
            : base(version, factory)
        {
        }
    }
}
