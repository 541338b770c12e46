/*
 * Collection of constant definitions keyed by name, with single and bulk add, removal, a
 * containment check, lookup, and a read-only list of the values.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IConstantDefinitions
    {
        /// <summary>
        /// Name indexer; TryGet offers the same lookup as a bool result plus an out value.
        /// </summary>
        IConstantDefinition this[string name] { get; }

        int Count { get; }

        IReadOnlyList<IConstantDefinition> Values { get; }

        void Add(IConstantDefinition constantDefinition);

        void AddRange(IEnumerable<IConstantDefinition> constantDefs);

        bool Contains(string name);
        
        /// <summary>
        /// Returns a bool reporting whether a definition with that name was removed.
        /// </summary>
        bool Remove(string name);

        bool TryGet(string name, out IConstantDefinition constantDefinition);
    }
}
