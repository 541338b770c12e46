/*
 * Turns a tree of group definitions into a flat, depth-first list of SQL Race parameter groups,
 * each group linked to its direct children.
 */
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;
using PRIDETIX.SqlRace.Domain;
using ParameterGroup = PRIDETIX.SqlRace.Domain.ParameterGroup;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories
{
    internal class ParameterGroupFactory : IParameterGroupFactory
    {
        /// <summary>
        /// Recursively create ParameterGroupItems for every configured group definition.
        /// </summary>
        public IReadOnlyList<ParameterGroup> Create(GroupDefinition groupDefinition)
        {
            var parameterGroups = new List<ParameterGroup>();
            var subGroups = new List<string>();

            // A definition without subgroups skips this loop and ends the recursion, returning a
            // one-element list with just its own group.
            foreach (var subGroup in groupDefinition.SubGroups)
            {
                parameterGroups.AddRange(Create(subGroup));
                subGroups.Add(subGroup.Identifier);
            }

            // Each recursive call places its own group last, after its descendants, and this
            // filter picks the direct children out, e.g. A with child B and grandchild C returns
            // [C, B, A], and A links only B.
            var groups = parameterGroups.Where(x => subGroups.Contains(x.Identifier)).ToList();
            // An empty Description falls back to Name, where the application group path falls back
            // to AppName.
            var paramGroupItem = new ParameterGroup(
                groupDefinition.Identifier,
                groupDefinition.Description != "" ? groupDefinition.Description : groupDefinition.Name,
                groups.Select(x => x.Identifier));
            foreach (var item in groups)
            {
                paramGroupItem.AddSubGroup(item);
            }

            parameterGroups.Add(paramGroupItem);
            return parameterGroups;
        }
    }
}
