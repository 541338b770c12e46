using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Constant definitions by name, in the order they were added; adding a name already held
    /// replaces its definition in place.
    /// </summary>
    internal sealed class ConstantDefinitions : IConstantDefinitions
    {
        private readonly List<IConstantDefinition> definitions = new List<IConstantDefinition>();

        /// <summary>
        /// First throws InvalidOperationException when no definition has the name; TryGet is the
        /// lookup that does not throw.
        /// </summary>
        public IConstantDefinition this[string name] => definitions.First(d => d.Name == name);

        public int Count => definitions.Count;

        /// <summary>
        /// Returns a copy, so a caller cannot change the held list, and a later Add or Remove
        /// leaves a list already returned as it was.
        /// </summary>
        public IReadOnlyList<IConstantDefinition> Values => definitions.ToList();

        public void Add(IConstantDefinition constantDefinition)
        {
            // Names compare with string ==, ordinal and case-sensitive, so names differing only in
            // case are held as separate definitions.
            var index = definitions.FindIndex(d => d.Name == constantDefinition.Name);
            if (index >= 0)
            {
                definitions[index] = constantDefinition;
            }
            else
            {
                definitions.Add(constantDefinition);
            }
        }

        public void AddRange(IEnumerable<IConstantDefinition> constantDefs)
        {
            foreach (var constantDefinition in constantDefs)
            {
                Add(constantDefinition);
            }
        }

        public bool Contains(string name)
        {
            return definitions.Any(d => d.Name == name);
        }

        public bool Remove(string name)
        {
            return definitions.RemoveAll(d => d.Name == name) > 0;
        }

        public bool TryGet(string name, out IConstantDefinition constantDefinition)
        {
            constantDefinition = definitions.FirstOrDefault(d => d.Name == name);
            return constantDefinition != null;
        }
    }
}
