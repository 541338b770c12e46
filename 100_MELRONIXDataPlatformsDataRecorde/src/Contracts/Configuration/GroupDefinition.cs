/*
 * Describes a named group that can nest child groups, forming a tree through SubGroups.
 */
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration
{
    public class GroupDefinition
    {
        public readonly string Identifier;
        public readonly string Name;
        public readonly string AppName;
        public readonly string Description;
        /// <summary>
        /// A mutable List, unlike the read-only lists on the other definitions, so subgroups can be
        /// added or removed after construction through this reference.
        /// </summary>
        public readonly List<GroupDefinition> SubGroups;

        public GroupDefinition(string identifier, string name, string appName, string description,
            List<GroupDefinition> subGroups)
        {
            Identifier = identifier;
            Name = name;
            AppName = appName;
            Description = description;
            SubGroups = subGroups;
        }
    }
}
