/*
 * Resolves the group definitions a configuration packet needs by looking up each app name in the
 * config definition repository under the data source and session key. App names come first from
 * the packet's groups and then from its parameters and events. Each name is looked up at most
 * once, ignoring case, and a missing or null definition is logged as an error and left out.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor
{
    internal class GroupDefinitionProvider : IGroupDefinitionProvider
    {
        private IConfigDefinitionRepository configDefinitionRepository;
        private ILogger logger;
        public GroupDefinitionProvider(IConfigDefinitionRepository configDefinitionRepository, ILogger logger)
        {
            this.configDefinitionRepository = configDefinitionRepository;
            this.logger = logger;
        }

        /// <summary>
        /// The returned list follows HashSet enumeration order, which is not tied to packet order,
        /// and an empty packet yields an empty list.
        /// </summary>
        public IReadOnlyList<GroupDefinition> Provide(string dataSource, string sessionKey, ConfigurationData packet)
        {
            //Store the group definitions we've seen. Use a hash map to avoid duplicates
            var groupDefinitions = new HashSet<GroupDefinition>();
            // Comparison is case-insensitive, so "Chassis" in the groups and "chassis" in a
            // parameter lead to a single lookup under the first spelling seen.
            var processedAppNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            //First Use the user provided definitions
            foreach (var g in packet.Groups)
            {
                // Only the group's AppName is used here; the definition itself always comes from
                // the repository, never from the packet entry.
                if (processedAppNames.Add(g.AppName))
                {
                    if (configDefinitionRepository.TryGet<GroupDefinition>((dataSource, sessionKey, g.AppName), out var groupDef) && groupDef != null)
                    {
                        groupDefinitions.Add(groupDef);
                    }
                    else
                    {
                        logger.Error($"No Group Definition defined for {g.AppName} (dataSource:{dataSource}, sessionKey:{sessionKey})");
                    }
                }

            }

            // This set compares case-sensitively, but processedAppNames below still skips any name
            // already looked up in another casing.
            var remainingAppNames = new HashSet<string>();
            foreach (var p in packet.Parameters)
            {
                remainingAppNames.Add(p.AppName);
            }

            foreach (var e in packet.Events)
            {
                remainingAppNames.Add(e.AppName);
            }

            //for the remainingAppNames, use either the user provided definitions or """Try""" to get it from our repository (for virtual Sessions)
            foreach (var name in remainingAppNames)
            {
                if (processedAppNames.Add(name))
                {
                    if (configDefinitionRepository.TryGet<GroupDefinition>((dataSource, sessionKey, name), out var groupDef) && groupDef != null)
                    {
                        groupDefinitions.Add(groupDef);
                    }
                    else
                    {
                        logger.Error($"No Group Definition defined for {name} (dataSource:{dataSource}, sessionKey:{sessionKey})");
                    }
                }

            }

            //Finally, return what we have so far as a list
            return groupDefinitions.ToList();
        }
    }
}
