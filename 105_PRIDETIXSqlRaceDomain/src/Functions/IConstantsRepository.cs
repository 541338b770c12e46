/*
 * Internal holder of constant definitions with an Initialize step, adding of either one definition
 * or a list of them, and removal by name.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IConstantsRepository
    {
        IConstantDefinitions ConstantDefinitions { get; }
        void Remove(string name);
        void Initialize();
        void Add(IConstantDefinition constantDef);
        void Add(IReadOnlyList<IConstantDefinition> constantDefs);
    }
}
