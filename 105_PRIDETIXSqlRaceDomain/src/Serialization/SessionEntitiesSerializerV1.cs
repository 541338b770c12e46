using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Entities serializer registered from file format 1.4; it keeps the block layout of
    /// SessionEntitiesSerializer and takes the per-entity serializers of its own version.
    /// </summary>
    internal class SessionEntitiesSerializerV1 : SessionEntitiesSerializer
    {
        public SessionEntitiesSerializerV1(Version version, IVersionSpecificInstanceFactory factory)
            : base(version, factory)
        {
        }
    }
}
