/*
 * Treats two application groups as equal when their names match by ordinal, case-sensitive string
 * comparison, and hashes by name so that equal groups share a hash code.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    internal class ApplicationGroupEqualityComparer : IEqualityComparer<ApplicationGroup>
    {
        public bool Equals(ApplicationGroup x, ApplicationGroup y)
        {
            return x.Name == y.Name;
        }

        public int GetHashCode(ApplicationGroup obj)
        {
            return obj.Name.GetHashCode();
        }
    }
}
