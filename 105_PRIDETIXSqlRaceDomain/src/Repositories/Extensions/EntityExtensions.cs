using System;
using System.Collections.Generic;
using System.Xml.Linq;

using PRIDETIX.SqlRace.Domain.Repositories.Configuration;
using PRIDETIX.SqlRace.Domain.Repositories.Extensions;

namespace PRIDETIX.SqlRace.Domain.Repositories.Extensions
{
    /// <summary>
    /// EntityExtensions class that holds entities extension methods
    /// </summary>
    internal static class EntityExtensions
    {
        #region Methods

        /// <summary>
        /// Constructs XML for bulk insert for a given application group.
        /// </summary>
        /// <param name="applicationGroup">The application group.</param>
        /// <returns>The application group XML.</returns>
        public static System.Xml.Linq.XElement ConstructXmlForBulkInsert(this ApplicationGroup applicationGroup)
        {
            // Empty name and description are left out, since a null content item is skipped by
            // XElement; supportsRda is always written.
            var groupElement = new XElement("applicationGroup",
                                            string.IsNullOrEmpty(applicationGroup.Name) ? null : new XAttribute("name", applicationGroup.Name),
                                            string.IsNullOrEmpty(applicationGroup.Description) ? null : new XAttribute("description", applicationGroup.Description),
                                            applicationGroup.ApplicationId.HasValue ? new XAttribute("applicationId", applicationGroup.ApplicationId.Value) : null,
                                            new XAttribute("supportsRda", applicationGroup.SupportsRda.ToString()));

            // Shared across all top level groups, so a group reached twice under the same parent
            // is emitted once for the whole application group.
            var addedNodes = new HashSet<string>();

            // With no subgroups the result has no parameterGroups element at all rather than an
            // empty one.
            if (applicationGroup.SubGroups.Count > 0)
            {
                var groupsElement = new XElement("parameterGroups");

                foreach (var parameterGroup in applicationGroup.SubGroups)
                {
                    // Top level groups get no parent and depth 0.
                    AddXmlForParameterGroup(groupsElement, addedNodes, parameterGroup, applicationGroup.Name, null, 0);
                }

                groupElement.Add(groupsElement);
            }

            return groupElement;
        }

        /// <summary>
        /// Recursively add the parameter group or subgroup along with any of its subgroups to the xml. Make sure parameters are added only once.
        /// </summary>
        /// <param name="groupsElement">The groups element.</param>
        /// <param name="addedNodes">The added nodes.</param>
        /// <param name="parameterGroup">The parameter group.</param>
        /// <param name="applicationGroupName">Name of the application group.</param>
        /// <param name="parentName">Name of the parent.</param>
        /// <param name="depth">The depth.</param>
        private static void AddXmlForParameterGroup(XElement groupsElement, HashSet<string> addedNodes, ParameterGroup parameterGroup, string applicationGroupName, string parentName, int depth)
        {
            var pgElement = new XElement("parameterGroup",
                string.IsNullOrEmpty(parameterGroup.Identifier) ? null : new XAttribute("identifier", parameterGroup.Identifier),
                new XAttribute("applicationGroupName", applicationGroupName),
                new XAttribute("depth", depth),
                string.IsNullOrEmpty(parentName) ? null : new XAttribute("parentParameterGroupIdentifier", parentName),
                string.IsNullOrEmpty(parameterGroup.Description) ? null : new XAttribute("description", parameterGroup.Description));

            // The key is the identifier length, identifier and parent identifier, so distinct
            // identifier and parent pairs always give distinct keys.
            string key = (parameterGroup.Identifier ?? string.Empty).Length + ":" + parameterGroup.Identifier + parentName;
            if (!addedNodes.Contains(key))
            {
                // Marked before recursing, so a cycle back to this group under the same parent
                // stops instead of recursing forever.
                addedNodes.Add(key);
                if (parameterGroup.SubGroups != null)
                {
                    foreach (ParameterGroup child in parameterGroup.SubGroups)
                    {
                        AddXmlForParameterGroup(groupsElement, addedNodes, child, applicationGroupName, parameterGroup.Identifier, depth + 1);
                    }
                }

                // Added after its children, so each child element precedes its parent in the
                // output; depth records the real nesting.
                groupsElement.Add(pgElement);
            }
        }

        /// <summary>
        /// Constructs and returns group mappings lists for a given application group.
        /// </summary>
        /// <param name="applicationGroup">The application group.</param>
        /// <returns>List of ParameterGroupMapping domain entities.</returns>
        public static List<ParameterGroupMapping> ConstructGroupMappings(this ApplicationGroup applicationGroup)
        {
            var mappings = new List<ParameterGroupMapping>();
            var addedNodes = new HashSet<string>();

            if (applicationGroup.SubGroups.Count > 0)
            {
                foreach (var parameterGroup in applicationGroup.SubGroups)
                {
                    AddMappingsForParameterGroup(mappings, addedNodes, parameterGroup, null, 0);
                }
            }

            return mappings;
        }

        /// <summary>
        /// Recursively add the parameter group or subgroup along with any of its subgroups to the mapping collection
        /// </summary>
        /// <param name="mappings">The mappings.</param>
        /// <param name="addedNodes">The added nodes.</param>
        /// <param name="parameterGroup">The parameter group.</param>
        /// <param name="parentName">Name of the parent.</param>
        /// <param name="depth">The depth.</param>
        private static void AddMappingsForParameterGroup(List<ParameterGroupMapping> mappings, HashSet<string> addedNodes, ParameterGroup parameterGroup, string parentName, int depth)
        {
            // Built before the duplicate check, so it is discarded when the key was already seen.
            var mapping = new ParameterGroupMapping(parameterGroup, parentName, depth);

            // Same key rule as the XML builder, so both produce the same set of groups for one
            // application group.
            string key = (parameterGroup.Identifier ?? string.Empty).Length + ":" + parameterGroup.Identifier + parentName;
            if (!addedNodes.Contains(key))
            {
                addedNodes.Add(key);
                if (parameterGroup.SubGroups != null)
                {
                    foreach (ParameterGroup child in parameterGroup.SubGroups)
                    {
                        AddMappingsForParameterGroup(mappings, addedNodes, child, parameterGroup.Identifier, depth + 1);
                    }
                }

                // Children are added before their parent, matching the order of the XML builder.
                mappings.Add(mapping);
            }
        }
        #endregion
    }
}
