/*
 * Converts an OpenData group definition, together with all of its nested groups, into a core
 * GroupDefinition tree.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Configuration;

internal class GroupDefinitionFactory : IGroupDefinitionFactory
{
    public GroupDefinition Create(MA.Streaming.OpenData.GroupDefinition groupDefinition)
    {
        // Create calls itself for each child, and ToList finishes the children before the parent
        // is built. A group with no children returns an empty list and ends the recursion.
        var subGroupDefinitions = groupDefinition.Groups.Select(Create).ToList();

        return new GroupDefinition(groupDefinition.Identifier, groupDefinition.Name, groupDefinition.ApplicationName, groupDefinition.Description, subGroupDefinitions);
    }
}
