/*
 * Builds application groups, either bare from a configuration item's AppGroup name or from a group
 * definition whose nested subgroups the injected parameter group factory turns into parameter
 * groups. The group-definition form returns every parameter group made at any depth alongside the
 * application group, but attaches only the direct subgroups to it.
 */
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories
{
    internal class ApplicationGroupFactory : IApplicationGroupFactory
    {
        private readonly IParameterGroupFactory parameterGroupFactory;

        public ApplicationGroupFactory(IParameterGroupFactory parameterGroupFactory)
        {
            this.parameterGroupFactory = parameterGroupFactory;
        }

        public (ApplicationGroup, IReadOnlyList<ParameterGroup>) Create(
            ConfigItemNameInfo itemNameInfo,
                                                                            ConfigProcessingItem
                                                                                              configProcessingItem)
        {
            // Both the identifier and the description are the AppGroup name, and the parameter
            // group list comes back empty.
            var paramGroupItem = new PRIDETIX.SqlRace.Domain.ApplicationGroup(itemNameInfo.AppGroup, itemNameInfo.AppGroup) { SupportsRda = false};
            return (paramGroupItem, System.Array.Empty<ParameterGroup>());
        }

        public (ApplicationGroup, IReadOnlyList<ParameterGroup>) Create(GroupDefinition groupDefinition)
        {
            var parameterGroups = new List<ParameterGroup>();
            var subGroups = new List<string>();

            if (groupDefinition.SubGroups.Count > 0)
            {
                foreach (var subGroup in groupDefinition.SubGroups)
                {
                    // The nested factory returns each subgroup's descendants followed by the
                    // subgroup itself, so this list grows depth-first.
                    parameterGroups.AddRange(parameterGroupFactory.Create(subGroup));
                    subGroups.Add(subGroup.Identifier);
                }
            }

            // An empty Description falls back to AppName, e.g. AppName "Engine" with Description
            // "" gives a group described as "Engine".
            var paramGroupItem = new ApplicationGroup(groupDefinition.AppName,
                groupDefinition.Description != "" ? groupDefinition.Description : groupDefinition.AppName)
            { SupportsRda = false };
            // Filtering by the collected identifiers attaches only direct children; deeper groups
            // stay in the returned list and hang off their own parents.
            foreach (var item in parameterGroups.Where(x => subGroups.Contains(x.Identifier)))
            {
                paramGroupItem.AddSubGroup(item);
            }
            return (paramGroupItem, parameterGroups);
        }
    }
}
