/*
 * Treats parameters as equal when their Identifier values match, ignoring all other properties;
 * the hash uses the same field.
 */
namespace PRIDETIX.SqlRace.Domain.Collections;

using System.Collections.Generic;

internal class ParameterEqualityComparer : IEqualityComparer<ParameterBase>
{
    public bool Equals(ParameterBase x, ParameterBase y)
    {
        return x.Identifier == y.Identifier;
    }

    public int GetHashCode(ParameterBase obj)
    {
        return obj.Identifier.GetHashCode();
    }
}
