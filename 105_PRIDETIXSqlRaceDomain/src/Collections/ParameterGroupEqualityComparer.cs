/*
 * Treats parameter groups as equal when their Identifier values match; the hash comes from the
 * same field, so hashing stays consistent.
 */
namespace PRIDETIX.SqlRace.Domain.Collections;

using System.Collections.Generic;

internal class ParameterGroupEqualityComparer : IEqualityComparer<ParameterGroup>
{
    public bool Equals(ParameterGroup x, ParameterGroup y)
    {
        return x.Identifier == y.Identifier;
    }

    public int GetHashCode(ParameterGroup obj)
    {
        return obj.Identifier.GetHashCode();
    }
}
