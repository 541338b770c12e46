/*
 * Compares protobuf Parameter messages by their Identifier string alone, using ordinal string
 * equality. Hashing uses the same key, so two messages with equal identifiers are treated as
 * duplicates.
 */
using System;
using System.Collections.Generic;

using SELNEVO.FFC.Configuration.Format.Protobuf;

namespace SELNEVO.FFC.Configuration
{
    internal static class FastConfigEqualityComparers
    {
        public static readonly IEqualityComparer<Parameter> Parameter = new ParameterComparer();

        private sealed class ParameterComparer : IEqualityComparer<Parameter>
        {
            public bool Equals(Parameter x, Parameter y)
            {
                // Two null messages compare equal.
                return String.Equals(x?.Identifier, y?.Identifier);
            }

            public int GetHashCode(Parameter obj)
            {
                // obj must be non-null, because its Identifier is read directly.
                return obj.Identifier.GetHashCode();
            }
        }
    }
}
