using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    /// <summary>
    /// Key of a registered data access factory: the schema version it serves from, the database
    /// engine and the contract type. Two keys with the same three values are equal.
    /// </summary>
    internal sealed class DalRegistrationAttributes : IEquatable<DalRegistrationAttributes>
    {
        public DalRegistrationAttributes(Version version, DbEngine dbEngine, Type type)
        {
            Version = version;
            DbEngine = dbEngine;
            Type = type;
        }

        public Version Version { get; }

        public DbEngine DbEngine { get; }

        public Type Type { get; }

        public bool Equals(DalRegistrationAttributes other)
        {
            return other != null && Equals(Version, other.Version) && DbEngine == other.DbEngine && Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DalRegistrationAttributes);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Version, DbEngine, Type);
        }
    }
}
